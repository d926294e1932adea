/*
 * Shows a card promotion result: it loads the image and name of the card as it was before
 * promotion into the intro, fills the result tooltip with the new card and plays the intro effect.
 * When the intro's clip time has elapsed, or a mouse press in Update ends it early, the result
 * effect replaces the intro and SetClosing starts. Once the result clip has played, isClose lets a
 * further press destroy the popup.
 */
using System.Collections;
using UnityEngine;

public class PopupCardPromotionResult : MonoBehaviour
{
    public GameObject effectIntro;
    public UITexture introCardImage;
    public UILabel introCardName;

    public GameObject effectResult;
    public CardToolTip resultTooltip;

    bool isClose;
    bool isClosing;

    public IEnumerator SetCardPromotionResult(Packet.ItemData beforeCardData, Packet.CardMixProcess cardMixProcess)
    {
        // The load must finish before GetData reads the texture under the same key.
        yield return StartCoroutine(Download.Instance.LoadData<Texture>("Image_" + beforeCardData.baseData.item_index));
        Texture cardImage = (Texture)Download.Instance.GetData("Image_" + beforeCardData.baseData.item_index);
        introCardImage.mainTexture = cardImage;
        introCardName.text = beforeCardData.baseData.name;

        resultTooltip.SetToolTip(cardMixProcess.card);

        effectIntro.SetActive(true);
        Animator anim = effectIntro.GetComponent<Animator>();
        float waitSeconds = 0;
        float rateTime = 0;
        // Length is 0 until the animator has a playing state, so this polls once per frame.
        while (0 >= (waitSeconds = anim.GetCurrentAnimatorStateInfo(0).length)) {
            yield return null;
        }
        // Adds frame time until the clip length is reached, or stops when a press has hidden the
        // intro.
        while (effectIntro.activeSelf && waitSeconds > (rateTime += Time.deltaTime)) {
            yield return null;
        }
        // If a press already turned on the result, Update has started SetClosing, so this branch
        // is skipped.
        if (!effectResult.activeSelf) {
            effectIntro.SetActive(false);
            effectResult.SetActive(true);
            StartCoroutine(SetClosing());
        }
    }

    IEnumerator SetClosing()
    {
        // Ends early only when a run is marked and the result effect is off.
        if (!effectResult.activeSelf && isClosing) {
            yield break;
        }
        isClosing = true;

        yield return new WaitForSeconds(0.5f * Time.deltaTime);
        effectIntro.SetActive(false);

        Animator anim = effectResult.GetComponent<Animator>();
        float waitSeconds = 0;
        float rateTime = 0;
        while (0 >= (waitSeconds = anim.GetCurrentAnimatorStateInfo(0).length)) {
            yield return null;
        }
        // For example, a 2 s result clip at 30 fps takes about 60 frames before isClose is set.
        while (waitSeconds > (rateTime += Time.deltaTime)) {
            yield return null;
        }
        isClose = true;
    }

    void Update()
    {
        if (Input.GetMouseButton(0)) {
            if (effectIntro.activeSelf) {
                effectIntro.SetActive(false);
                effectResult.SetActive(true);
                StartCoroutine(SetClosing());
            }
            // Because the button is checked while held, a press that began during the intro also
            // destroys the popup once the result clip finishes.
            if (isClose) {
                Destroy(gameObject);
            }
        }
    }
}
