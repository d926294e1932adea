/*
 * Maps between the game's building, team, support, operation, card deck, target, position and
 * forces enums with fixed tables. The building conversions cover only the buildings that the other
 * enum has a counterpart for, and throw an Exception naming the value otherwise, while the target
 * conversions fall back to NONE instead of throwing. ToOperateEnum and ToBuildingEnum(OperateEnum)
 * are inverses over church, marketplace and pub; ToSupportEnum and ToBuildingEnum(SupportEnum) are
 * inverses over seven buildings; ToTeamEnum and ToBuildingEnum(TeamEnum) are inverses over the
 * three posts.
 */
using System;
using UnityEngine;
using Model;
using Packet;

public static class EnumConvert 
{
    /// <summary>
    /// Only the three post teams have a building; any other team value throws.
    /// </summary>
    public static BuildingEnum ToBuildingEnum(TeamEnum teamEnum)
    {
        if (teamEnum == TeamEnum.HUNTER_POST) return BuildingEnum.HUNTER_POST;
        else if (teamEnum == TeamEnum.ATTACK_POST) return BuildingEnum.ATTACK_POST;
        else if (teamEnum == TeamEnum.DEFENSE_POST) return BuildingEnum.DEFENSE_POST;

        throw new Exception("ToBuildingEnum 변환할수없음: " + teamEnum);
    }

    /// <summary>
    /// Each assist value maps to the building it supports, e.g. PUB_SALES_ASSIST gives PUB and
    /// TRAINING_POST_ASSIST gives TRAINING_POST.
    /// </summary>
    public static BuildingEnum ToBuildingEnum(SupportEnum supportEnum)
    {
        if (supportEnum == SupportEnum.HUNTER_POST_ASSIST) return BuildingEnum.HUNTER_POST;
        else if (supportEnum == SupportEnum.ATTACK_POST_ASSIST) return BuildingEnum.ATTACK_POST;
        else if (supportEnum == SupportEnum.DEFENSE_POST_ASSIST) return BuildingEnum.DEFENSE_POST;
        else if (supportEnum == SupportEnum.TRAINING_POST_ASSIST) return BuildingEnum.TRAINING_POST;
        else if (supportEnum == SupportEnum.CHURCH_SALES_ASSIST) return BuildingEnum.CHURCH;
        else if (supportEnum == SupportEnum.MARKETPLACE_SALES_ASSIST) return BuildingEnum.MARKETPLACE;
        else if (supportEnum == SupportEnum.PUB_SALES_ASSIST) return BuildingEnum.PUB;

        // Reached for any support value outside the seven listed, so callers must avoid or catch
        // it.
        throw new Exception("ToSupportEnum 변환할수없음: " + supportEnum);
    }

    /// <summary>
    /// Only church, marketplace and pub have an operate value; the posts and the training post
    /// throw here.
    /// </summary>
    public static OperateEnum ToOperateEnum(BuildingEnum buildingEnum)
    {
        if (buildingEnum == BuildingEnum.CHURCH) return OperateEnum.CHURCH_OPERATE;
        else if (buildingEnum == BuildingEnum.MARKETPLACE) return OperateEnum.MARKETPLACE_OPERATE;
        else if (buildingEnum == BuildingEnum.PUB) return OperateEnum.PUB_OPERATE;

        throw new Exception("ToOperateEnum 변환할수없음: " + buildingEnum);
    }
    
    public static BuildingEnum ToBuildingEnum(OperateEnum operateEnum)
    {
        if (operateEnum == OperateEnum.CHURCH_OPERATE) return BuildingEnum.CHURCH;
        else if (operateEnum == OperateEnum.MARKETPLACE_OPERATE) return BuildingEnum.MARKETPLACE;
        else if (operateEnum == OperateEnum.PUB_OPERATE) return BuildingEnum.PUB;

        throw new Exception("ToBuildingEnum 변환할수없음: " + operateEnum);
    }


    /// <summary>
    /// Mirrors ToBuildingEnum(SupportEnum) over the same seven pairs, so a pair added to one should
    /// be added to the other to keep the round trip.
    /// </summary>
    public static SupportEnum ToSupportEnum(BuildingEnum buildingEnum)
    {
        if (buildingEnum == BuildingEnum.HUNTER_POST) return SupportEnum.HUNTER_POST_ASSIST;
        else if (buildingEnum == BuildingEnum.ATTACK_POST) return SupportEnum.ATTACK_POST_ASSIST;
        else if (buildingEnum == BuildingEnum.DEFENSE_POST) return SupportEnum.DEFENSE_POST_ASSIST;
        else if (buildingEnum == BuildingEnum.TRAINING_POST) return SupportEnum.TRAINING_POST_ASSIST;
        else if (buildingEnum == BuildingEnum.CHURCH) return SupportEnum.CHURCH_SALES_ASSIST;
        else if (buildingEnum == BuildingEnum.MARKETPLACE) return SupportEnum.MARKETPLACE_SALES_ASSIST;
        else if (buildingEnum == BuildingEnum.PUB) return SupportEnum.PUB_SALES_ASSIST;

        throw new Exception("ToSupportEnum 변환할수없음: " + buildingEnum);
    }

    /// <summary>
    /// The training post has a support value but no team, so it throws here even though
    /// ToSupportEnum accepts it.
    /// </summary>
    public static TeamEnum ToTeamEnum(BuildingEnum buildingEnum)
    {
        if (buildingEnum == BuildingEnum.HUNTER_POST) return TeamEnum.HUNTER_POST;
        else if (buildingEnum == BuildingEnum.ATTACK_POST) return TeamEnum.ATTACK_POST;
        else if (buildingEnum == BuildingEnum.DEFENSE_POST) return TeamEnum.DEFENSE_POST;

        throw new Exception("ToTeamEnum 변환할수없음: " + buildingEnum);
    }

    /// <summary>
    /// Same three-building domain as ToTeamEnum, returning the matching DECK value.
    /// </summary>
    public static CardSelectTypeEnum ToCardSelectTypeEnum(BuildingEnum buildingEnum)
    {
        if (buildingEnum == BuildingEnum.HUNTER_POST) return CardSelectTypeEnum.HUNTER_POST_DECK;
        else if (buildingEnum == BuildingEnum.ATTACK_POST) return CardSelectTypeEnum.ATTACK_POST_DECK;
        else if (buildingEnum == BuildingEnum.DEFENSE_POST) return CardSelectTypeEnum.DEFENSE_POST_DECK;

        throw new Exception("ToTeamEnum 변환할수없음: " + buildingEnum);
    }

    /// <summary>
    /// Drops the team and keeps the slot, so TEAM1_CHARACTER3 and TEAM2_CHARACTER3 both give
    /// POSITION3; pair it with ToForcesEnum to recover the side.
    /// </summary>
    public static CharacterPositionEnum ToCharacterPositionEnum(TargetEnum targetEnum)
    {
        switch (targetEnum)
        {
            case TargetEnum.TEAM1_CHARACTER1: return CharacterPositionEnum.POSITION1;
            case TargetEnum.TEAM1_CHARACTER2: return CharacterPositionEnum.POSITION2;
            case TargetEnum.TEAM1_CHARACTER3: return CharacterPositionEnum.POSITION3;
            case TargetEnum.TEAM1_CHARACTER4: return CharacterPositionEnum.POSITION4;
            case TargetEnum.TEAM1_CHARACTER5: return CharacterPositionEnum.POSITION5;
            case TargetEnum.TEAM1_CHARACTER6: return CharacterPositionEnum.POSITION6;
            case TargetEnum.TEAM1_CHARACTER7: return CharacterPositionEnum.POSITION7;
            case TargetEnum.TEAM1_CHARACTER8: return CharacterPositionEnum.POSITION8;
            case TargetEnum.TEAM2_CHARACTER1: return CharacterPositionEnum.POSITION1;
            case TargetEnum.TEAM2_CHARACTER2: return CharacterPositionEnum.POSITION2;
            case TargetEnum.TEAM2_CHARACTER3: return CharacterPositionEnum.POSITION3;
            case TargetEnum.TEAM2_CHARACTER4: return CharacterPositionEnum.POSITION4;
            case TargetEnum.TEAM2_CHARACTER5: return CharacterPositionEnum.POSITION5;
            case TargetEnum.TEAM2_CHARACTER6: return CharacterPositionEnum.POSITION6;
            case TargetEnum.TEAM2_CHARACTER7: return CharacterPositionEnum.POSITION7;
            case TargetEnum.TEAM2_CHARACTER8: return CharacterPositionEnum.POSITION8;
            // Any other target, including NONE, gives NONE without throwing.
            default: return CharacterPositionEnum.NONE;
        }
    }

    /// <summary>
    /// Team 1 targets count as ALLY and team 2 targets as ENEMY; other targets give NONE without
    /// throwing.
    /// </summary>
    public static ForcesEnum ToForcesEnum(TargetEnum targetEnum)
    {
        switch (targetEnum)
        {
            case TargetEnum.TEAM1_CHARACTER1:
            case TargetEnum.TEAM1_CHARACTER2:
            case TargetEnum.TEAM1_CHARACTER3:
            case TargetEnum.TEAM1_CHARACTER4:
            case TargetEnum.TEAM1_CHARACTER5:
            case TargetEnum.TEAM1_CHARACTER6:
            case TargetEnum.TEAM1_CHARACTER7:
            case TargetEnum.TEAM1_CHARACTER8:
                return ForcesEnum.ALLY;
            case TargetEnum.TEAM2_CHARACTER1:
            case TargetEnum.TEAM2_CHARACTER2:
            case TargetEnum.TEAM2_CHARACTER3:
            case TargetEnum.TEAM2_CHARACTER4:
            case TargetEnum.TEAM2_CHARACTER5:
            case TargetEnum.TEAM2_CHARACTER6:
            case TargetEnum.TEAM2_CHARACTER7:
            case TargetEnum.TEAM2_CHARACTER8:
                return ForcesEnum.ENEMY;
            default: return ForcesEnum.NONE;
        }
    }
}
