/*
 * Fills one row of the PvP battle log from an ActionData record and offers follow-up actions from
 * that row. Start waits until the owning PopupBattleLog assigns logData and decodes its JSON
 * arguments. It then maps the record's section string, plus whether the item is gold, to a
 * TraceEnum, and a switch on that value sets the attack or defense icon, the result text and
 * colour, and the reward group. GotoPvp, Replay and PvpRequest all read logData, so they only work
 * once it is assigned.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Packet2;

public class ListItemBattleLog : MonoBehaviour
{
    /// <summary>
    /// Owning popup, set by PopupBattleLog before Start reads it. Its buildingIndex picks the
    /// button caption, and GotoPvp hands it on to the PvP popup it opens.
    /// </summary>
    public PopupBattleLog manager;
    public UITexture thumbnail;
    public UILabel userName;
    public UILabel battleTime;

    public GameObject battleResultGroup;
    public GameObject attackIcon;
    public GameObject defenseIcon;

    public Localizer battleResult;

    public GameObject RewardResultGroup;

    public UITexture rewardIcon;
    public Localizer rewardResult;

    public Localizer battlePointResult;

    public GameObject userStateGroup;
    public UILabel matchingPoint;
    public UILabel defensePoint;

    public UIImageButton gotoPvpButton;
    /// <summary>
    /// Label of whichever caption object Start activates; it is filled in at runtime rather than in
    /// the inspector.
    /// </summary>
    UILabel gotoPvpButtonText;
    public GameObject gotoPvpButtonTextRevenge;
    public GameObject gotoPvpButtonTextReattack;

    public GameObject matchCountOverText;

    #region COLOR_CODE
    /// <summary>
    /// Channels are written on a 0–255 scale and divided by 255 because Unity's Color uses 0–1.
    /// successColor marks won results and failedColor lost ones in the switch below.
    /// </summary>
    private Color successColor = new Color(254.0f / 255.0f, 254.0f / 255.0f, 0.0f);
    private Color failedColor = new Color(203.0f / 255.0f, 130.0f / 255.0f, 234.0f / 255.0f);
    private Color grayColor = new Color(228.0f / 255.0f, 228.0f / 255.0f, 228.0f / 255.0f);
    private Color beigeColor = new Color(231.0f / 255.0f, 200.0f / 255.0f, 159.0f / 255.0f);
    #endregion

    #region INSTANCE_DATA
    /// <summary>
    /// Battle record this row shows. Its section string drives the whole layout, arguments holds
    /// JSON, index identifies the stored battle for Replay, and other_user_index is the opponent.
    /// </summary>
    public ActionData logData;
    /// <summary>
    /// Opponent picked by GotoPvp from the server list; it stays null when that list is empty.
    /// </summary>
    public UserData battlePvpUserData;
    #endregion

    IEnumerator Start ()
    {
        // Polls once per frame so nothing below runs before PopupBattleLog assigns logData after
        // instantiating this row.
        while ( logData == null )
        {
            yield return null;
        }

        // A buildingIndex of 2 shows the reattack caption and any other value shows the revenge
        // caption; only one caption object is active at a time.
        if ( manager.buildingIndex.Equals( 2 ) )
        {
            gotoPvpButtonTextReattack.SetActive( true );
            gotoPvpButtonTextRevenge.SetActive( false );
            gotoPvpButtonText = gotoPvpButtonTextReattack.GetComponent<UILabel>();
        }
        else
        {
            gotoPvpButtonTextReattack.SetActive( false );
            gotoPvpButtonTextRevenge.SetActive( true );
            gotoPvpButtonText = gotoPvpButtonTextRevenge.GetComponent<UILabel>();
        }

        // Per-record details (name, thumbnail key, item, quantity, scores) arrive as a JSON string
        // inside logData.arguments.
        ActionArgsData arguments = Function.JsonDeserialize<ActionArgsData>( logData.arguments );

        // The thumbnail keeps the prefab's texture when the key is absent or the stored object is
        // not a Texture.
        if ( ElhazData.cardThumbnail.ContainsKey( arguments.thumbnail ) )
        {
            Texture image = ElhazData.cardThumbnail[arguments.thumbnail] as Texture;
            if ( null != image )
            {
                thumbnail.mainTexture = image;
            }
        }

        userName.text = arguments.name;

        DateTime registerTime = DateTime.Parse( logData.register_time );
        // register_time is parsed with the current culture's rules and shown as year.month.day
        // hour:minute in 24-hour form.
        battleTime.text = registerTime.ToString( "yyyy.MM.dd HH:mm" );

        int pieceIndex = arguments.item_index;
        int pieceCount = arguments.quantity;
        // An item_index of 1 marks the reward as gold and any other index is treated as a piece.
        // The same index also picks the icon from ElhazData.itemIcon below.
        bool isGold = pieceIndex.Equals( 1 );
        int score = 0;
        TraceEnum traceEnum = default( TraceEnum );

        #region 수집품 습득
        // Sections without BATTLE_PVP_FROM are battles this user started and use the attack score.
        // Sections containing it are battles against this user and use the defense score. The
        // later else-if is the exact complement, so every record takes one of the two branches.
        if( !logData.section.Contains( "BATTLE_PVP_FROM" ) )
        {
            score = arguments.attack_battle_score;

            // Item-reward and loot-reward victories map to the same steal-success values, split
            // only by gold versus piece.
            if ( logData.section.Equals( "BATTLE_PVP_VICTORY_ITEM_REWARD" ) )
            {
                if ( isGold )
                {
                    traceEnum = TraceEnum.BATTLE_PVP_VICTORY_GOLD_STEAL_SUCCESS;
                }
                else
                {
                    traceEnum = TraceEnum.BATTLE_PVP_VICTORY_PIECE_STEAL_SUCCESS;
                }
            }
            else if ( logData.section.Equals( "BATTLE_PVP_VICTORY_ITEM_FAILED" ) )
            {
                if ( isGold )
                {
                }
                else
                {
                    traceEnum = TraceEnum.BATTLE_PVP_VICTORY_PIECE_STEAL_FAILED;
                }
            }
            else if( logData.section.Equals( "BATTLE_PVP_VICTORY_LOOT_ITEM_REWARD" ) )
            {
                if ( isGold )
                {
                    traceEnum = TraceEnum.BATTLE_PVP_VICTORY_GOLD_STEAL_SUCCESS;
                }
                else
                {
                    traceEnum = TraceEnum.BATTLE_PVP_VICTORY_PIECE_STEAL_SUCCESS;
                }
            }
            else
            {
                //"BATTLE_PVP_DEPEAT_ITEM_SPEND" || "BATTLE_PVP_DEPEAT_LOOT_FAILED"
                if ( isGold )
                {
                    traceEnum = TraceEnum.BATTLE_PVP_DEFEAT_GOLD_STEAL_FAILED;
                }
                else
                {
                    traceEnum = TraceEnum.BATTLE_PVP_DEFEAT_PIECE_STEAL_FAILED;
                }
            }
        }
        #endregion 수집품 습득

        #region 수집품 보호
        else if( logData.section.Contains( "BATTLE_PVP_FROM" ) )
        {
            // Item-spend and loot-item-spend defeats map to the protect-failed values, and every
            // other FROM section falls through to the protect-success values.
            score = arguments.defense_battle_score;

            if ( logData.section.Equals( "BATTLE_PVP_FROM_DEPEAT_ITEM_SPEND" ) )
            {
                if ( isGold )
                {
                    traceEnum = TraceEnum.BATTLE_PVP_FROM_DEPEAT_GOLD_PROTECT_FAILED;
                }
                else
                {
                    traceEnum = TraceEnum.BATTLE_PVP_FROM_DEFEAT_PIECE_PROTECT_FAILED;
                }
            }
            else if ( logData.section.Equals( "BATTLE_PVP_FROM_DEPEAT_ITEM_SPEND_PROTECT" ) )
            {
                if ( isGold )
                {
                }
                else
                {
                    traceEnum = TraceEnum.BATTLE_PVP_FROM_DEFEAT_PIECE_PROTECT_SUCCESS;
                }
            }
            else if( logData.section.Equals( "BATTLE_PVP_FROM_DEPEAT_LOOT_ITEM_SPEND" ) )
            {
                if ( isGold )
                {
                    traceEnum = TraceEnum.BATTLE_PVP_FROM_DEPEAT_GOLD_PROTECT_FAILED;
                }
                else
                {
                    traceEnum = TraceEnum.BATTLE_PVP_FROM_DEFEAT_PIECE_PROTECT_FAILED;
                }
            }
            else
            {
                //BATTLE_PVP_FROM_VICTORY_ITEM_REWARD || BATTLE_PVP_FROM_VICTORY_ITEM_REWARD_FAILED || BATTLE_PVP_FROM_VICTORY_LOOT_PROTECT
                if ( isGold )
                {
                    traceEnum = TraceEnum.BATTLE_PVP_FROM_VICTORY_GOLD_PROTECT_SUCCESS;
                }
                else
                {
                    traceEnum = TraceEnum.BATTLE_PVP_FROM_VICTORY_PIECE_PROTECT_SUCCESS;
                }
            }
        }
        #endregion 수집품 보호

        // The score line is the number, a space and the localized GAIN word, so a score of 30
        // becomes "30 " followed by that text.
        battlePointResult.GetComponent<UILabel>().text = score.ToString() + " " + LocalizeManager.Instance.GetSystemString( "GAIN" );

        // Each case sets which of the two icons is visible, the result key and colour, and whether
        // the reward group shows. For example, section BATTLE_PVP_VICTORY_ITEM_REWARD with
        // item_index 1 and quantity 50 gives BATTLE_PVP_VICTORY_GOLD_STEAL_SUCCESS. That case
        // shows the attack icon, ATTACK_SUCCESS in successColor, and a reward label of 50 followed
        // by the GOLD_GAIN text.
        switch ( traceEnum )
        {
            case TraceEnum.BATTLE_PVP_VICTORY_PIECE_STEAL_SUCCESS:
                attackIcon.SetActive( true );
                defenseIcon.SetActive( false );

                battleResult.Key = "ATTACK_SUCCESS";
                battleResult.UILabel.color = successColor;

                RewardResultGroup.SetActive( true );

                // The reward row needs both a positive item index and a positive count; otherwise
                // the group enabled just above is hidden again.
                if ( 0 < pieceIndex && 0 < pieceCount )
                {
                    Texture image = ElhazData.itemIcon[pieceIndex] as Texture;
                    rewardIcon.mainTexture = image;
                    rewardResult.Key = "BOOTY_GAIN";
                }
                else
                {
                    RewardResultGroup.SetActive( false );
                }
                break;

            case TraceEnum.BATTLE_PVP_FROM_DEFEAT_PIECE_PROTECT_FAILED:
                attackIcon.SetActive( false );
                defenseIcon.SetActive( true );

                battleResult.Key = "DEFENSE_FAILURE";
                battleResult.UILabel.color = failedColor;

                RewardResultGroup.SetActive( true );

                if ( 0 < pieceIndex && 0 < pieceCount )
                {
                    Texture image = ElhazData.itemIcon[pieceIndex] as Texture;
                    rewardIcon.mainTexture = image;
                    rewardResult.Key = "RELIC_PIECE_LOSS";
                }
                else
                {
                    RewardResultGroup.SetActive( false );
                }
                break;

            case TraceEnum.BATTLE_PVP_VICTORY_PIECE_STEAL_FAILED:
                attackIcon.SetActive( true );
                defenseIcon.SetActive( false );

                battleResult.Key = "ATTACK_SUCCESS";
                battleResult.UILabel.color = successColor;

                RewardResultGroup.SetActive( true );

                // Only the index is checked here because the GAIN_FAILURE row shows an icon but no
                // quantity.
                if ( 0 < pieceIndex )
                {
                    Texture image = ElhazData.itemIcon[pieceIndex] as Texture;
                    rewardIcon.mainTexture = image;
                    rewardResult.Key = "GAIN_FAILURE";
                }
                else
                {
                    RewardResultGroup.SetActive( false );
                }
                break;

            case TraceEnum.BATTLE_PVP_FROM_DEFEAT_PIECE_PROTECT_SUCCESS:
                attackIcon.SetActive( false );
                defenseIcon.SetActive( true );

                battleResult.Key = "DEFENSE_FAILURE";
                battleResult.UILabel.color = failedColor;

                RewardResultGroup.SetActive( false );
                break;

            case TraceEnum.BATTLE_PVP_DEFEAT_PIECE_STEAL_FAILED:
                attackIcon.SetActive( true );
                defenseIcon.SetActive( false );

                battleResult.Key = "ATTACK_FAILURE";
                battleResult.UILabel.color = failedColor;

                if ( 0 < pieceIndex )
                {
                    RewardResultGroup.SetActive( true );
                    Texture image = ElhazData.itemIcon[pieceIndex] as Texture;
                    rewardIcon.mainTexture = image;
                    rewardResult.Key = "GAIN_FAILURE";
                }
                else
                {
                    RewardResultGroup.SetActive( false );
                }
                break;

            case TraceEnum.BATTLE_PVP_FROM_VICTORY_PIECE_PROTECT_SUCCESS:
                attackIcon.SetActive( false );
                defenseIcon.SetActive( true );

                battleResult.Key = "DEFENSE_SUCCESS";
                battleResult.UILabel.color = successColor;

                RewardResultGroup.SetActive( false );
                break;

            case TraceEnum.BATTLE_PVP_VICTORY_GOLD_STEAL_SUCCESS:
                attackIcon.SetActive( true );
                defenseIcon.SetActive( false );

                battleResult.Key = "ATTACK_SUCCESS";
                battleResult.UILabel.color = successColor;

                RewardResultGroup.SetActive( true );

                if ( 0 < pieceIndex && 0 < pieceCount )
                {
                    Texture image = ElhazData.itemIcon[pieceIndex] as Texture;
                    rewardIcon.mainTexture = image;
                    // Gold rows write the label text directly, with the count in front, instead of
                    // setting a localization key.
                    rewardResult.UILabel.text = pieceCount + LocalizeManager.Instance.GetSystemString( "GOLD_GAIN" );
                }
                else
                {
                    RewardResultGroup.SetActive( false );
                }
                break;

            case TraceEnum.BATTLE_PVP_FROM_DEPEAT_GOLD_PROTECT_FAILED:
                attackIcon.SetActive( false );
                defenseIcon.SetActive( true );

                battleResult.Key = "DEFENSE_FAILURE";
                battleResult.UILabel.color = failedColor;

                RewardResultGroup.SetActive( true );

                if ( 0 < pieceIndex && 0 < pieceCount )
                {
                    Texture image = ElhazData.itemIcon[pieceIndex] as Texture;
                    rewardIcon.mainTexture = image;
                    rewardResult.GetComponent<UILabel>().text = pieceCount.ToString() + LocalizeManager.Instance.GetSystemString( "GOLD_LOSS" );
                }
                else
                {
                    RewardResultGroup.SetActive( false );
                }
                break;

            case TraceEnum.BATTLE_PVP_DEFEAT_GOLD_STEAL_FAILED:
                attackIcon.SetActive( true );
                defenseIcon.SetActive( false );

                battleResult.Key = "ATTACK_FAILURE";
                battleResult.UILabel.color = failedColor;

                if ( 0 < pieceIndex )
                {
                    RewardResultGroup.SetActive( true );
                    Texture image = ElhazData.itemIcon[pieceIndex] as Texture;
                    rewardIcon.mainTexture = image;
                    rewardResult.Key = "GAIN_FAILURE";
                }
                else
                {
                    RewardResultGroup.SetActive( false );
                }

                break;

            case TraceEnum.BATTLE_PVP_FROM_VICTORY_GOLD_PROTECT_SUCCESS:
                attackIcon.SetActive( false );
                defenseIcon.SetActive( true );

                battleResult.Key = "DEFENSE_SUCCESS";
                battleResult.UILabel.color = successColor;
                RewardResultGroup.SetActive( false );
                break;
        }

        // After the switch, the user-state group is shown, the match-count text is hidden and the
        // PvP button is enabled, so the button becomes usable only once the row is filled.
        userStateGroup.SetActive( true );

        matchCountOverText.SetActive( false );
        gotoPvpButton.isEnabled = true;
    }

    IEnumerator GotoPvp ()
    {
        // The shared list is replaced with an empty one first, so if the request callback does not
        // run, the count check below finds no entries.
        ElhazData.battlePvpUserList = new List<UserData>();
        // Asks the server for PvP candidates for the opponent in this record; the callback
        // overwrites ElhazData.battlePvpUserList with the decoded JSON list.
        yield return StartCoroutine(
            ClientManager.Instance.http.Request( "/BattlePvpUserList" )
            .AddParam( "category_index", "4" )
            .AddParam( "user_index", logData.other_user_index.ToString() )
            .DoPostVoidFunction(
                ( string json ) =>
                {
                    ElhazData.battlePvpUserList = Function.JsonDeserializeList<UserData>( json );
                }
                )
            );

        // Only the first entry of the returned list is used, and an empty list leaves
        // battlePvpUserData null, which leads to the error message below.
        battlePvpUserData = null;
        if ( 0 < ElhazData.battlePvpUserList.Count )
        {
            foreach ( UserData pvpUserData in ElhazData.battlePvpUserList )
            {
                battlePvpUserData = pvpUserData;
                break;
            }
        }

        if ( null != battlePvpUserData )
        {
            // The confirmation popup is created under the city UI popup root and is given this
            // row's manager and the chosen opponent.
            GameObject popupGotoPvp = (GameObject)Instantiate( Resources.Load( "Prefab/UI/Popup/UIPopupGotoPvp" ) );
            Function.AttachChild( CityManager.Instance.uiPopup, popupGotoPvp );
            popupGotoPvp.GetComponent<PopupGotoPvp>().manager = this.manager;
            popupGotoPvp.GetComponent<PopupGotoPvp>().battlePvpUserData = battlePvpUserData;
        }
        else
        {
            ClientManager.Instance.SystemErrorMessage( CityManager.Instance.uiPopup, "SYSTEM_MESSAGE_IMPOSSIBLE_PVP_USER" );
        }
    }

    IEnumerator Replay ()
    {
        // An index of 0 or less means there is no stored battle to fetch, so an error message is
        // shown instead.
        if ( 0 < logData.index )
        {
            // City event reception is turned off while the battle log is fetched and passed to
            // ElhazData.SetBattleLog, and it is turned back on just before the scene change.
            CityManager.Instance.EventReceive( false );
            yield return StartCoroutine(
            ClientManager.Instance.http.Request( "/BattleLog" )
            .AddParam( "user_battle_index", logData.index.ToString() )
            .DoPost( ElhazData.SetBattleLog, null )
            );

            // The replay's opponent name comes from this row's label, and the entered building is
            // set to ATTACK_POST before AdventureScene loads.
            ElhazData.battlePvpUserData.name = userName.text;
            ElhazData.enterBuildingEnum = BuildingEnum.ATTACK_POST;

            CityManager.Instance.EventReceive( true );
            FadeInOut.LoadLevel( "AdventureScene", 0.5f, 0.0f, Color.black );
        }
        else
        {
            ClientManager.Instance.SystemErrorMessage( CityManager.Instance.uiPopup, "REPLAY_NONE_DATA_ERROR" );
        }
    }

    void PvpRequest ()
    {
        PopupSupportRequestFriendList popupSupportRequestFriendList = CityManager.Instance.OnSupportRequestFriendListPopup();
        popupSupportRequestFriendList.Init( logData.other_user_index );
        // Ten Vector3.back terms add up to (0, 0, -10), so the friend-list popup sits at the
        // battle log popup's local position moved 10 units along negative z.
        popupSupportRequestFriendList.transform.localPosition = manager.transform.localPosition + (Vector3.back + Vector3.back + Vector3.back + Vector3.back + Vector3.back + Vector3.back + Vector3.back + Vector3.back + Vector3.back + Vector3.back);
    }
}
