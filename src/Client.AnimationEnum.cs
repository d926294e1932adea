/*
 * Names every animation step as an integer code and attaches a string to each through the
 * System.ComponentModel Description attribute, which reflection can read back. Codes fall in
 * bands: DELAY alone at 0, which is also the value of any unset field of this type, then adventure
 * and gamble steps at 2001–2504, scenario steps at 3001–3028, battle steps at 4005–4029, PvP steps
 * at 5001–5022 and a second adventure set at 6001–6105. Members are declared out of numeric order,
 * but each takes only its explicit number. Attached strings and member names do not always match,
 * so lookups by text and by name can differ.
 */
using System.ComponentModel;

// 애니메이션 ENUM
public enum AnimationEnum
{
    // 딜레이
    [Description("AnimationDelay")]
    DELAY                                       = 0,

    // 배틀 캐릭터
    [Description("BattleCharacterMoveForward")]
    BATTLE_CHARACTER_MOVE_FORWARD               = 4005,
    /// <summary>
    /// 4006 follows 4005, but the battle codes skip 4007 and 4023, so an integer cast from either
    /// gap gives an unnamed value for which Enum.IsDefined returns false.
    /// </summary>
    [Description("BattleCharacterMoveBackward")]
    BATTLE_CHARACTER_MOVE_BACKWARD              = 4006,

    // PvE, PvP 캐릭터
    [Description("BattleCharacterCastUltimateAbility")]
    BATTLE_CHARACTER_CAST_ULTIMATE_ABILITY      = 4008,
    /// <summary>
    /// Strings in the 4008–4029 group read plain Battle, while every string in the 5001–5022 group
    /// starts with Pvp even though those member names leave it out.
    /// </summary>
    [Description("BattleCharacterActionOffense")]
    BATTLE_CHARACTER_ACTION_OFFENSE             = 4009,
    [Description("BattleCharacterActionDefense")]
    BATTLE_CHARACTER_ACTION_DEFENSE             = 4010,
    [Description("BattleCharacterActionHit")]
    BATTLE_CHARACTER_ACTION_HIT                 = 4011,
    [Description("BattleCharacterActionDeath")]
    BATTLE_CHARACTER_ACTION_DEATH               = 4012,
    [Description("BattleCharacterActionLive")]
    BATTLE_CHARACTER_ACTION_LIVE                = 4013,
    [Description("BattleCharacterActionShot")]
    BATTLE_CHARACTER_ACTION_SHOT                = 4014,
    [Description("BattleDamage")]
    BATTLE_DAMAGE                               = 4015,
    [Description("BattleHeal")]
    BATTLE_HEAL                                 = 4016,
    [Description("BattleEffect")]
    BATTLE_EFFECT                               = 4017,
    [Description("BattleCritical")]
    BATTLE_CRITICAL                             = 4018,
    [Description("BattleTurn")]
    BATTLE_TURN                                 = 4019,
    [Description("BattleBlock")]
    BATTLE_BLOCK                                = 4020,
    /// <summary>
    /// Begin and end codes for offense and defense sit six apart: BEGIN_OFFENSE 4021 pairs with
    /// END_OFFENSE 4027, and BEGIN_DEFENSE 4022 pairs with END_DEFENSE 4028.
    /// </summary>
    [Description("BattleCharacterBeginOffense")]
    BATTLE_CHARACTER_BEGIN_OFFENSE              = 4021,
    [Description("BattleCharacterBeginDefense")]
    BATTLE_CHARACTER_BEGIN_DEFENSE              = 4022,
    /// <summary>
    /// The member name lacks the word Begin that its string carries, so
    /// BATTLE_CHARACTER_SYNERGY_EFFECT and BattleCharacterBeginSynergyEffect both denote 4024.
    /// </summary>
    [Description("BattleCharacterBeginSynergyEffect")]
    BATTLE_CHARACTER_SYNERGY_EFFECT             = 4024,
    [Description("BattleCharacterHealth")]
    BATTLE_CHARACTER_HEALTH                     = 4025,
	[Description("BattleTeamHealth")]
	BATTLE_TEAM_HEALTH                          = 4026,
	[Description("BattleCharacterEndOffense")]
	BATTLE_CHARACTER_END_OFFENSE                = 4027,
	[Description("BattleCharacterEndDefense")]
	BATTLE_CHARACTER_END_DEFENSE                = 4028,
	[Description("BattleScenario")]
	BATTLE_SCENARIO                             = 4029,

	// PvP 전용
	[Description("PvpBattleBegin")]
	BATTLE_BEGIN                                = 5001,
	/// <summary>
	/// The outcome codes follow the begin and end pair in sequence: victory 5003, defeat 5004 and
	/// draw 5005.
	/// </summary>
	[Description("PvpBattleEnd")]
	BATTLE_END                                  = 5002,
	[Description("PvpBattleVictory")]
	BATTLE_VICTORY                              = 5003,
	[Description("PvpBattleDefeat")]
	BATTLE_DEFEAT                               = 5004,
	[Description("PvpBattleDraw")]
	BATTLE_DRAW                                 = 5005,
	[Description("PvpBattleNormalAbility")]
	BATTLE_CHARACTER_CAST_NORMAL_ABILITY        = 5006,
	[Description("PvpBattleExtraAbility")]
	BATTLE_CHARACTER_CAST_EXTRA_ABILITY         = 5007,
	[Description("PvpBattleActionAttack")]
	BATTLE_CHARACTER_ACTION_ATTACK              = 5008,
	[Description("PvpBattleActionHeal")]
	BATTLE_CHARACTER_ACTION_HEAL                = 5009,
	/// <summary>
	/// These are distinct from BATTLE_DAMAGE 4015 and BATTLE_HEAL 4016 in the battle group, because
	/// the PvP damage and heal codes 5010 and 5011 have their own strings.
	/// </summary>
	[Description("PvpBattleDamage")]
	BATTLE_CHARACTER_DAMAGE                     = 5010,
	[Description("PvpBattleHeal")]
	BATTLE_CHARACTER_HEAL                       = 5011,
    [Description("PvpBattleState")]
    BATTLE_CHARACTER_STATE                      = 5012,
    [Description("PvpBattleTeamState")]
    BATTLE_TEAM_STATE                           = 5013,
    [Description("PvpBattleSynergy")]
    BATTLE_CHARACTER_SYNERGY                    = 5014,
    [Description("PvpBattleTurnBegin")]
    BATTLE_TURN_BEGIN                           = 5015,
	/// <summary>
	/// PvP has adjacent turn begin and end codes, 5015 and 5016, while the battle group has only
	/// the single BATTLE_TURN at 4019.
	/// </summary>
	[Description("PvpBattleTurnEnd")]
	BATTLE_TURN_END                             = 5016,
	[Description("PvpBattleBoosting")]
	BATTLE_CHARACTER_BOOSTING                   = 5017,

	// 신규 PVP 관련 애니메이션
	[Description("PvpBattleCriticalAbility")]
	BATTLE_CHARACTER_CAST_CRITICAL_ABILITY      = 5018,
	/// <summary>
	/// 5019 and 5020 differ only in word order, with Extra before or after CriticalAbility. 5021
	/// and 5022 do the same for NormalAbility, and each order is its own code and string.
	/// </summary>
	[Description("PvpBattleExtraCriticalAbility")]
	BATTLE_CHARACTER_CAST_EXTRA_CRITICAL_ABILITY = 5019,
    [Description("PvpBattleCriticalAbilityExtra")]
    BATTLE_CHARACTER_CAST_CRITICAL_ABILITY_EXTRA = 5020,
    [Description("PvpBattleExtraNormalAbility")]
	BATTLE_CHARACTER_CAST_EXTRA_NORMAL_ABILITY   = 5021,
    [Description("PvpBattleNormalAbilityExtra")]
    BATTLE_CHARACTER_CAST_NORMAL_ABILITY_EXTRA   = 5022,


	// 모험
	[Description("AdventureBegin")]
	ADVENTURE_BEGIN                             = 6001,
	/// <summary>
	/// Strings in the 6001–6105 set drop the Animation prefix that the 2001–2504 set carries, so
	/// the two sets never share a string even where the wording otherwise matches.
	/// </summary>
	[Description("AdventureEnd")]
	ADVENTURE_END                               = 6002,
	[Description("AdventureFindDarkstone")]
	ADVENTURE_FIND_DARKSTONE                    = 6101,
	[Description("AdventureFindTreasure")]
	ADVENTURE_FIND_TREASURE                     = 6102,
	[Description("AdventureFindMonter")]
	ADVENTURE_FIND_MONSTER                      = 6103,
	[Description("AdventureFindHolyplace")]
	ADVENTURE_FIND_HOLYPLACE                    = 6104,
	[Description("AdventureFindGold")]
	ADVENTURE_FIND_GOLD                         = 6105,

	// 전투
	// 배경
	[Description("AnimationAdventureScene")]
	ADVENTURE_SCENE                             = 2001,
	[Description("AnimationAdventureStart")]
	ADVENTURE_START                             = 2002,
	/// <summary>
	/// The trailing underscore is needed because member names must be unique and ADVENTURE_END
	/// already names 6002. The string AnimationAdventureEnd also differs from that member's
	/// AdventureEnd.
	/// </summary>
	[Description("AnimationAdventureEnd")]
	ADVENTURE_END_                              = 2003,
	[Description("AnimationAdventureVictory")]
	ADVENTURE_VICTORY                           = 2004,
	[Description("AnimationAdventureDefeat")]
	ADVENTURE_DEFEAT                            = 2005,
	// 캐릭터
	[Description("AnimationAdventureCharacterMoveForward")]
	ADVENTURE_CHARACTER_MOVE_FORWARD            = 2101,
	/// <summary>
	/// The hundreds digit marks the adventure sub-band: scene steps at 2001–2005, character steps
	/// at 2101–2113, effects at 2221–2236, finds at 2301–2305, and monster fights and encounters at
	/// 2401–2452.
	/// </summary>
	[Description("AnimationAdventureCharacterMoveBackward")]
	ADVENTURE_CHARACTER_MOVE_BACKWARD           = 2102,
	[Description("AnimationAdventureCharacterCastAbility")]
	ADVENTURE_CHARACTER_CAST_ABILITY            = 2103,
	[Description("AnimationAdventureCharacterCastUltimateAbility")]
	ADVENTURE_CHARACTER_CAST_ULTIMATE_ABILITY   = 2104,
	[Description("AnimationAdventureCharacterActionAttack")]
	ADVENTURE_CHARACTER_ACTION_ATTACK           = 2105,
	[Description("AnimationAdventureCharacterActionDefense")]
	ADVENTURE_CHARACTER_ACTION_DEFENSE          = 2106,
	[Description("AnimationAdventureCharacterActionAssist")]
	ADVENTURE_CHARACTER_ACTION_ASSIST           = 2107,
	[Description("AnimationAdventureCharacterActionHit")]
	ADVENTURE_CHARACTER_ACTION_HIT              = 2108,
	[Description("AnimationAdventureCharacterActionDeath")]
	ADVENTURE_CHARACTER_ACTION_DEATH            = 2109,
	[Description("AnimationAdventureCharacterActionLive")]
	ADVENTURE_CHARACTER_ACTION_LIVE             = 2110,
	[Description("AnimationAdventureCharacterActionShot")]
	ADVENTURE_CHARACTER_ACTION_SHOT             = 2111,
	[Description("AnimationAdventureCharacterHitDamage")]
	ADVENTURE_CHARACTER_HIT_DAMAGE              = 2112,
	[Description("AnimationAdventureCharacterHitHeal")]
	ADVENTURE_CHARACTER_HIT_HEAL                = 2113,
	// 이펙트
	[Description("AnimationAdventureEffect")]
	ADVENTURE_EFFECT                            = 2221,
	[Description("AnimationAdventureCriticalHit")]
	ADVENTURE_CRITICAL_HIT                      = 2222,
	[Description("AnimationAdventureBeginning")]
	ADVENTURE_BEGINNING                         = 2223,
	[Description("AnimationAdventureBlock")]
	ADVENTURE_BLOCK                             = 2224,
	[Description("AnimationAdventureMiss")]
	ADVENTURE_MISS                              = 2225,
	[Description("AnimationAdventureBeginOffense")]
	ADVENTURE_BEGIN_OFFENSE                     = 2226,
	[Description("AnimationAdventureBeginDefense")]
	ADVENTURE_BEGIN_DEFENSE                     = 2227,
	[Description("AnimationAdventureSynergyTarget")]
	ADVENTURE_SYNERGY_TARGET                    = 2228,
	[Description("AnimationAdventureSynergyEffectNotify")]
	ADVENTURE_SYNERGY_EFFECT_NOTIFY             = 2229,
	[Description("AnimationAdventureCharacterHealth")]
	ADVENTURE_CHARACTER_HEALTH                  = 2230,
	[Description("AnimationAdventureTeamHealth")]
	ADVENTURE_TEAM_HEALTH                       = 2231,
	[Description("AnimationAdventureTeamMovement")]
	ADVENTURE_TEAM_MOVEMENT                     = 2232,
	[Description("AnimationAdventureTeamHold")]
	ADVENTURE_TEAM_HOLD                         = 2233,
	[Description("AnimationAdventureTravel")]
	ADVENTURE_TRAVEL                            = 2234,
	[Description("AnimationAdventureReward")]
	ADVENTURE_REWARD                            = 2235,
	/// <summary>
	/// 2236 ends the effect band, and the find band restarts at 2301, which leaves 2237–2300
	/// unnamed.
	/// </summary>
	[Description("AnimationAdventureRewardTp")]
	ADVENTURE_REWARD_TP                         = 2236,
	// 탐색
	[Description("AnimationAdventureFindCollection")]
	ADVENTURE_FIND_COLLECTION_                  = 2301,
	[Description("AnimationAdventureFindChest")]
	ADVENTURE_FIND_CHEST_                       = 2302,
	/// <summary>
	/// ADVENTURE_FIND_MONSTER already names 6103, so this 2303 member needs its trailing
	/// underscore. The rest of the 2301–2305 find set carries one as well.
	/// </summary>
	[Description("AnimationAdventureFindMonster")]
	ADVENTURE_FIND_MONSTER_                     = 2303,
	[Description("AnimationAdventureFindShrine")]
	ADVENTURE_FIND_SHRINE_                      = 2304,
	[Description("AnimationAdventureFindPiece")]
	ADVENTURE_FIND_PIECE_                       = 2305,
	// 몬스터
	[Description("AnimationAdventureMonsterBeginMinionCombat")]
	ADVENTURE_MONSTER_BEGIN_MINION_COMBAT       = 2401,
	[Description("AnimationAdventureMonsterBeginMasterCombat")]
	ADVENTURE_MONSTER_BEGIN_MASTER_COMBAT       = 2402,
	[Description("AnimationAdventureMonsterBeginMutantCombat")]
	ADVENTURE_MONSTER_BEGIN_MUTANT_COMBAT       = 2403,
	[Description("AnimationAdventureMonsterVictory")]
	ADVENTURE_MONSTER_VICTORY                   = 2404,
	[Description("AnimationAdventureMonsterDefeat")]
	ADVENTURE_MONSTER_DEFEAT                    = 2405,
	/// <summary>
	/// End codes sit five above their begin codes in the same order: minion goes from 2401 to 2406,
	/// master from 2402 to 2407 and mutant from 2403 to 2408.
	/// </summary>
	[Description("AnimationAdventureMonsterEndMinionCombat")]
	ADVENTURE_MONSTER_END_MINION_COMBAT         = 2406,
	[Description("AnimationAdventureMonsterEndMasterCombat")]
	ADVENTURE_MONSTER_END_MASTER_COMBAT         = 2407,
	[Description("AnimationAdventureMonsterEndMutantCombat")]
	ADVENTURE_MONSTER_END_MUTANT_COMBAT         = 2408,
	// 보물
	[Description("AnimationAdventureCollectionBegin")]
	ADVENTURE_COLLECTION_BEGIN                  = 2421,
	/// <summary>
	/// Each encounter pair from 2421 to 2452 puts begin at a tens value plus one and end at plus
	/// two: collection 2421/2422, chest 2431/2432, shrine 2441/2442 and piece 2451/2452.
	/// </summary>
	[Description("AnimationAdventureCollectionEnd")]
	ADVENTURE_COLLECTION_END                    = 2422,
	// 보물상자
	[Description("AnimationAdventureChestBegin")]
	ADVENTURE_CHEST_BEGIN                       = 2431,
	[Description("AnimationAdventureChestEnd")]
	ADVENTURE_CHEST_END                         = 2432,
	// 신전
	[Description("AnimationAdventureShrineBegin")]
	ADVENTURE_SHRINE_BEGIN                      = 2441,
	[Description("AnimationAdventureShrineEnd")]
	ADVENTURE_SHRINE_END                        = 2442,
	// 조각
	[Description("AnimationAdventurePieceBegin")]
	ADVENTURE_PIECE_BEGIN                       = 2451,
	[Description("AnimationAdventurePieceEnd")]
	ADVENTURE_PIECE_END                         = 2452,


	// 도박사 
	[Description("AnimationGambleStart")]
	GAMBLE_START                                = 2501,
	/// <summary>
	/// The gamble steps take 2501–2504 inside the 2000s band, although they are declared after the
	/// adventure members.
	/// </summary>
	[Description("AnimationGambleReward")]
	GAMBLE_REWARD                               = 2502,
	[Description("AnimationGambleItemList")]
	GAMBLE_ITEM_LIST                            = 2503,
	[Description("AnimationGambleEnd")]
	GAMBLE_END                                  = 2504,


	// 스토리
	[Description("AnimationScenarioShowEffect")]
	SCENARIO_SHOW_EFFECT                        = 3001,
    [Description("AnimationScenarioShowLeftTexture")]
    SCENARIO_SHOW_LEFT_TEXTURE                  = 3002,
    [Description("AnimationScenarioShowRightTexture")]
    SCENARIO_SHOW_RIGHT_TEXTURE                 = 3003,
    [Description("AnimationScenarioShowCenterTexture")]
    SCENARIO_SHOW_CENTER_TEXTURE                = 3004,
    [Description("AnimationScenarioShowName")]
    SCENARIO_SHOW_NAME                          = 3005,
    [Description("AnimationScenarioShowText")]
    SCENARIO_SHOW_TEXT                          = 3006,
    [Description("AnimationScenarioShowBackground")]
    SCENARIO_SHOW_BACKGROUND                    = 3007,
    [Description("AnimationScenarioShowLeftCharacter")]
    SCENARIO_SHOW_LEFT_CHARACTER                = 3008,
    [Description("AnimationScenarioShowRightCharacter")]
    SCENARIO_SHOW_RIGHT_CHARACTER               = 3009,
    [Description("AnimationScenarioStart")]
    SCENARIO_START                              = 3010,
    /// <summary>
    /// Each hide code is its show code plus ten, for example effect 3001 to 3011, left texture 3002
    /// to 3012, up to right character 3009 to 3019. START 3010 pairs with END 3020 the same way.
    /// </summary>
    [Description("AnimationScenarioHideEffect")]
    SCENARIO_HIDE_EFFECT                        = 3011,
    [Description("AnimationScenarioHideLeftTexture")]
    SCENARIO_HIDE_LEFT_TEXTURE                  = 3012,
    [Description("AnimationScenarioHideRightTexture")]
    SCENARIO_HIDE_RIGHT_TEXTURE                 = 3013,
    [Description("AnimationScenarioHideCenterTexture")]
    SCENARIO_HIDE_CENTER_TEXTURE                = 3014,
    [Description("AnimationScenarioHideName")]
    SCENARIO_HIDE_NAME                          = 3015,
    [Description("AnimationScenarioHideText")]
    SCENARIO_HIDE_TEXT                          = 3016,
    [Description("AnimationScenarioHideBackground")]
    SCENARIO_HIDE_BACKGROUND                    = 3017,
    [Description("AnimationScenarioHideLeftCharacter")]
    SCENARIO_HIDE_LEFT_CHARACTER                = 3018,
    [Description("AnimationScenarioHideRightCharacter")]
    SCENARIO_HIDE_RIGHT_CHARACTER               = 3019,
    [Description("AnimationScenarioEnd")]
    SCENARIO_END                                = 3020,
    /// <summary>
    /// From 3021 on, show and hide pairs sit next to each other, with odd for show and even for
    /// hide: blackout 3021/3022, tutorial layer 3023/3024 and 3D effect 3025/3026.
    /// </summary>
    [Description("AnimationScenarioShowBlackOut")]
    SCENARIO_SHOW_BLACKOUT                      = 3021,
    [Description("AnimationScenarioHideBlackOut")]
    SCENARIO_HIDE_BLACKOUT                      = 3022,
    [Description("AnimationScenarioShowTutorialLayer")]
    SCENARIO_SHOW_TUTORIAL_LAYER                = 3023,
    [Description("AnimationScenarioHideTutorialLayer")]
    SCENARIO_HIDE_TUTORIAL_LAYER                = 3024,
    [Description("AnimationScenarioShow3DEffect")]
    SCENARIO_SHOW_3D_EFFECT                     = 3025,
    [Description("AnimationScenarioHide3DEffect")]
    SCENARIO_HIDE_3D_EFFECT                     = 3026,
    /// <summary>
    /// The member names say BGM while the strings say Sound, so SCENARIO_PLAY_BGM and
    /// AnimationScenarioSoundPlay both denote 3027, and stop follows at 3028 in the same odd and
    /// even pattern.
    /// </summary>
    [Description("AnimationScenarioSoundPlay")]
    SCENARIO_PLAY_BGM                           = 3027,
    [Description("AnimationScenarioSoundStop")]
    SCENARIO_STOP_BGM                           = 3028,
}
