/*
 * Extends SkillInfo with level, rank, turn and cool time values, plus a nested SkillInfo for an
 * extra skill.
 */
using UnityEngine;

public class SkillAddInfo : SkillInfo
{
	public SkillAddInfo()
	{

	}
	
	public SkillInfo exSkillInfo = new SkillInfo();
    
	/// <summary>
	/// 스킬 레벨;;;
	/// </summary>
	/// <value>The level.</value>
    public int level
    {
        get;
        set;
    }

	/// <summary>
	/// 스킬 랭크;;;
	/// </summary>
	/// <value>The rank.</value>
	public int rank
	{
		get;
		set;
	}

	/// <summary>
	/// 스킬 턴;;;
	/// </summary>
	/// <value>The turn.</value>
	public string turn
	{
		get;
		set;
	}

	/// <summary>
	/// 스킬 쿨타임;;;
	/// </summary>
	/// <value>The cool time.</value>
	public string coolTime
	{
		get;
		set;
	}

	public bool isExistExSkill
	{
		get
		{
			// Starts false because exSkillInfo begins empty; it becomes true once the extra skill
			// has a non-empty name or text, and it is false if exSkillInfo is set to null.
			return (this.exSkillInfo != null && (!string.IsNullOrEmpty(exSkillInfo.name) || !string.IsNullOrEmpty(exSkillInfo.text)));
		}
	}
}
