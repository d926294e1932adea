/*
 * Plays the gacha presentation as a coroutine. With no rewards it destroys itself; otherwise it
 * blocks input, preloads card images and picks single or multi intro effects by reward count and
 * by card or equipment. It then gives the rewards to the intro and result effects and plays the
 * box intro, the draw intro unless isSkip is set, and the result, before End. PlayEffect waits for
 * each effect's animator state length through WaitAnimator, passing a flag for whether that wait
 * may be skipped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Packet2;

public partial class CardDrawManager
{
    /// <summary>
    /// 가챠 연출 : 상자 등장 -> 뽑기(1장 / 여러 장) -> 결과. 탭하면 결과로 건너뛰고, 결과에서 탭하면 닫는다.
    /// isCard ? 카드 : 장비
    /// </summary>
    public IEnumerator RunGacha(List<RewardData> rewardList, bool isCard)
    {
        if (!isInit || null == rewardList || 0 >= rewardList.Count)
        {
            Destroy(this.gameObject);
            yield break;
        }

        PopupSceneManger.Instance.EventReceive(false);

        // 카드 이미지 로딩
        if (isCard)
        {
            for (int i = 0; i < rewardList.Count; i++)
            {
                yield return StartCoroutine(Download.Instance.LoadData("Image_" + rewardList[i].index));
            }
        }

        if (background)
        {
            background.SetActive(true);
        }

        // A count of 1 picks the single-draw effect and anything larger picks the multi-draw one;
        // for example 10 card rewards use moreCardIntroEffect. A count of 0 never gets here.
        bool isOnce = (1 >= rewardList.Count);
        if (isCard)
        {
            introEffect = isOnce ? onceCardIntroEffect : moreCardIntroEffect;
        }
        else
        {
            introEffect = isOnce ? onceEuipIntroEffect : moreEquipIntroEffect;
        }
        resultEeffect = effectGachaDrawResult;

        SetGachaImage(introEffect, rewardList, isCard);
        SetGachaImage(resultEeffect, rewardList, isCard);

        // 상자 등장
        yield return StartCoroutine(PlayEffect(effectGachaIntro, true));
        effectGachaIntro.SetActive(false);

        // 뽑기
        if (!isSkip)
        {
            // isSkip is read after the box intro has played, so if it is set by then the draw step
            // is dropped and the result follows directly.
            effectGachaDrawIntro.SetActive(true);
            yield return StartCoroutine(PlayEffect(introEffect, true));
            effectGachaDrawIntro.SetActive(false);
            introEffect.SetActive(false);
        }

        // 결과
        yield return StartCoroutine(PlayEffect(resultEeffect, false));

        yield return StartCoroutine(End());
    }

    void SetGachaImage(GameObject effect, List<RewardData> rewardList, bool isCard)
    {
        GachaEffect gachaEffect = effect.GetComponent<GachaEffect>();
        if (null != gachaEffect)
        {
            gachaEffect.SetImage(rewardList, isCard);
        }
    }

    IEnumerator PlayEffect(GameObject effect, bool isSkip)
    {
        effect.SetActive(true);

        float waitSeconds = 0.0f;
        Animator anim = effect.GetComponent<Animator>();
        if (null != anim)
        {
            // Polls each frame until the animator reports a positive state length; with no
            // Animator, waitSeconds stays 0.
            while (0.0f >= (waitSeconds = anim.GetCurrentAnimatorStateInfo(0).length))
            {
                yield return null;
            }
        }

        yield return StartCoroutine(WaitAnimator(waitSeconds, isSkip));
        // Cleared after the first effect has played and again after each later one.
        isFirst = false;
    }
}
