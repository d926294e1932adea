/*
 * Builds a TargetEnum from a side and a slot number. The int overload wraps its arguments in a
 * Packet2.CharacterData and defers to that overload, and a separate overload applies the same
 * table to Packet.CharacterData. Invalid input never throws; it yields TargetEnum.NONE.
 */
using UnityEngine;
using Model;


public static class EnumFunction 
{
    /// <summary>
    /// 진영과 위치정보를 가지고 타겟정보리턴.
    /// </summary>
    /// <returns>타겟 정보</returns>
    /// <param name="forces">진영 정보</param>
    /// <param name="position">위치 정보</param>
    public static TargetEnum GetForcesPositionToTargetIndex(int forces, int position)
    {
        // Only forces and position are set on the temporary object, and the lookup reads nothing
        // else from it.
        return GetForcesPositionToTargetIndex(new Packet2.CharacterData() { forces = forces, position = position });
    }
    
    /// <summary>
    /// 진영과 위치정보를 가지고 타겟정보리턴.
    /// </summary>
    /// <returns>타겟 정보</returns>
    /// <param name="characterData">캐릭터 정보</param>
    public static TargetEnum GetForcesPositionToTargetIndex(Packet2.CharacterData characterData)
    {
        // The int forces is cast to ForcesEnum, so any value not equal to ALLY or ENEMY falls to
        // the default branch.
        switch ((ForcesEnum)characterData.forces)
        {
            case ForcesEnum.ALLY:
                // Positions are 1-based: 1 to 8 map to TEAM1_CHARACTER1 to TEAM1_CHARACTER8, e.g.
                // ALLY with position 3 gives TEAM1_CHARACTER3; 0 or 9 falls through.
                switch (characterData.position)
                {
                    case 1: return TargetEnum.TEAM1_CHARACTER1;
                    case 2: return TargetEnum.TEAM1_CHARACTER2;
                    case 3: return TargetEnum.TEAM1_CHARACTER3;
                    case 4: return TargetEnum.TEAM1_CHARACTER4;
                    case 5: return TargetEnum.TEAM1_CHARACTER5;
                    case 6: return TargetEnum.TEAM1_CHARACTER6;
                    case 7: return TargetEnum.TEAM1_CHARACTER7;
                    case 8: return TargetEnum.TEAM1_CHARACTER8;
                    default: break;
                }
                break;
            case ForcesEnum.ENEMY:
                // Same 1 to 8 table for the opposing side, giving the TEAM2 values.
                switch (characterData.position)
                {
                    case 1: return TargetEnum.TEAM2_CHARACTER1;
                    case 2: return TargetEnum.TEAM2_CHARACTER2;
                    case 3: return TargetEnum.TEAM2_CHARACTER3;
                    case 4: return TargetEnum.TEAM2_CHARACTER4;
                    case 5: return TargetEnum.TEAM2_CHARACTER5;
                    case 6: return TargetEnum.TEAM2_CHARACTER6;
                    case 7: return TargetEnum.TEAM2_CHARACTER7;
                    case 8: return TargetEnum.TEAM2_CHARACTER8;
                    default: break;
                }
                break;
            default:
                break;
        }

        // Reached after any unmatched side or position, so callers should test for NONE rather
        // than expect an exception.
        return TargetEnum.NONE;
    }
    
    /// <summary>
    /// 진영과 위치정보를 가지고 타겟정보리턴.
    /// </summary>
    /// <returns>타겟 정보</returns>
    /// <param name="characterData">캐릭터 정보</param>
    public static TargetEnum GetForcesPositionToTargetIndex(Packet.CharacterData characterData)
    {
        // Same table as the Packet2 overload; a change to one must be copied to the other to keep
        // both packet types consistent.
        switch ((ForcesEnum)characterData.forces)
        {
            case ForcesEnum.ALLY:
                switch (characterData.position)
                {
                    case 1: return TargetEnum.TEAM1_CHARACTER1;
                    case 2: return TargetEnum.TEAM1_CHARACTER2;
                    case 3: return TargetEnum.TEAM1_CHARACTER3;
                    case 4: return TargetEnum.TEAM1_CHARACTER4;
                    case 5: return TargetEnum.TEAM1_CHARACTER5;
                    case 6: return TargetEnum.TEAM1_CHARACTER6;
                    case 7: return TargetEnum.TEAM1_CHARACTER7;
                    case 8: return TargetEnum.TEAM1_CHARACTER8;
                    default: break;
                }
                break;
            case ForcesEnum.ENEMY:
                switch (characterData.position)
                {
                    case 1: return TargetEnum.TEAM2_CHARACTER1;
                    case 2: return TargetEnum.TEAM2_CHARACTER2;
                    case 3: return TargetEnum.TEAM2_CHARACTER3;
                    case 4: return TargetEnum.TEAM2_CHARACTER4;
                    case 5: return TargetEnum.TEAM2_CHARACTER5;
                    case 6: return TargetEnum.TEAM2_CHARACTER6;
                    case 7: return TargetEnum.TEAM2_CHARACTER7;
                    case 8: return TargetEnum.TEAM2_CHARACTER8;
                    default: break;
                }
                break;
            default:
                break;
        }

        // Shared fallback for an unmatched side or slot in this overload.
        return TargetEnum.NONE;
    }
}
