/*
 * Achievement identifier strings for building construction, map clears and friend count, kept as
 * constants beside an application package name.
 */
using UnityEngine;

public static class GoogleAcheivement
{
	/// <summary>
	/// Each const string is copied into the calling code at compile time, so changing a value needs
	/// a rebuild of every assembly that reads it.
	/// </summary>
	public const string achievement_defensepost_build = "ACHIEVEMENT_ID_DEFENSEPOST_BUILD";
	public const string achievement_trainingpost_build = "ACHIEVEMENT_ID_TRAININGPOST_BUILD";
	public const string achievement_marketplace_build = "ACHIEVEMENT_ID_MARKETPLACE_BUILD";
	public const string achievement_pub_build = "ACHIEVEMENT_ID_PUB_BUILD";
	public const string achievement_hunterpost_build = "ACHIEVEMENT_ID_HUNTERPOST_BUILD";
	public const string achievement_map1_normal_clear = "ACHIEVEMENT_ID_MAP1_NORMAL_CLEAR";
	public const string achievement_map1_easy_clear = "ACHIEVEMENT_ID_MAP1_EASY_CLEAR";
	/// <summary>
	/// This constant is an application package identifier, not an achievement ID, so keep it out of
	/// any set of achievement values.
	/// </summary>
	public const string package_name = "com.torvevan.android.elhaz";
	public const string achievement_attackpost_build = "ACHIEVEMENT_ID_ATTACKPOST_BUILD";
	public const string achievement_make_friend_10 = "ACHIEVEMENT_ID_MAKE_FRIEND_10";
	public const string achievement_church_build = "ACHIEVEMENT_ID_CHURCH_BUILD";
}
