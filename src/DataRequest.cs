/*
 * Fetches player data from the server through ClientManager's HTTP helper and writes each
 * deserialized result into shared static stores on ElhazData or CityManager. Every request kind
 * has three overloads, and the shorter ones default isWait to false and changeEvent to true before
 * forwarding to the full overload. With isWait true the full overload yields on the request
 * coroutine, so a caller that yields on it waits for the request. With isWait false it only starts
 * the request and returns, and the store is updated later when the callback runs. With changeEvent
 * true, the callback sends ObserverManager listeners an ObserverMessage tagged with the request
 * name.
 */
using UnityEngine;
using System.Collections;
using Packet2;
using System;

public class DataRequest : MonoBehaviour
{
	#region 인스턴스
	/// <summary>
	/// Cached scene instance; stays null until Instance first finds a DataRequest component.
	/// </summary>
	private	static DataRequest instance = null;

	/// <summary>
	/// Lazily finds the DataRequest in the loaded scene with FindObjectOfType; if none exists it
	/// returns null and searches again on the next access.
	/// </summary>
	public	static DataRequest	Instance {
		get {
			if(null == instance) {
				instance	= FindObjectOfType( typeof( DataRequest ) ) as DataRequest;
			}
			return	instance;
		}
	}
	#endregion

	/// <summary>
	/// Defaults isWait to false and changeEvent to true, so this only starts the request and ends
	/// before the inventory is updated.
	/// </summary>
	public	IEnumerator	RequestItemData( long preUserItemIndex, long nextUserItemIndex ) {
		yield return	StartCoroutine( RequestItemData( false, true, preUserItemIndex, nextUserItemIndex ) );
	}

	/// <summary>
	/// Defaults changeEvent to true.
	/// </summary>
	public	IEnumerator	RequestItemData( bool isWait, long preUserItemIndex, long nextUserItemIndex ) {
		yield return	StartCoroutine( RequestItemData( isWait, true, preUserItemIndex, nextUserItemIndex ) );
	}
	
	/// <summary>
	/// Fetches the item now at nextUserItemIndex and moves any inventory entry stored under
	/// preUserItemIndex to the new key, filled with the fetched data.
	/// </summary>
	public	IEnumerator	RequestItemData( bool isWait, bool changeEvent, long preUserItemIndex, long nextUserItemIndex ) {
		if( isWait )
		{
			// Only nextUserItemIndex is sent; preUserItemIndex is used only to find the entry to
			// re-key.
			yield return	StartCoroutine( ClientManager.Instance.http.Request( "/ItemData" ).AddParam( "user_item_index", nextUserItemIndex.ToString() ).DoPostVoidFunction(( string json ) => {
				// Overwrites the shared ElhazData.itemData with the fetched item, so the
				// previously fetched one is replaced.
				ElhazData.itemData = Function.JsonDeserialize<ItemData>( json );;
				// If deserialization yields null, the inventory and listeners are left untouched,
				// though itemData has already been set to null.
				if( null != ElhazData.itemData )
				{
					if( changeEvent ) {
						ObserverManager.Instance.ExecuteListner( new ObserverMessage( null, "ItemData", ElhazData.itemData ) );
					}
					// Each category is checked on its own; for pre 10 and next 11 held in weapon,
					// weapon[10] is removed and weapon[11] set to the fetched item. Add needs
					// nextUserItemIndex not to be a key already, unless it equals
					// preUserItemIndex, which was just removed.
					if( ElhazData.inventory.card.ContainsKey( preUserItemIndex ) ) {
						ElhazData.inventory.card.Remove( preUserItemIndex );
						// Cards are stored wrapped in a new CardData built from the fetched item,
						// unlike the other categories.
						ElhazData.inventory.card.Add( nextUserItemIndex, new CardData( ElhazData.itemData ) );
					}
					if( ElhazData.inventory.weapon.ContainsKey( preUserItemIndex ) ) {
						ElhazData.inventory.weapon.Remove( preUserItemIndex );
						ElhazData.inventory.weapon.Add( nextUserItemIndex, ElhazData.itemData );
					}
					if( ElhazData.inventory.armor.ContainsKey( preUserItemIndex ) ) {
						ElhazData.inventory.armor.Remove( preUserItemIndex );
						ElhazData.inventory.armor.Add( nextUserItemIndex, ElhazData.itemData );
					}
					if( ElhazData.inventory.tabard.ContainsKey( preUserItemIndex ) ) {
						ElhazData.inventory.tabard.Remove( preUserItemIndex );
						ElhazData.inventory.tabard.Add( nextUserItemIndex, ElhazData.itemData );
					}
					if( ElhazData.inventory.elemental.ContainsKey( preUserItemIndex ) ) {
						ElhazData.inventory.elemental.Remove( preUserItemIndex );
						ElhazData.inventory.elemental.Add( nextUserItemIndex, ElhazData.itemData );
					}
				}
			} ) );
		}
		else
		{
			// Same callback as the waiting branch, but not yielded on, so the caller continues
			// before the response arrives.
			StartCoroutine( ClientManager.Instance.http.Request( "/ItemData" ).AddParam( "user_item_index", nextUserItemIndex.ToString() ).DoPostVoidFunction(( string json ) => {
				ElhazData.itemData = Function.JsonDeserialize<ItemData>( json );;
				if( null != ElhazData.itemData )
				{
					if( changeEvent ) {
						ObserverManager.Instance.ExecuteListner( new ObserverMessage( null, "ItemData", ElhazData.itemData ) );
					}
					if( ElhazData.inventory.card.ContainsKey( preUserItemIndex ) ) {
						ElhazData.inventory.card.Remove( preUserItemIndex );
						ElhazData.inventory.card.Add( nextUserItemIndex, new CardData( ElhazData.itemData ) );
					}
					if( ElhazData.inventory.weapon.ContainsKey( preUserItemIndex ) ) {
						ElhazData.inventory.weapon.Remove( preUserItemIndex );
						ElhazData.inventory.weapon.Add( nextUserItemIndex, ElhazData.itemData );
					}
					if( ElhazData.inventory.armor.ContainsKey( preUserItemIndex ) ) {
						ElhazData.inventory.armor.Remove( preUserItemIndex );
						ElhazData.inventory.armor.Add( nextUserItemIndex, ElhazData.itemData );
					}
					if( ElhazData.inventory.tabard.ContainsKey( preUserItemIndex ) ) {
						ElhazData.inventory.tabard.Remove( preUserItemIndex );
						ElhazData.inventory.tabard.Add( nextUserItemIndex, ElhazData.itemData );
					}
					if( ElhazData.inventory.elemental.ContainsKey( preUserItemIndex ) ) {
						ElhazData.inventory.elemental.Remove( preUserItemIndex );
						ElhazData.inventory.elemental.Add( nextUserItemIndex, ElhazData.itemData );
					}
				}
			} ) );
		}
	}

	/// <summary>
	/// Refreshes the logged-in user's data; no request parameters are sent.
	/// </summary>
	public	IEnumerator	RequestUserData() {
		yield return	StartCoroutine( RequestUserData( false, true ) );
	}

	public	IEnumerator	RequestUserData( bool isWait ) {
		yield return	StartCoroutine( RequestUserData( isWait, true ) );
	}

	public	IEnumerator	RequestUserData( bool isWait, bool changeEvent ) {
		if( isWait )
		{
			yield return	StartCoroutine( ClientManager.Instance.http.Request( "/UserData" ).DoPostVoidFunction(( string json ) => {
				// The result is stored as deserialized with no null check, so a null result is
				// stored and the event is still sent.
				ElhazData.userDataRenewal.data = Function.JsonDeserialize<UserData>( json );
				if( changeEvent ) {
					ObserverManager.Instance.ExecuteListner( new ObserverMessage( null, "UserData", ElhazData.userDataRenewal.data ) );
				}
			} ) );
		}
		else
		{
			StartCoroutine( ClientManager.Instance.http.Request( "/UserData" ).DoPostVoidFunction(( string json ) => {
				ElhazData.userDataRenewal.data = Function.JsonDeserialize<UserData>( json );
				if( changeEvent ) {
					ObserverManager.Instance.ExecuteListner( new ObserverMessage( null, "UserData", ElhazData.userDataRenewal.data ) );
				}
			} ) );
		}
	}
	
	public	IEnumerator	RequestCompleteList( string section ) {
		yield return	StartCoroutine( RequestCompleteList( false, true, section ) );
	}
	
	public	IEnumerator	RequestCompleteList( bool isWait, string section ) {
		yield return	StartCoroutine( RequestCompleteList( isWait, true, section ) );
	}

	/// <summary>
	/// Fetches completion entries for one section and merges them into the user's complete list; a
	/// null or empty section instead replaces the whole list with the response.
	/// </summary>
	public	IEnumerator	RequestCompleteList( bool isWait, bool changeEvent, string section ) {
		if( isWait )
		{
			yield return	StartCoroutine( ClientManager.Instance.http.Request( "/CompleteList" ).AddParam( "section", section ).DoPostVoidFunction(( string json ) => {
				
				var	completeList	= Function.JsonDeserializeList< CompleteData >( json );

				if( string.IsNullOrEmpty( section ) ) {
					ElhazData.userDataRenewal.complete	= completeList;
				} else {

					// Matches are collected into a separate list first, so the removal loop walks
					// that list instead of the one it is changing.
					var	completes	= ElhazData.userDataRenewal.complete.FindAll(( CompleteData data ) => {
						return	data.section.Equals( section );
					} );
					for( int i = 0; completes.Count > i; i++ ) {
						ElhazData.userDataRenewal.complete.Remove( completes[ i ] );
					}

					// Fresh entries are appended at the end: with A(s1) and B(s2) stored and s1
					// returning A', the list becomes B, A'.
					for( int i = 0; completeList.Count > i; i++ ) {
						ElhazData.userDataRenewal.complete.Add( completeList[ i ] );
					}
				}

				if( changeEvent ) {
					// Listeners receive only the fetched list, not the merged complete list.
					ObserverManager.Instance.ExecuteListner( new ObserverMessage( null, "CompleteList", completeList ) );
				}
			} ) );
		}
		else
		{
			StartCoroutine( ClientManager.Instance.http.Request( "/CompleteList" ).AddParam( "section", section ).DoPostVoidFunction(( string json ) => {

				var	completeList	= Function.JsonDeserializeList< CompleteData >( json );

				if( string.IsNullOrEmpty( section ) ) {
					ElhazData.userDataRenewal.complete	= completeList;
				} else {

					var	completes	= ElhazData.userDataRenewal.complete.FindAll(( CompleteData data ) => {
						return	data.section.Equals( section );
					} );
					for( int i = 0; completes.Count > i; i++ ) {
						ElhazData.userDataRenewal.complete.Remove( completes[ i ] );
					}

					for( int i = 0; completeList.Count > i; i++ ) {
						ElhazData.userDataRenewal.complete.Add( completeList[ i ] );
					}
				}

				if( changeEvent ) {
					ObserverManager.Instance.ExecuteListner( new ObserverMessage( null, "CompleteList", completeList ) );
				}
			} ) );
		}
	}

	public	IEnumerator	RequestItemBoxList() {
		yield return	StartCoroutine( RequestItemBoxList( false, true ) );
	}
	
	public	IEnumerator	RequestItemBoxList( bool isWait ) {
		yield return	StartCoroutine( RequestItemBoxList( isWait, true ) );
	}
	
	/// <summary>
	/// Replaces the whole item box list with the response; there is no per-entry merge.
	/// </summary>
	public	IEnumerator	RequestItemBoxList( bool isWait, bool changeEvent ) {
		if( isWait )
		{
			yield return	StartCoroutine( ClientManager.Instance.http.Request( "/ItemBoxList" ).DoPostVoidFunction(( string json ) => {
				ElhazData.userDataRenewal.itembox = Function.JsonDeserializeList< ItemBoxData >( json );

				if( changeEvent ) {
					ObserverManager.Instance.ExecuteListner( new ObserverMessage( null, "ItemBoxList", ElhazData.userDataRenewal.itembox ) );
				}
			} ) );
		}
		else
		{
			StartCoroutine( ClientManager.Instance.http.Request( "/ItemBoxList" ).DoPostVoidFunction(( string json ) => {
				ElhazData.userDataRenewal.itembox = Function.JsonDeserializeList< ItemBoxData >( json );

				if( changeEvent ) {
					ObserverManager.Instance.ExecuteListner( new ObserverMessage( null, "ItemBoxList", ElhazData.userDataRenewal.itembox ) );
				}
			} ) );
		}
	}

	public	IEnumerator	RequestBuildingList() {
		yield return	StartCoroutine( RequestBuildingList( false, true ) );
	}
	
	public	IEnumerator	RequestBuildingList( bool isWait ) {
		yield return	StartCoroutine( RequestBuildingList( isWait, true ) );
	}

	/// <summary>
	/// Fetches buildings for the city currently held in CityManager, which may belong to another
	/// user.
	/// </summary>
	public	IEnumerator	RequestBuildingList( bool isWait, bool changeEvent ) {
		if( isWait )
		{
			// user_index is read when the request is built, while the comparison below reads
			// cityData.userIndex again when the response arrives.
			yield return	StartCoroutine( ClientManager.Instance.http.Request( "/BuildingList" ).AddParam( "user_index", CityManager.Instance.cityData.userIndex.ToString() ).DoPostVoidFunction(( string json ) => {
				CityManager.Instance.cityData.buildingList = Function.JsonDeserializeList< BuildingData >( json );
				
				// The list goes to the own-user store when the city belongs to the logged-in user,
				// otherwise to the other-user store; either store then refers to the same list
				// object as cityData.
				if( CityManager.Instance.cityData.userIndex.Equals( ElhazData.userDataRenewal.data.user_index ) ) {
					ElhazData.userDataRenewal.building	= CityManager.Instance.cityData.buildingList;
				} else {
					ElhazData.otherUserData.building	= CityManager.Instance.cityData.buildingList;
				}

				if( changeEvent ) {
					ObserverManager.Instance.ExecuteListner( new ObserverMessage( null, "BuildingList", CityManager.Instance.cityData.buildingList ) );
				}
			} ) );
		}
		else
		{
			StartCoroutine( ClientManager.Instance.http.Request( "/BuildingList" ).AddParam( "user_index", CityManager.Instance.cityData.userIndex.ToString() ).DoPostVoidFunction(( string json ) => {
				CityManager.Instance.cityData.buildingList = Function.JsonDeserializeList< BuildingData >( json );
				
				if( CityManager.Instance.cityData.userIndex.Equals( ElhazData.userDataRenewal.data.user_index ) ) {
					ElhazData.userDataRenewal.building	= CityManager.Instance.cityData.buildingList;
				} else {
					ElhazData.otherUserData.building	= CityManager.Instance.cityData.buildingList;
				}

				if( changeEvent ) {
					ObserverManager.Instance.ExecuteListner( new ObserverMessage( null, "BuildingList", CityManager.Instance.cityData.buildingList ) );
				}
			} ) );
		}
	}
	
	public	IEnumerator	RequestAttendList( int type ) {
		yield return	StartCoroutine( RequestAttendList( false, true, type ) );
	}
	
	public	IEnumerator	RequestAttendList( bool isWait, int type ) {
		yield return	StartCoroutine( RequestAttendList( isWait, true, type ) );
	}
	
	/// <summary>
	/// type selects which list the server returns and which store receives it.
	/// </summary>
	public	IEnumerator	RequestAttendList( bool isWait, bool changeEvent, int type ) {
		if( isWait )
		{
			yield return	StartCoroutine( ClientManager.Instance.http.Request( "/AttendList" ).AddParam( "type", type.ToString() ).DoPostVoidFunction(( string json ) => {
				var list	= Function.JsonDeserializeList< AttendData >( json );
				
				// 1 fills attend and 2 fills annuity; any other type stores nothing, but the event
				// still carries the list.
				if( type.Equals( 1 ) ) {
					ElhazData.userDataRenewal.attend	= list;
				} else if( type.Equals( 2 ) ) {
					ElhazData.userDataRenewal.annuity	= list;
				}

				if( changeEvent ) {
					ObserverManager.Instance.ExecuteListner( new ObserverMessage( null, "AttendList", list ) );
				}
			} ) );
		}
		else
		{
			StartCoroutine( ClientManager.Instance.http.Request( "/AttendList" ).AddParam( "type", type.ToString() ).DoPostVoidFunction(( string json ) => {
				var list	= Function.JsonDeserializeList< AttendData >( json );
				
				if( type.Equals( 1 ) ) {
					ElhazData.userDataRenewal.attend	= list;
				} else if( type.Equals( 2 ) ) {
					ElhazData.userDataRenewal.annuity	= list;
				}

				if( changeEvent ) {
					ObserverManager.Instance.ExecuteListner( new ObserverMessage( null, "AttendList", list ) );
				}
			} ) );
		}
	}
}
