/*
 * UserData extended with leader and sub-leader item records for PvE battles.
 */
using System;

namespace Packet2
{
    /// <summary>전투용 UserData
    /// </summary>
    public class BattlePveUserData : UserData
    {
        public ItemData leader_data;
        public ItemData sub_leader_data;
        public Char u = 'R';
    }

}
