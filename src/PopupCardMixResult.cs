/*
 * Shows a card-mix result in two stages: the caller runs SetCardMixResult as a coroutine, which
 * fills the result tooltip, plays the intro effect and then turns on the result effect. SetClosing
 * and Update share isClosing and isClose. A mouse press during the intro skips straight to the
 * result. A press after the result animation has finished destroys the popup.
 */
using System.Collections;
using UnityEngine;

public class PopupCardMixResult : MonoBehaviour
{
    public GameObject effectIntro;
    public GameObject effectResult;
    public CardToolTip resultTooltip;

    bool isClosing;
    bool isClose;

    public IEnumerator SetCardMixResult(Packet.CardMixProcess cardMixProcess)
    {
        resultTooltip.SetToolTip(cardMixProcess.card);

        effectIntro.SetActive(true);
        Animator anim = effectIntro.GetComponent<Animator>();
        float waitSeconds = 0;
        float rateTime = 0;
        // State length reads 0 until the animator has a playing state, so this polls once per
        // frame until a positive clip length appears.
        while (0 >= (waitSeconds = anim.GetCurrentAnimatorStateInfo(0).length)) {
            yield return null;
        }
        // Counts frame time up to the clip length, about 72 frames for a 1.2 s clip at 60 fps, and
        // stops early if SetClosing has hidden the intro.
        while (effectIntro.activeSelf && waitSeconds > (rateTime += Time.deltaTime)) {
            yield return null;
        }
        if (!effectResult.activeSelf) {
            effectResult.SetActive(true);
            StartCoroutine(SetClosing());
        }
    }

    IEnumerator SetClosing()
    {
        // Update calls this on every frame the button is held during the intro, so this flag keeps
        // the closing sequence to one run.
        if (isClosing) {
            yield break;
        }
        isClosing = true;

        // Waits half of the last frame's delta time, about 0.008 s at 60 fps, before hiding the
        // intro.
        yield return new WaitForSeconds(0.5f * Time.deltaTime);
        effectIntro.SetActive(false);

        Animator anim = effectResult.GetComponent<Animator>();
        float waitSeconds = 0;
        float rateTime = 0;
        while (0 >= (waitSeconds = anim.GetCurrentAnimatorStateInfo(0).length)) {
            yield return null;
        }
        while (waitSeconds > (rateTime += Time.deltaTime)) {
            yield return null;
        }
        isClose = true;
    }

    void Update()
    {
        if (Input.GetMouseButton(0)) {
            if (effectIntro.activeSelf) {
                effectResult.SetActive(true);
                StartCoroutine(SetClosing());
            }
            if (isClose) {
                Destroy(gameObject);
            }
        }
    }
}
