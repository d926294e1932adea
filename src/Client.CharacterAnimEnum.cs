// 캐릭터 애니메이션 ENUM
public enum CharacterAnimEnum
{
    Wait = 0,
    /// <summary>
    /// Values count up by one from Wait = 0 to Passive_Skill at 14, so inserting a member shifts
    /// every later value.
    /// </summary>
    Move,
    Attacked_Type1,
    Attacked_Type2,
    Dead,
    Attack,
    Pose,
    Stun,
    Stiffen,
    Weakness,
    Skill,
    Skill_Special,
    Extra_Skill,
    Extra_Skill_Special,
    Passive_Skill,
}
