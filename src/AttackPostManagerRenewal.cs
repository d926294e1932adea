/*
 * Drives the ranked-battle opponent screen. It maps the scene's slot objects and shows the
 * player's own team with its trophy, attack cost and team bonuses. It then fetches an opponent
 * list for the chosen reward piece and shows the first opponent's team and a score comparison.
 * Player and opponent choices live in the shared ElhazData store, so they carry into the battle
 * scene, and Exit resets them. Start must finish before any button handler acts, because each
 * handler checks isInit, which Start sets last. The own-team display must also run before any
 * opponent display, because the comparison reads the match score it stores.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Packet;
using Packet2;
using UnityEngine;
using UserData = Packet2.UserData;
using TeamData = Packet2.TeamData;
using Result = Packet2.Result;

/// <summary>
/// Holds the state of one screen visit; the slot dictionaries are filled once in Awake and looked
/// up by names such as Slot1, Slot2 in later displays.
/// </summary>
public class AttackPostManagerRenewal : MonoBehaviour
{
    public Camera							ui3DCamera;
    public GameObject 						userBaseInfo;
    public GameObject						userDeckInfo;
    public GameObject						otherDeckInfo;
    public GameObject						userCharacterSlot;
    public UILabel							needAp;
    public UITexture						wishPieceTexture;
    public List<UILabel>					pieceCountList = new List<UILabel>();
    public Localizer						labelMatchCompare;
    public UIImageButton					pvpStart;
    public GameObject						newRankRewardMark;			// 새 랭킹보상 마크

    public GameObject                       popupPieceSelect;
    private GameObject						messageToolTip;
    private UnityEngine.Object				uiPopupPvpMatchSelect;
    private int								wishPieceIndex;
    /// <summary>
    /// Own match score, written by the ally branch of DeckDataDisplay and read by its enemy branch
    /// to pick the comparison label; it stays 0 if no ally display has run.
    /// </summary>
    private int								userMatchPoint;
    /// <summary>
    /// Set true only at the end of Start; handlers that check it do nothing while it is false, so
    /// taps during loading have no effect.
    /// </summary>
    private bool							isInit;
    
    public GameObject						toolTip                                     = null;
    public Collider                         pieceSelectButton                           = null;
    public UIImageButton                    matchChangeButton                           = null;

    /// <summary>
    /// Bonus name and text per synergy slot object, rebuilt from scratch on every SetDeckData call
    /// so bonuses of an earlier team do not linger.
    /// </summary>
    private Dictionary<GameObject, CSynergyData> synergyData                            = new Dictionary<GameObject, CSynergyData>();
    /// <summary>
    /// Children of userCharacterSlot keyed by object name; DeckDataDisplay picks one by the card's
    /// position ("Slot" + position) to hold its 3D model.
    /// </summary>
    private Dictionary<string, GameObject>   userModelSlot                              = new Dictionary<string, GameObject>();
    /// <summary>
    /// The card slots of both deck lists are keyed by name and filled together in Awake from
    /// children at the same index.
    /// </summary>
    private Dictionary<string, GameObject>   userDeckSlot                               = new Dictionary<string, GameObject>();
    private Dictionary<string, GameObject>	 otherDeckSlot                              = new Dictionary<string, GameObject>();
    /// <summary>
    /// Models created for the own team in the latest display, used to start their Wait animation;
    /// cleared before each rebuild.
    /// </summary>
    private List<GameObject>				character                                   = new List<GameObject>();

    private void Awake()
    {
        // Stays off until the end of Start, after the opponent has been loaded.
        ui3DCamera.enabled = false;
        
        // Slot maps are built only when userAuthentication returns true; otherwise they stay empty
        // and the slot lookups by name in DeckDataDisplay throw KeyNotFoundException.
        if ( Function.userAuthentication () )
        {
            GameObject userDeck     = Function.FindChild(userDeckInfo, "DeckList");
            GameObject otherDeck    = Function.FindChild(otherDeckInfo, "DeckList");
            userCharacterSlot.SetActive(false);
            
            Transform userBaseSlot = userCharacterSlot.transform;
            Transform userSlot = userDeck.transform;
            Transform otherSlot = otherDeck.transform;
            
            int childCount = userBaseSlot.childCount;
            for (int i = 0; i < childCount; i++)
            {
                GameObject userSlotObject = userBaseSlot.GetChild(i).gameObject;
                // Dictionary.Add throws on a repeated key, so the child names under each parent
                // must be unique.
                userModelSlot.Add(userSlotObject.name, userSlotObject);
            }

            childCount = userSlot.childCount;
            // Both deck lists are walked with the own list's child count, so the opponent list
            // needs at least as many children or GetChild throws.
            for(int i = 0; i < childCount; i++)
            {
                GameObject userSlotObject = userSlot.GetChild(i).gameObject;
                GameObject otherSlotObject = otherSlot.GetChild(i).gameObject;
                userDeckSlot.Add(userSlotObject.name, userSlotObject);
                otherDeckSlot.Add(otherSlotObject.name, otherSlotObject);
            }
            
            // The new reward mark shows when at least one completion entry has section TIER and an
            // empty complete_time.
            newRankRewardMark.SetActive ( 0 < ElhazData.userDataRenewal.complete.FindAll ( data => data.section.Equals ( "TIER" ) && data.complete_time.Equals ( string.Empty ) ).Count );
        }
    }

    private IEnumerator Start ()
    {
        // The match popup prefab is loaded once here and instantiated by PvpMatchSelect on each
        // tap.
        uiPopupPvpMatchSelect = Resources.Load("Prefab/UI/Popup/UIPopupPvpMatchSelect");
        // Start stays disabled until an opponent's deck has been shown by the enemy branch of
        // DeckDataDisplay.
        pvpStart.isEnabled = false;
        
        Function.FindChild(otherDeckInfo, "LabelOtherUserName").GetComponent<UILabel>().text = LocalizeManager.Instance.GetSystemString("WARNNING_SELECT_ADVERSAIRE");
        SetUserInfo(ElhazData.userDataRenewal.data);
        
        // Not awaited, but StartCoroutine runs GetUserCharacterInfo up to its first yield before
        // returning, so the own team and userMatchPoint are set before any opponent is compared
        // below.
        StartCoroutine ( GetUserCharacterInfo () );
        
        List<UserData>	battlePvpUserList	= ElhazData.battlePvpUserList;
        pieceCountList[0].text = ElhazData.userDataRenewal.data.piece1.ToString();
        pieceCountList[1].text = ElhazData.userDataRenewal.data.piece2.ToString();
        pieceCountList[2].text = ElhazData.userDataRenewal.data.piece3.ToString();
        pieceCountList[3].text = ElhazData.userDataRenewal.data.piece4.ToString();
        pieceCountList[4].text = ElhazData.userDataRenewal.data.piece5.ToString();
        pieceCountList[5].text = ElhazData.userDataRenewal.data.piece6.ToString();

        // A positive user_index means an opponent is already held in ElhazData, so only that
        // opponent is reloaded; otherwise a new opponent list is requested for the stored piece.
        if(0 < ElhazData.battlePvpUserData.user_index )
        {
            yield return StartCoroutine ( SetPieceSelect ( ElhazData.wishPieceIndex ) );
        }
        else
        {
            int itemIndex = 0;
            
            // Piece 0 maps to icon 1 and pieces 1 to 6 map to icons 21 to 26; for example, piece 3
            // shows itemIcon[23]. SetPieceSelect uses the same mapping.
            if( ElhazData.wishPieceIndex == 0 )
            {
                itemIndex	= 1;
            }
            else
            {
                itemIndex	= 20 + ElhazData.wishPieceIndex;
            }
            
            Texture	pieceImage	= ElhazData.itemIcon[ itemIndex ] as Texture;
            wishPieceTexture.mainTexture = pieceImage;
            yield return StartCoroutine ( PieceSelect ( ElhazData.wishPieceIndex ) );
        }
        
        PopupSceneManger.Instance.ViewPopupScene();

        // Waits one frame, once, if the popup scene is not shown yet; it does not loop until it is
        // shown.
        if(!PopupSceneManger.Instance.isShowView)
            yield return null;

        ui3DCamera.enabled = true;

        // Changing the piece or the match is allowed only while battleuUserActionIndex is 0 or
        // less.
        pieceSelectButton.enabled   = ElhazData.battleuUserActionIndex <= 0;
        matchChangeButton.isEnabled = ElhazData.battleuUserActionIndex <= 0;
        
        isInit = true;
    }
    
    /// <summary>
    /// Shows the own team and plays Wait on every Animation found under the model slots, with the
    /// model parent hidden while the slots are rebuilt. The closing half-second wait only delays
    /// the end of this coroutine, which Start does not await.
    /// </summary>
    private IEnumerator GetUserCharacterInfo ()
    {
        userCharacterSlot.SetActive(false);
        
        DeckDataDisplay (ElhazData.userDataRenewal.data, ElhazData.userDataRenewal.team2, ForcesEnum.ALLY );

        userCharacterSlot.SetActive(true);

        foreach ( GameObject slot in userModelSlot.Values )
        {
            Animation ani = slot.GetComponentInChildren<Animation>();
            if ( ani != null )
            {
                ani.CrossFade("Wait");
            }
        }
        
        yield return new WaitForSeconds(0.5f);
    }

    /// <summary>
    /// Takes an object and does nothing unless it is a UserData; the AP bar is filled from ap
    /// against max_ap, and gold and cash go through MonetaryUnit.
    /// </summary>
    private void SetUserInfo ( object obj )
    {
        if ( obj is UserData )
        {
            UserData userData = obj as UserData;
            GameObject progressApBar = Function.FindChild(userBaseInfo, "ProgressBarAP");
            UILabel goldLabel = Function.FindChild ( userBaseInfo, "LabelGold" ).GetComponent<UILabel>();
            UILabel cashLabel = Function.FindChild ( userBaseInfo, "LabelCash" ).GetComponent<UILabel>();
            Function.ProgressBar(progressApBar, userData.ap, userData.max_ap);
            goldLabel.text = Function.MonetaryUnit(userData.gold);
            cashLabel.text = Function.MonetaryUnit(userData.cash);
        }
    }

    /// <summary>
    /// Fills one side of the screen. ALLY rebuilds the own cards, models, attack cost and team
    /// bonuses and stores the match score. ENEMY fills the opponent panel and comparison label and
    /// then enables Start.
    /// </summary>
    private void DeckDataDisplay(UserData userData, List<TeamData> teamList, ForcesEnum forces)
    {
        int	    matchPoint	    = userData.match_score;
        int	    battlePoint	    = userData.battle_score;
        
        if (forces == ForcesEnum.ALLY)
        {
            // Attack cost starts at 50 and adds three times each card's cost; for example, cards
            // of cost 4 and 6 give 50 + 12 + 18 = 80.
            int cost = 50;
            int rankId	= 0;
            
            // The highest threshold reached picks the trophy sprite. For example, 2700 points pass
            // 2600 but not 3600, so rankId is 4 and the sprite is trophy_4; below 500 it stays 0.
            // The same ladder is repeated in the enemy branch and in ListItemRank, so a change
            // must be made in all three.
            if( battlePoint >= 10000 )
                rankId  = 9;
            else if( battlePoint >= 8000 )
                rankId = 8;
            else if( battlePoint >= 6000 )
                rankId = 7;
            else if( battlePoint >= 4800 )
                rankId = 6;
            else if( battlePoint >= 3600 )
                rankId = 5;
            else if( battlePoint >= 2600 )
                rankId = 4;
            else if( battlePoint >= 1800 )
                rankId = 3;
            else if( battlePoint >= 1000 )
                rankId = 2;
            else if( battlePoint >= 500 )
                rankId = 1;
            
            userMatchPoint = matchPoint;
            
            Function.FindChild(userDeckInfo, "LabelMatchingPoint").GetComponent<UILabel>().text = matchPoint.ToString();
            Function.FindChild(userDeckInfo, "LabelBattlePoint").GetComponent<UILabel>().text = battlePoint.ToString();
            Function.FindChild(userDeckInfo, "SpriteRankIcon").GetComponent<UISprite>().spriteName = "trophy_" + rankId.ToString();

            // Old models are removed before new ones are created, so repeat calls do not stack
            // models in a slot.
            character.Clear();
            foreach(GameObject slot in userModelSlot.Values)
            {
                Function.RemoveChilds(slot);
            }
            // Team entries fill card slots Slot1, Slot2 and so on in list order, so the team must
            // not have more entries than the deck list has slots.
            for ( int i = 0; i < teamList.Count; i++ )
            {
                CardData cardData = ElhazData.inventory.GetCardData(teamList[i].user_item_index);
                userDeckSlot["Slot" + (i + 1)].GetComponent<ListItemCardDeck>().SetDeck(cardData, null);
                CharacterDataSet characterSet = new CharacterDataSet();
                // The model goes to the slot named by the card's position, not by its list index.
                // StartCoroutine returns at the coroutine's first yield, so only a character
                // assigned by then is added to the list and animated below.
                StartCoroutine(CreateCharacter.Instance.CreateCharacterSet(cardData.baseData.item_index, characterSet, userModelSlot[("Slot" + cardData.variableData.position)]));
                if (characterSet.character != null)
                    character.Add(characterSet.character);
                
                cost += (cardData.baseData.cost * 3);
            }
            
            foreach(GameObject obj in character)
			{
                obj.animation.Play(CharacterAnimEnum.Wait.ToString());
			}

            needAp.text = cost.ToString ();
            
            // Bonuses are worked out from the same team list that was just displayed.
            SetDeckData(teamList);
        }
        else
        {
            // Bands are checked top to bottom against the own score, and the first match wins, so
            // every value lands in exactly one band. With an own score of 1000: 1300 or more is
            // very inferior, 1100 to 1299 inferior, 901 to 1099 equal, 701 to 900 superior, and
            // 700 or less very superior.
            if (userMatchPoint + 300 <= matchPoint)
            {
                labelMatchCompare.Key = "VERY_INFERIORITY";
                labelMatchCompare.color = Color.red;
            }
            else if (userMatchPoint + 100 <= matchPoint)
            {
                labelMatchCompare.Key = "INFERIORITY";
                labelMatchCompare.color = Color.magenta;
            }
            else if (userMatchPoint - 100 < matchPoint)
            {
                labelMatchCompare.Key = "EQUALITY";
                labelMatchCompare.color = Color.yellow;
            }
            else if (userMatchPoint - 300 >= matchPoint )
            {
                labelMatchCompare.Key = "VERY_SUPERIOR";
                labelMatchCompare.color = Color.blue;
            }
            else if (userMatchPoint - 100 >= matchPoint )
            {
                labelMatchCompare.Key = "SUPERIOR";
                labelMatchCompare.color = Color.green;
            }
            
            int rankId	= 0;
            if( battlePoint >= 10000 )
                rankId  = 9;
            else if( battlePoint >= 8000 )
                rankId = 8;
            else if( battlePoint >= 6000 )
                rankId = 7;
            else if( battlePoint >= 4800 )
                rankId = 6;
            else if( battlePoint >= 3600 )
                rankId = 5;
            else if( battlePoint >= 2600 )
                rankId = 4;
            else if( battlePoint >= 1800 )
                rankId = 3;
            else if( battlePoint >= 1000 )
                rankId = 2;
            else if( battlePoint >= 500 )
                rankId = 1;

            Function.FindChild(otherDeckInfo, "LabelMatchingPoint").GetComponent<UILabel>().text = matchPoint.ToString();
            Function.FindChild(otherDeckInfo, "LabelBattlePoint").GetComponent<UILabel>().text = battlePoint.ToString();
            Function.FindChild(otherDeckInfo, "LabelDefensePoint").GetComponent<UILabel>().text = userData.dp.ToString();
            Function.FindChild(otherDeckInfo, "LabelOtherUserName").GetComponent<UILabel>().text = userData.name;
            Function.FindChild(otherDeckInfo, "SpriteRankIcon").GetComponent<UISprite>().spriteName = "trophy_" + rankId.ToString();

            UITexture thumbnail = Function.FindChild ( otherDeckInfo, "OtherUserThumbnail" ).GetComponent<UITexture> ();
            if( !thumbnail.gameObject.activeSelf )
            {
                thumbnail.gameObject.SetActive ( true );
            }
            // The default texture is set first and is replaced only when cardThumbnail yields a
            // Texture for the opponent's thumbnail value.
            thumbnail.mainTexture = Resources.Load<Texture> ( "Texture/UI/0" );
            
            
            Texture ButtonThumnail = ElhazData.cardThumbnail[userData.thumbnail] as Texture;
            if (null != ButtonThumnail)
            {
                thumbnail.mainTexture = ButtonThumnail;
            }
            
            // Walks every opponent slot. Cards are built from item_index for the first team
            // entries, and the remaining slots are reset with Init, so a smaller team does not
            // leave the previous opponent's cards visible.
            for(int i = 0; i < otherDeckSlot.Count; i++)
            {
                ListItemCardDeck listItem = otherDeckSlot["Slot" + (i + 1)].GetComponent<ListItemCardDeck>();
                if( i < teamList.Count )
                {
                    CardData cardData = new CardData(teamList[i].item_index);
                    listItem.SetDeck ( cardData, null );
                }
                else
                {
                    listItem.Init();
                }                
            }

            // Start becomes usable only here, after an opponent has been shown.
            pvpStart.isEnabled = true;
        }
    }
    
    /// <summary>
    /// Finds each bonus group whose required item groups are all present in the team, and shows its
    /// icon in the Synergy slots in the order of Cache.Group.data.
    /// </summary>
    private void SetDeckData(List<TeamData> teamList)
    {
        GameObject	picture	= Function.FindChild(userDeckInfo, "Synergy");
        
        synergyData.Clear();
        
        if (picture != null)
        {
            var carryableGroupIndexList = new List<int>();
            
            foreach (Model.GroupData item in Cache.Group.data)
            {
                var carryable = true;
                var count = 0;
                
                var groupType = item.GetType();
                
                // Each group row has properties group1 to group8, read by reflection. A value of 0
                // or less is an empty requirement, and each positive value must match the
                // group_index of at least one team item. For example, group1 = 5, group2 = 7 and
                // the rest 0 needs items of groups 5 and 7. A missing property or a non-int value
                // throws.
                for (var i = 0; i < 8; ++i)
                {
                    var pi = groupType.GetProperty("group" + (i+1));
                    var groupIndex = (int) pi.GetValue(item, null);
                    
                    if (groupIndex <= 0)
                        ++count;
                    else
                    {
                        var team = teamList.Find(data => Cache.Item.GetData(data.item_index).group_index.Equals(groupIndex));
                        if (0 < groupIndex && team == null)
                        {
                            carryable = false;
                            break;
                        }
                    }
                }
                
                // A row with all eight requirements empty would match every team, so it is
                // excluded here.
                if (count.Equals(8))
                {
                    carryable = false;
                }
                
                if (carryable)
                {
                    carryableGroupIndexList.Add(item.effect_set_index);
                }
            }
            
            int num = picture.transform.childCount;
            // Bonuses fill Slot1, Slot2 and so on in order; slots past the last bonus are hidden,
            // and bonuses past the last slot are not shown.
            for ( int i = 0; i < num; i++)
            {
                GameObject synergyTexture = Function.FindChild(Function.FindChild(picture, "Slot" + (i + 1)), "TextureSynergy");
                if (null != synergyTexture)
                {
                    if( carryableGroupIndexList.Count > i )
                    {
                        synergyTexture.SetActive(true);
                        UITexture texture = synergyTexture.GetComponent<UITexture>();
                        // Without an icon for this effect index, the texture keeps whatever it
                        // showed before.
                        if(ElhazData.buffIcon.ContainsKey(carryableGroupIndexList[i]))
                        {
                            texture.mainTexture = ElhazData.buffIcon[carryableGroupIndexList[i]];
                        }
                        
                        // Name and text are effect strings keyed by N or T plus the effect index;
                        // for example, index 12 uses N12 and T12.
                        var skillName	= LocalizeManager.Instance.GetEffectString( "N" + carryableGroupIndexList[i]);
                        var skillText	= LocalizeManager.Instance.GetEffectString( "T" + carryableGroupIndexList[i]);

                        // Keyed by the slot object, which is the parent of the texture.
                        synergyData.Add(synergyTexture.transform.parent.gameObject, new CSynergyData(skillName,  skillText));
                    }
                    else
                    {
                        synergyTexture.SetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shows the chosen piece's icon. When an opponent is held, it loads that opponent's profile
    /// and then team in two requests in turn, and shows them. Start stays disabled when no opponent
    /// is held, because only the enemy display enables it.
    /// </summary>
    public IEnumerator SetPieceSelect ( int pieceIndex )
    {
        pvpStart.isEnabled = false;

        int itemIndex = 0;
        
        if( pieceIndex == 0 )
        {
            itemIndex	= 1;
        }
        else
        {
            itemIndex	= 20 + pieceIndex;
        }
        
        Texture	pieceImage	= ElhazData.itemIcon[ itemIndex ] as Texture;
        wishPieceTexture.mainTexture = pieceImage;
        
        if ( ElhazData.battlePvpUserData.user_index > 0 )
        {
            // These defaults let the display run with an empty profile and team if a response
            // callback never runs.
            UserData  otherUserData = new UserData ();
            List<TeamData> otherUserTeam = new List<TeamData> ();
            yield return StartCoroutine ( ClientManager.Instance.http.Request ( "/UserData" ).AddParam ( "user_index", ElhazData.battlePvpUserData.user_index.ToString () ).DoPostVoidFunction ( ( string json ) => {
                otherUserData = Function.JsonDeserialize<UserData> ( json );
            } ) );

            yield return StartCoroutine ( ClientManager.Instance.http.Request ( "/TeamList" ).AddParam ( "user_index", ElhazData.battlePvpUserData.user_index.ToString () ).AddParam ( "team_index", 3.ToString() ).DoPostVoidFunction ( ( string json ) => {
                otherUserTeam = Function.JsonDeserializeList<TeamData> ( json );
            } ) );

            DeckDataDisplay(otherUserData, otherUserTeam, ForcesEnum.ENEMY);
        }
    }
    
    /// <summary>
    /// Opens the deck editing popup scene, with city input blocked and a loading overlay shown
    /// during the synchronous load; enterBuildingEnum is set to ATTACK_POST before the scene object
    /// is created.
    /// </summary>
    IEnumerator DeckSetting()
    {
        if(false == isInit)
            yield break;
		
		CityManager.Instance.EventReceive(false);
		ClientManager.Instance.GetCommonLoading(CityManager.Instance.uiPopup);
		ElhazData.enterBuildingEnum = BuildingEnum.ATTACK_POST;
		UnityEngine.Object uiPopup = Resources.Load<GameObject>("Prefab/UI/PopupScene/PopupBuildingDeckScene");
		GameObject buildingDeck = Instantiate(uiPopup) as GameObject;
		PopupSceneManger.Instance.InitPopupScene(buildingDeck);
		ClientManager.Instance.DestroyCommonLoading();
		CityManager.Instance.EventReceive(true);
        
        yield break;
    }
    
	private IEnumerator RankInfo()
	{
        if(false == isInit)
            yield break;
		
		// City input is blocked only around the RankInfo call.
		CityManager.Instance.EventReceive(false);
		CityManager.Instance.RankInfo();
		CityManager.Instance.EventReceive(true);
        
        yield break;
	}
	
	private void PvpMatchSelect()
	{
		if( isInit )
		{
			GameObject pvpMatchPopup = Instantiate(uiPopupPvpMatchSelect) as GameObject;
			// The popup gets this manager in its manager field.
			pvpMatchPopup.GetComponent<PopupPvpMatchSelect>().manager = this;
			Function.AttachChild(CityManager.Instance.uiPopup, pvpMatchPopup);
		}
	}
	
	private IEnumerator PvpStart()
	{
        if(false == isInit)
            yield break;
		
		// With the SHIELD_OF_GUARD effect active, a confirm window warns first and the battle
		// check runs only from its YES button; without the effect, the check runs at once.
		if ( null != ElhazData.userDataRenewal.effect.Find ( (data) => data.effect_set_index.Equals ((int) EffectEnum.SHIELD_OF_GUARD ) ) )
		{
            GameObject uiPopup = Instantiate (Resources.Load ( "Prefab/UI/Popup/UIPopupConfirmWindow" )) as GameObject;
            Function.AttachChild(CityManager.Instance.uiPopup, uiPopup);
			
			PopupConfirmWindow popup = uiPopup.GetComponent<PopupConfirmWindow> ();
			popup.Init ( "YES", true );
            popup.noButtonName = "NO";
            popup.text = LocalizeManager.Instance.GetSystemString ( "SHIELD_CANCEL_WARNING" );
			popup.ButtonYesFunc = PvpStartBattlePvpCheck;
		}
		else
		{
			yield return StartCoroutine ( PvpStartBattlePvpCheck () );
		}
	}
	
	private IEnumerator PvpStartBattlePvpCheck()
	{
		// The 2D UI camera and the Start collider are turned off to block further taps during the
		// request. The failure handler, or the no-opponent branch below, turns them back on; on
		// success they stay off while the scene changes.
		CityManager.Instance.uiCamera2d.enabled = false;
		pvpStart.collider.enabled = false;

        if ( ElhazData.battlePvpUserData.user_index > 0 )
        {
            // The check sends the opponent's user_index and the wish piece, and the reply goes to
            // BattlePvpCheckSuccess or BattlePvpCheckFailure.
            yield return StartCoroutine ( ClientManager.Instance.http.Request ( "/BattlePvpCheck" ).AddParam ( "user_index", ElhazData.battlePvpUserData.user_index.ToString () ).AddParam ( "piece_index", ElhazData.wishPieceIndex.ToString () ).DoPost ( BattlePvpCheckSuccess, BattlePvpCheckFailure ) );
        }
		else
		{
			CityManager.Instance.uiCamera2d.enabled = true;
			pvpStart.collider.enabled = true;
			ClientManager.Instance.SystemErrorMessage( CityManager.Instance.uiPopup, LocalizeManager.Instance.GetSystemString ( "SYSTEM_MESSAGE_NONE_SELECT_USER" ) );
		}
	}
	
		
	private IEnumerator BattlePvpCheckSuccess(string text) 
	{
		// The check result is kept in ElhazData so it is still available after the scene load.
		ElhazData.battlePvpCheck = Function.JsonDeserialize<BattlePvpCheck>(text);
		// A replay left behind by the battle log must not take this battle's place.
		ElhazData.battleLog = null;
		
		// With a positive action index, a second BattlePvpCheck with category_index 4 is started
		// and is not awaited before the scene load begins.
		if( 0 < ElhazData.battleuUserActionIndex )
		{
			StartCoroutine ( ClientManager.Instance.http.Request ( "/BattlePvpCheck" ).AddParam ( "category_index", "4" ).AddParam ( "user_index", ElhazData.battlePvpUserData.user_index.ToString () ).AddParam ( "user_action_index", ElhazData.battleuUserActionIndex.ToString () ).DoPostVoidFunction () );
		}
		FadeInOut.LoadLevel("AdventureScene", 0.8f, 0f, Color.black);
        
        yield break;
	}
    
    private IEnumerator BattlePvpCheckFailure ( string text, Result result )
    {
        CityManager.Instance.uiCamera2d.enabled = true;
        pvpStart.collider.enabled = true;
        // The server's reason value is turned into the localized message that is shown.
        ClientManager.Instance.SystemErrorMessage( CityManager.Instance.uiPopup, LocalizeManager.Instance.GetServerSystemString ( result.reason ) );
        
        yield return null;
    }

	private IEnumerator Option()
	{
        if(false == isInit)
            yield break;

        CityManager.Instance.Option();
	}
	
	private void Message()
	{
		if( false == isInit )
			return;
		
		CityManager.Instance.Message();
	}
	
	private void GoldCharge()
	{
		if( false == isInit )
			return;
		
		CityManager.Instance.Shop(3);
	}
	
	private void CashCharge()
	{
		if( false == isInit )
			return;
		
		CityManager.Instance.Shop(4);
	}
	
	private IEnumerator Help()
	{	
		yield return StartCoroutine ( CityManager.Instance.SelectTypeTutorial(SelectionTypeTutorialEnum.ATTACK_POST_ENTER ) );
	}
	
	/// <summary>
	/// Clears the shared opponent, wish piece, other-user data, action index and building state, so
	/// the next visit starts with no opponent, then closes the popup scene.
	/// </summary>
	private void Exit()
	{
		if( true == isInit )
		{
			ElhazData.battlePvpUserData = new UserData();
			ElhazData.wishPieceIndex = 0;
			ElhazData.otherUserData = new Packet2.UserInfo ();
			ElhazData.enterBuildingEnum	= BuildingEnum.NONE;
			ElhazData.prePvpUserData = null;
            ElhazData.battleuUserActionIndex        = 0;
			PopupSceneManger.Instance.CloseScene();
		}
	}

    private void ProgressBarTooltip()
    {
        if(toolTip)
        {
            CityManager.Instance.ProgressBarTooltip ( toolTip );
        }
    }

    #region 이벤트 보상 피스 선택
    /// <summary>
    /// 이벤트 보상 피스 선택창 노출
    /// </summary>
    private void ShowPieceSelect()
    {
        // While collectionData has a completion time the piece cannot be chosen; a confirm window
        // is shown instead, and its YES opens the collection.
        if( !string.IsNullOrEmpty ( ElhazData.collectionData.complete_time ) )
        {
            var popup       = Resources.Load<GameObject>( "Prefab/UI/Popup/UIPopupConfirmWindow");
            var clon        = (GameObject)Instantiate(popup);
            Function.AttachChild(CityManager.Instance.uiPopup, clon);
            var popupConfirmWindow = clon.GetComponent<PopupConfirmWindow>();
            popupConfirmWindow.Init("RELIC_BOX", true, false, true);
            popupConfirmWindow.SetTitle(LocalizeManager.Instance.GetSystemString("CAN_NOT_SELECT_BOOTY"));
            popupConfirmWindow.text = LocalizeManager.Instance.GetSystemString("OBTAINED_RELIC_ATTACK04");
            popupConfirmWindow.headline = LocalizeManager.Instance.GetSystemString("CAN_NOT_SELECT_BOOTY_HEADLINE");
            popupConfirmWindow.ButtonYesFunc = YesEvent;
        }
        else
        {
            popupPieceSelect.SetActive(true);
        }
    }

    /// <summary>
    /// 비밀상자 보상 보기
    /// </summary>
    private IEnumerator YesEvent ()
    {
        CityManager.Instance.Collection ();
        yield break;
    }
    
    /// <summary>
    /// 피스 선택창 닫기
    /// </summary>
    private void ClosePieceSelect()
    {
        popupPieceSelect.SetActive(false);
    }

    /// <summary>
    /// 이벤트 보상 피스 선택
    /// </summary>
    public IEnumerator PieceSelect(GameObject listItem)
    {
        // The piece number is the single character at index 15 of the list item's name, so the
        // name needs at least 16 characters with a digit there, or Substring or ToInt32 throws.
        // Any value above 6, for example 7, becomes 0.
        int	pieceIndex	= System.Convert.ToInt32(listItem.name.Substring(15, 1));

        if(6 < pieceIndex )
        {
            pieceIndex	= 0;
        }
        
        yield return StartCoroutine ( PieceSelect ( pieceIndex ) );

		ClosePieceSelect();
    }
	
	/// <summary>
	/// Requests an opponent list for the piece, takes the first entry as the opponent and loads it
	/// through SetPieceSelect; the loading overlay covers the whole call.
	/// </summary>
	public IEnumerator PieceSelect(int pieceIndex)
	{
		ClientManager.Instance.GetCommonLoading(CityManager.Instance.uiPopup);
		
		// The list is emptied first, so a request whose callback never runs ends in the not-found
		// message.
		ElhazData.battlePvpUserList = new List<UserData>();

        // A positive piece sends category_index 3 with piece_index, and piece 0 sends
        // category_index 1 without it.
        if (pieceIndex > 0 )
        {
            yield return StartCoroutine ( ClientManager.Instance.http.Request ( "/BattlePvpUserList" ).AddParam ( "category_index", "3" ).AddParam ( "piece_index", pieceIndex.ToString () ).DoPostVoidFunction ( ( string json ) => {
                ElhazData.battlePvpUserList = Function.JsonDeserializeList<UserData> ( json );
            } ) );
        }
        else
        {
            yield return StartCoroutine ( ClientManager.Instance.http.Request ( "/BattlePvpUserList" ).AddParam ( "category_index", "1" ).DoPostVoidFunction ( ( string json ) => {
                ElhazData.battlePvpUserList = Function.JsonDeserializeList<UserData> ( json );
            } ) );
        }

        // On an empty list, the previous opponent and wish piece stay in ElhazData unchanged.
        if ( ElhazData.battlePvpUserList.Count > 0 )
        {
            ElhazData.battlePvpUserData	= ElhazData.battlePvpUserList[0];
            ElhazData.wishPieceIndex	= pieceIndex;
            yield return StartCoroutine ( SetPieceSelect ( ElhazData.wishPieceIndex ) );
        }
        else
        {
            ClientManager.Instance.SystemErrorMessage ( CityManager.Instance.uiPopup, LocalizeManager.Instance.GetSystemString ( "NOT_FOUND_TARGET" ) );
        }
        
        ClientManager.Instance.DestroyCommonLoading();
    }
    #endregion
}
