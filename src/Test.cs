/*
 * Test screen for Soomla Profile login and contacts with a single provider. Start subscribes to
 * the login and contact events before it initializes SoomlaProfile. The event handlers store the
 * latest profile, the latest page of contacts and a status text in fields. OnGUI draws those
 * fields every frame, together with Login or Logout, GetContacts and More buttons that depend on
 * the login state.
 */
using UnityEngine;
using Soomla.Profile;

public class Test : MonoBehaviour {
	/// <summary>
	/// Public so it can be set in the Unity inspector; every login, logout and contacts call uses
	/// it.
	/// </summary>
	public Provider TargetProvider = Provider.GOOGLE;
	
	private string ProfileEventsText = string.Empty;
	private UserProfile CurrentProfile = null;
	/// <summary>
	/// Holds the last page from OnGetContactsFinished; each new page replaces the previous one and
	/// is not added to it.
	/// </summary>
	private SocialPageData<UserProfile> ContactsPageData = null;
	
	void Start ()
	{		
		ProfileEvents.OnLoginStarted += OnLoginStarted;
        ProfileEvents.OnLoginFinished += OnLoginFinished;
        ProfileEvents.OnLoginCancelled += OnLoginCancelled;
        ProfileEvents.OnLoginFailed += OnLoginFailed;
		
		ProfileEvents.OnGetContactsStarted += OnGetContactsStarted;
        ProfileEvents.OnGetContactsFinished += OnGetContactsFinished;
        ProfileEvents.OnGetContactsFailed += OnGetContactsFailed;
		
		//Intialize SOOMLA/Unity Profile Module
		SoomlaProfile.Initialize();
	}
	
	void OnDestroy ()
	{
		ProfileEvents.OnLoginStarted -= OnLoginStarted;
		ProfileEvents.OnLoginFinished -= OnLoginFinished;
		ProfileEvents.OnLoginCancelled -= OnLoginCancelled;
		ProfileEvents.OnLoginFailed -= OnLoginFailed;
		
		ProfileEvents.OnGetContactsStarted -= OnGetContactsStarted;
		ProfileEvents.OnGetContactsFinished -= OnGetContactsFinished;
		ProfileEvents.OnGetContactsFailed -= OnGetContactsFailed;
	}
	
	void Update ()
	{
	}
	
	void OnGUI ()
	{
		GUILayout.TextArea(ProfileEventsText);
		
		// IsLoggedIn is checked on every GUI pass, so the buttons switch as soon as the provider
		// reports the change.
		if(SoomlaProfile.IsLoggedIn(TargetProvider)) {
			if (GUILayout.Button("Logout")) {
				// The profile is cleared before Logout is called, while ContactsPageData is kept
				// and only hidden until the next login.
				CurrentProfile = null;
				SoomlaProfile.Logout(TargetProvider);
			}
			
			if (GUILayout.Button("GetContacts")) {
				// true asks for contacts from the start, while the More button below passes false
				// to continue after the current page.
				SoomlaProfile.GetContacts(TargetProvider, true, string.Empty);
			}
			
			if(ContactsPageData != null) {
				// These buttons have empty bodies, so they only list the profile ids.
				foreach(UserProfile userProfile in ContactsPageData.PageData) {
					if(GUILayout.Button(string.Format("ProfileId:{0}",userProfile.ProfileId))) {
						
					}
				}
				
				GUILayout.Label(string.Format("Page:{0}", ContactsPageData.PageNumber));
				if(ContactsPageData.HasMore) {
					if (GUILayout.Button ("More")) {
						SoomlaProfile.GetContacts(TargetProvider, false, string.Empty);
					}					
				}
			}
		}else {
			if(GUILayout.Button("Login")) {
				SoomlaProfile.Login(TargetProvider, string.Empty, null);
			}
		}
		
		// Without a profile the labels keep their captions with empty values, so the layout stays
		// the same after login or logout.
		if(CurrentProfile != null) {
			GUILayout.Label(string.Format("Provider : {0}", CurrentProfile.Provider));
			GUILayout.Label(string.Format("ProfileId : {0}", CurrentProfile.ProfileId));
			GUILayout.Label(string.Format("UserName : {0}", CurrentProfile.Username));
			GUILayout.Label(string.Format("AvatarLink : {0}", CurrentProfile.AvatarLink));			
		}else {
			GUILayout.Label(string.Format("Provider : "));
			GUILayout.Label(string.Format("ProfileId : "));
			GUILayout.Label(string.Format("UserName : "));
			GUILayout.Label(string.Format("AvatarLink : "));
		}
	}
	
	// Called When LoginStarted
	private void OnLoginStarted(Provider provider, bool autoLogin, string payload) 
	{
		ProfileEventsText = "OnLoginStarted";
	}
	
	//Called When Login Finished
	private void OnLoginFinished(UserProfile userProfile, bool autoLogin, string payload)
	{
		// The only place CurrentProfile is set; OnGUI shows its fields from the next GUI pass.
		this.CurrentProfile = userProfile;
		ProfileEventsText = "OnLoginFinished";
	}
	
	//Called When Login Cancelled
	private void OnLoginCancelled(Provider provider, bool autoLogin, string payload) 
	{
		ProfileEventsText = "OnLoginCancelled";
	}
	
	//Called When Login Failed
	private void OnLoginFailed(Provider  provider, string errorMessage, bool autoLogin, string payload) 
	{
		ProfileEventsText = "OnLoginFailed:" + errorMessage;
	}
	
	// Called When GetContacts started
	private void OnGetContactsStarted(Provider provider, bool fromStart, string payload)
	{
		// Unlike the other handlers, this one sets the status text to the event's payload and not
		// to a fixed event name.
		ProfileEventsText = payload;
	}
	
	// Called After GetContacts finished
	private void OnGetContactsFinished(Provider provider, SocialPageData<UserProfile> data, string payload) 
	{
		this.ContactsPageData = data;
	}
	
	//Called When GetContact failed
	private void OnGetContactsFailed(Provider provider, string errorMessage, bool fromStart, string payload) 
	{
		
	}
}
