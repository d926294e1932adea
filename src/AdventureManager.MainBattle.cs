/*
 * Drives one battle as a coroutine, from setting up both teams to a win, loss or draw. It clears
 * the previous battle's state, initializes team 1 and then team 2, fires passive abilities and
 * applies each living character's effect set. Each turn then runs a fixed sequence: the attacker's
 * over-time effects, a normal attack, a possible counter, and queued active skills. Every action
 * is followed by the same settle steps: wait for deaths, restore time scale, line buffs, friend
 * summons, then an end check. Later steps read isPlayBattle after each end check, so once the
 * battle is over the rest of the turn is skipped.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public partial class AdventureManager : MonoBehaviour
{
    // =================================== Main Battle Function ===================================
    IEnumerator MainBattleFunction(bool isBossBattle)
    {
        ClientManager.Instance.Log("Start Adventure Battle");
        // Per-battle state is reset here so reserved abilities and line buffs from an earlier
        // battle do not carry into this one.
        isPlayBattle = true;
        this.isBossBattle = isBossBattle;
        battleTurn.text = "0";
        battleTurnCount = 0;
        characterDamageTrigger = true;
        reserveAbilityList.Clear();
        activeLineBuff.Clear();
        
        // Character Initialize
        ClientManager.Instance.Log("Start Character Initialize");
        // The teams are initialized one after the other, and team 1 finishes before team 2 starts.
        yield return StartCoroutine(CharacterInitialize((int)ForcesEnum.ALLY));
        yield return StartCoroutine(CharacterInitialize((int)ForcesEnum.ENEMY));
        isSynergyAction = false;
        ClientManager.Instance.Log("End Character Initialize");

        uiMain.GetComponent<Animator>().SetTrigger("SwitchBattle");

        // 첫번째 Passive Ability 발동
        ClientManager.Instance.Log("Start Passive Ability Apply");
        // The team 1 friend slot gets no passive here, and every other slot fires its passive in
        // key order before line buffs are checked.
        foreach (TargetEnum targetIndex in characterDataSet.Keys)
        {
            if (targetIndex != TargetEnum.TEAM1_CHARACTER_FRIEND)
            {
                yield return StartCoroutine(ExecutePassiveAbility(targetIndex));
            }
        }

        yield return StartCoroutine(LineBuffCheck());
        // The team health coroutine is started without yielding, so it runs alongside the battle
        // for its whole length.
        StartCoroutine(BattleTeamHealth());

        // Effect sets are applied only after all passives and line buffs have run, and dead
        // characters are skipped.
        foreach (TargetEnum targetIndex in characterDataSet.Keys)
        {
            CharacterDataSet dataSet = (CharacterDataSet)characterDataSet[targetIndex];
            if (dataSet.isDead == false)
            {
                dataSet.ApplyEffectSet();
            }
        }

        ClientManager.Instance.Log("End Passive Ability Apply");

        ClientManager.Instance.Log("============================================= Battle Start!! =============================================");
        
        // Turns are capped at 50. battleTurnCount also rises on skipped turns, so after the
        // fiftieth pass the loop exits and, if nobody has won, the draw check below runs.
        while (battleTurnCount < 50 && isPlayBattle == true)
        {
            ClientManager.Instance.Log(" Battle Turn " + (battleTurnCount + 1));
            bool isSkip = false;

            TargetEnum attackerTargetIndex = GetAttackerTargetIndex();
            CharacterDataSet attackerDataSet = (CharacterDataSet)characterDataSet[attackerTargetIndex];

            ClientManager.Instance.Log(" Attacker Condition Check ");
            // A failed condition check only cancels the action. The attacker's over-time effects
            // below still tick this turn.
            if (attackerDataSet.ConditionCheck() == false)
            {
                isSkip = true;
            }

            ClientManager.Instance.Log(" Attacker Skill Turn Decrease ");
            attackerDataSet.OverTimeEffectAction();
            yield return StartCoroutine(OverTimeEffectProcess());
            
            ClientManager.Instance.Log(" OverTimeEffect Wait ");
            // The process coroutine can return while effects are still playing, so this polls the
            // trigger flag each frame until it clears.
            while (characterOverTimeEffectTrigger)
            {
                yield return null;
            }

            ClientManager.Instance.Log(" Bound Error Check ");
            yield return StartCoroutine(BoundErrorCheck());

            // Over-time damage may have just killed the attacker, and in that case the action is
            // skipped.
            if (attackerDataSet.isDead == true)
            {
                isSkip = true;
            }
            
            battleTurnCount++;

            // Turning the counter off for one frame before enabling it again makes it start afresh
            // on every turn, even if it was still active.
            if (effectTurnCount.activeSelf)
            {
                effectTurnCount.SetActive(false);
                yield return null;
            }

            effectTurnCount.SetActive(true);
            battleTurn.text = "" + battleTurnCount;
            
            if (!isSkip)
            {
                ClientManager.Instance.Log(" Select Defender ");

                TargetEnum defenderTargetIndex = GetDefenderTargetIndex(attackerTargetIndex);
                CharacterDataSet defenderDataSet = (CharacterDataSet)characterDataSet[defenderTargetIndex];

                // When no defender is found the loop breaks at once, skipping the turn-end effect
                // steps and going straight to the draw check.
                if (defenderTargetIndex != TargetEnum.NONE)
                {
                    // These base indexes hold the current attacker and defender for the length of
                    // the action. They are swapped for a counter and reset to NONE afterwards.
                    baseAttackerTargetIndex = attackerTargetIndex;
                    baseDefenderTargetIndex = defenderTargetIndex;
                    ClientManager.Instance.Log(" Normal Attack!! ");
                    yield return StartCoroutine(AttackTurn(attackerTargetIndex, defenderTargetIndex));

                    // Death handling runs elsewhere and counts down deadCount, so the battle waits
                    // here until every death has finished.
                    while (deadCount > 0)
                    {
                        yield return null;
                    }

                    Time.timeScale = 1f;
                    yield return StartCoroutine(LineBuffCheck());
                    yield return StartCoroutine(SummonFriend());
                    yield return StartCoroutine(BattleEndCheck());
                    
                    // Skill turns drop after the normal attack and before any counter or queued
                    // skill is checked.
                    attackerDataSet.SkillTurnDecrease();

                    ClientManager.Instance.Log(" Counter!! ");
                    // A counter needs a living defender, a battle still in progress, a passed
                    // condition check and a true result from GetCounter.
                    if (isPlayBattle && !defenderDataSet.isDead)
                    {
                        bool isCounterSkip = false;
                        if (defenderDataSet.ConditionCheck() == false)
                        {
                            isCounterSkip = true;
                        }

                        if (isCounterSkip == false)
                        {
                            if (GetCounter(defenderTargetIndex))
                            {
                                baseAttackerTargetIndex = defenderTargetIndex;
                                baseDefenderTargetIndex = attackerTargetIndex;
                                // BattleCounter is not yielded, so it plays while the counter
                                // attack runs.
                                StartCoroutine(BattleCounter(defenderTargetIndex));
                                yield return StartCoroutine(AttackTurn(defenderTargetIndex, attackerTargetIndex, true));

                                while (deadCount > 0)
                                {
                                    yield return null;
                                }

                                Time.timeScale = 1f;
                                yield return StartCoroutine(LineBuffCheck());
                                yield return StartCoroutine(SummonFriend());
                                yield return StartCoroutine(BattleEndCheck());
                            }
                        }
                    }

                    baseAttackerTargetIndex = TargetEnum.NONE;
                    baseDefenderTargetIndex = TargetEnum.NONE;

                    ClientManager.Instance.Log(" Reserve Ability Execute!! ");
                    // The first caster is chosen with the attacker as context, and the later ones
                    // use the no-argument form. The loop stops when NONE is returned or the battle
                    // ends.
                    TargetEnum skillCaster = GetSkillCaster(attackerTargetIndex);

                    while (isPlayBattle && skillCaster.Equals(TargetEnum.NONE) == false)
                    {
                        CharacterDataSet dataSet = (CharacterDataSet)characterDataSet[skillCaster];

                        // A caster that fails its condition check is passed over without acting,
                        // and the next caster is still fetched.
                        if (dataSet.ConditionCheck())
                        {
                            baseAttackerTargetIndex = dataSet.targetIndex;

                            yield return StartCoroutine(ExecuteActiveAbility(skillCaster));
                            
                            while (deadCount > 0)
                            {
                                yield return null;
                            }

                            Time.timeScale = 1f;
                            yield return StartCoroutine(LineBuffCheck());
                            yield return StartCoroutine(SummonFriend());
                            yield return StartCoroutine(BattleEndCheck());
                        }

                        skillCaster = GetSkillCaster();
                    }
                    baseAttackerTargetIndex = TargetEnum.NONE;
                }
                else
                {
                    break;
                }
            }

            // Turn-end processing runs only while the battle continues. The attacker's effect
            // turns fall, their effects resolve, and expired effect sets are removed last.
            if (isPlayBattle)
            {
                attackerDataSet.EffectTurnDecrease();
                yield return StartCoroutine(OverTimeEffectProcess());

                while (characterOverTimeEffectTrigger)
                {
                    yield return null;
                }

                attackerDataSet.RemoveEffectSet();
            }

            ClientManager.Instance.Log(" Battle Turn End");
        }
        
        //Draw
        if (isPlayBattle)
        {
            // The true argument asks BattleEndCheck to settle a battle that is still running after
            // the turn loop, which the comment above marks as a draw.
            yield return StartCoroutine(BattleEndCheck(true));
        }
    }
    
    // Active Skill Execute
    IEnumerator ExecuteActiveAbility(TargetEnum activeTargetIndex)
    {
        // A queued skill always uses ability1. Its skill text is shown first, without waiting for
        // it to finish.
        CharacterDataSet activeTargetDataSet = (CharacterDataSet)characterDataSet[activeTargetIndex];
        StartCoroutine(activeTargetDataSet.characterHpGauge.CallSkillText(activeTargetDataSet.data.ability.ability1.ability_index));

        // The pause scales inversely with game speed: at gameSpeed 2 it lasts 0.5 seconds.
        yield return new WaitForSeconds(1.0f / ElhazData.gameSpeed);
        // This runs effect set 0 at ability1's level index, not critical, with the final flag set
        // to true.
        yield return StartCoroutine(ExecuteActiveAbility(activeTargetIndex, 0, activeTargetDataSet.data.ability.ability1.ability_level_index, false, true));
    }

    IEnumerator ExecuteActiveAbility(TargetEnum activeTargetIndex, int effectSetIndex, int abilityLevelIndex, bool isCritical)
    {
        // This overload forwards with the final flag fixed to true.
        yield return StartCoroutine(ExecuteActiveAbility(activeTargetIndex, effectSetIndex, abilityLevelIndex, isCritical, true));
    }
}
