/*
 * Builds the battle log popup for one building. Start loads the row prefab, then
 * BattleLogListUpdate filters the user's action records down to the PvP sections that belong to
 * that building, sorts them newest first and creates one ListItemBattleLog row per record under
 * battleLogList. Each row gets this popup as its manager and its record as logData. Close reopens
 * the building menu for the same buildingIndex and then destroys the popup.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Packet2;

public class PopupBattleLog : MonoBehaviour
{
    /// <summary>
    /// Read as a BuildingEnum; only ATTACK_POST and DEFENSE_POST produce rows, and any other value
    /// leaves the list empty.
    /// </summary>
    public int buildingIndex;

    public GameObject attackPostBattleLogTitle;
    public GameObject defensePostBattleLogTitle;

    public GameObject battleLogList;
    UnityEngine.Object uiListItemBattleLog;

    public GameObject battleLogEmpty;

    public void Close ()
    {
        CityManager.Instance.BuildingMenu( buildingIndex );
        Destroy( gameObject );
    }

    void Start ()
    {
        // The prefab must be loaded before BattleLogListUpdate runs, because that method
        // instantiates it once for each row.
        uiListItemBattleLog = Resources.Load( "Prefab/UI/ListItem/UIListItemBattleLog" );
        BattleLogListUpdate();
    }

    void BattleLogListUpdate ()
    {
        // The first pass keeps any section containing BATTLE_PVP; the switch then keeps only the
        // six exact sections of the current building.
        List<ActionData> logList = ElhazData.userDataRenewal.action.FindAll( d => d.section.Contains( "BATTLE_PVP" ) );
        List<ActionData> filteredLogList = new List<ActionData>();

        switch ( (BuildingEnum)buildingIndex )
        {
            case BuildingEnum.ATTACK_POST:
                for ( int i = 0; logList.Count > i; i++ )
                {
                    if ( logList[i].section.Equals( "BATTLE_PVP_VICTORY_ITEM_REWARD" ) ||
                        logList[i].section.Equals( "BATTLE_PVP_DEPEAT_ITEM_SPEND" ) ||
                        logList[i].section.Equals( "BATTLE_PVP_VICTORY_ITEM_FAILED" ) ||
                        logList[i].section.Equals( "BATTLE_PVP_DEPEAT_ITEM_SPEND_PROTECT" ) ||
                        logList[i].section.Equals( "BATTLE_PVP_VICTORY_LOOT_ITEM_REWARD" ) ||
                        logList[i].section.Equals( "BATTLE_PVP_DEPEAT_LOOT_FAILED" )
                             )
                    {
                        filteredLogList.Add( logList[i] );
                    }
                }

                attackPostBattleLogTitle.SetActive( true );
                defensePostBattleLogTitle.SetActive( false );
                break;

            case BuildingEnum.DEFENSE_POST:
                for ( int i = 0; logList.Count > i; i++ )
                {
                    if ( logList[i].section.Equals( "BATTLE_PVP_FROM_DEPEAT_ITEM_SPEND" ) ||
                         logList[i].section.Equals( "BATTLE_PVP_FROM_VICTORY_ITEM_REWARD" ) ||
                         logList[i].section.Equals( "BATTLE_PVP_FROM_DEPEAT_ITEM_SPEND_PROTECT" ) ||
                         logList[i].section.Equals( "BATTLE_PVP_FROM_VICTORY_ITEM_REWARD_FAILED" ) ||
                         logList[i].section.Equals( "BATTLE_PVP_FROM_DEPEAT_LOOT_ITEM_SPEND" ) ||
                         logList[i].section.Equals( "BATTLE_PVP_FROM_VICTORY_LOOT_PROTECT" )
                             )
                    {
                        filteredLogList.Add( logList[i] );
                    }
                }

                attackPostBattleLogTitle.SetActive( false );
                defensePostBattleLogTitle.SetActive( true );
                break;

            default:
                break;
        }

        if ( null != filteredLogList && 0 < filteredLogList.Count )
        {
            battleLogEmpty.SetActive( false );
            // The comparator returns -1 when a is later, so newer records come first; a record at
            // 10:00 sorts before one at 09:00. Each register_time is parsed again on every
            // comparison.
            filteredLogList.Sort( new Comparison<ActionData>
                (
                delegate ( ActionData a, ActionData b )
                {
                    if ( DateTime.Parse( a.register_time ).Equals( DateTime.Parse( b.register_time ) ) )
                        return 0;
                    else if ( DateTime.Parse( a.register_time ) < DateTime.Parse( b.register_time ) )
                        return 1;
                    else
                        return -1;
                } ) );

            foreach ( ActionData bd in filteredLogList )
            {
                GameObject listItem = Instantiate( uiListItemBattleLog ) as GameObject;
                Function.AttachChild( battleLogList, listItem, false );

                listItem.GetComponent<ListItemBattleLog>().manager = this;
                listItem.GetComponent<ListItemBattleLog>().logData = bd;
                // The grid is repositioned after each added row so the rows are laid out in list
                // order.
                battleLogList.GetComponent<UIGrid>().Reposition();
            }

        }
        else
        {
            // Shown when nothing matched, including when buildingIndex is neither post.
            battleLogEmpty.SetActive( true );
        }
    }
}
