/*
 * Result screen for an upgrade, promotion or awakening. Init, which should be awaited first,
 * replaces the model in modelSlot and plays its wait animation. Run then fills the title and level
 * labels, plays the result effect and the pose animation, and finishes only when the player taps
 * after the effect.
 */
using System.Collections;
using UnityEngine;

public class PopupCardUpgradeResult : MonoBehaviour
{
    public GameObject modelSlot;
    public GameObject effectResult;
    public Localizer resultTitle;
    public UILabel preLevel;
    public UILabel nextLevel;
    public CardToolTip resultTooltip;

    GameObject character;

    /// <summary>
    /// 결과에 보여줄 캐릭터 모델 준비
    /// </summary>
    public IEnumerator Init(int characterSetIndex)
    {
        effectResult.SetActive(false);

        Function.RemoveChilds(modelSlot);
        CharacterDataSet dataSet = new CharacterDataSet();
        yield return StartCoroutine(CreateCharacter.Instance.CreateCharacterSet(dataSet, characterSetIndex, TargetEnum.NONE, modelSlot, null));

        character = dataSet.character;
        if (character && null != character.animation) {
            character.animation.Play(CharacterAnimEnum.Wait.ToString());
        }
    }

    /// <summary>
    /// upgradeType : 1 강화, 2 승급, 3 각성
    /// </summary>
    public IEnumerator Run(Packet2.ItemData beforeData, Packet2.ItemData afterData, int upgradeType)
    {
        // Any value other than 2 or 3, including 1, uses the upgrade title.
        switch (upgradeType) {
        case 2:
            resultTitle.Key = "PROMOTION";
            break;
        case 3:
            resultTitle.Key = "WAKE_UP";
            break;
        default:
            resultTitle.Key = "UPGRADE";
            break;
        }

        string levelDot = LocalizeManager.Instance.GetUIString("LEVEL_DOT") + " ";
        // Level 5 with awake 2 gives the LEVEL_DOT text, a space, then "5 +2"; with awake 0 the
        // suffix is left off.
        preLevel.text = levelDot + beforeData.level + ((0 < beforeData.awake) ? " +" + beforeData.awake : string.Empty);
        nextLevel.text = levelDot + afterData.level + ((0 < afterData.awake) ? " +" + afterData.awake : string.Empty);

        resultTooltip.SetToolTip(afterData);

        effectResult.SetActive(true);
        if (character && null != character.animation) {
            character.animation.Play(CharacterAnimEnum.Pose.ToString());
        }

        Animator anim = effectResult.GetComponent<Animator>();
        float waitSeconds = 0;
        float rateTime = 0;
        if (null != anim) {
            // Polls each frame until the animator's current state reports a positive length.
            // Without an Animator, waitSeconds stays 0 and the next loop ends on its first check.
            while (0 >= (waitSeconds = anim.GetCurrentAnimatorStateInfo(0).length)) {
                yield return null;
            }
        }
        // Waits for the effect's length or until the mouse button is released, whichever comes
        // first.
        while (waitSeconds > (rateTime += Time.deltaTime)) {
            if (Input.GetMouseButtonUp(0)) {
                break;
            }
            yield return null;
        }

        // 터치하면 닫는다
        yield return null;
        // Because a frame is skipped first, only a press made after that frame ends the coroutine.
        while (!Input.GetMouseButtonDown(0)) {
            yield return null;
        }
    }
}
