/*
 * Rank tiers; RANK_RARE through RANK_LEGEND sit at their GradeEnum values plus three.
 */
using UnityEngine;

public enum RankGradeEnum
{
	RANK_NONE = 0, 
	RANK_BRONZE = 1,
	RANK_SILVER = 2, 
	RANK_GOLD = 3, 
	RANK_DIAMOND = 4,
	RANK_RARE = 5,
	RANK_SPECIAL = 6, 
	RANK_HERO = 7, 
	RANK_SUPER_HERO = 8,
	RANK_LEGEND = 9
}
