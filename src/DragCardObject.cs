/*
 * Moves a card image with the pointer while Fire1 is held, then on release raycasts from the last
 * pointer position and hands cardData to the drop target that matches cardDropTypeEnum. Start
 * plays createSound. Update follows the cursor and calls DropCard once. DropCard picks a destroy
 * path: DestroyObj, which can first play insertSound, or DestroySaleAction, which plays the trash
 * animation and then calls DestroyObj. The object always destroys itself after the drop.
 */
using UnityEngine;
using System.Collections;
using System.Runtime;

public class DragCardObject : MonoBehaviour
{
    /// <summary>
    /// The card handed to the deck, management, sale or training target that the drop ray hits.
    /// </summary>
    public Packet2.ItemData cardData = new Packet2.ItemData();
    public Transform objTransform = null;
    private Vector3 mousePos = new Vector3();
    public GameObject draggablePanel = null;
    /** 카드의 이동 타입 */
    public CardDropTypeEnum cardDropTypeEnum = CardDropTypeEnum.CARD_DECK;

    /// <summary>
    /// The 2D UI camera, used both to place the card under the cursor and to build the drop ray.
    /// </summary>
    private Camera camera = null;
    /// <summary> 드래그 처리 여부 /// </summary>
    private bool isUpdate = true;
    /// <summary>
    /// Set once a CardSale is hit, so the sale case skips its fall-back silent destroy for the
    /// later hits.
    /// </summary>
    private bool isRunDestroyAction = false;

    public AudioClip createSound = null;
    public AudioClip insertSound = null;
    private AudioSource audioSrc = null;

    /// <summary>
    /// 코루틴 흐름제어를 위해 start로 이동 awake -> start
    /// </summary>
    void Start()
    {
        audioSrc = gameObject.audio;
        camera = PopupSceneManger.Instance.camera2D;
        audioSrc.clip = createSound;
        audioSrc.Play();
    }

    /// <summary>
    /// Nothing changes when the index has no cached thumbnail, so the UITexture keeps whatever
    /// texture it already had.
    /// </summary>
    public void SetImage(int itemIndex)
    {
        if (ElhazData.cardThumbnail.ContainsKey(itemIndex))
        {
            gameObject.GetComponent<UITexture>().mainTexture = ElhazData.cardThumbnail[itemIndex] as Texture;
        }
    }

    private void Update()
    {
        if (isUpdate)
        {
            if (Input.GetButton("Fire1"))
            {
                // The last held position is kept in mousePos because DropCard casts its ray from
                // it after the button is released.
                mousePos = Input.mousePosition;
                Vector3 vector3 = camera.ScreenToWorldPoint(mousePos);

                objTransform.position = vector3;
                // The world position comes from the camera, then local z is forced to -110 so the
                // card sits at a fixed depth inside its parent.
                Vector3 localPosition = objTransform.localPosition;
                localPosition.z = -110;
                objTransform.localPosition = localPosition;
            }
            else
            {
                // Clearing isUpdate makes this release branch run only once, so DropCard is never
                // called twice.
                isUpdate = false;
                if (draggablePanel)
                {
                    // Scrolling is turned back on after the drag ends.
                    draggablePanel.GetComponent<UIDraggablePanel>().enabled = true;
                }

                // Disabled before DropCard so the raycast cannot return this card's own collider.
                gameObject.collider.enabled = false;
                DropCard();
            }
        }
    }

    /// <summary>
    /// 참고 - http://docs.unity3d.com/Documentation/ScriptReference/WaitForSeconds.GetType.html
    /// </summary>
    /// <returns></returns>
    private IEnumerator DestroySaleAction()
    {
        // Without an Animation component the card goes straight to DestroyObj with the sound.
        if (null != animation)
        {
            animation.Play("UISaleTrashAction");
            // One frame is skipped after Play so that IsPlaying reports the started clip.
            yield return null;

            while (animation.IsPlaying("UISaleTrashAction"))
            {
                yield return null;
            }
        }

        StartCoroutine(DestroyObj(true));
    }

    /// <summary>
    /// Drop 타입에 따라 처리 분리.
    /// 참고 - http://docs.unity3d.com/412/Documentation/ScriptReference/Physics.Raycast.html
    /// </summary>
    private void DropCard()
    {
        RaycastHit[] raycastHit;
        Ray ray = camera.ScreenPointToRay(mousePos);

        // RaycastAll returns every collider along the ray up to 1000 units, not just the nearest,
        // so the loop below sees every target under the pointer.
        raycastHit = Physics.RaycastAll(ray, 1000);

        if (raycastHit.Length > 0)
        {
            for (int i = 0; i < raycastHit.Length; i++)
            {
                RaycastHit v = raycastHit[i];

                // The switch runs for each hit. Apart from the sale case, each branch starts
                // DestroyObj(true) whether or not that hit had the expected component.
                switch (cardDropTypeEnum)
                {
                    case CardDropTypeEnum.CARD_DECK:
                        ListItemCardDeck listItemCardDeck = ((Component)v.transform).gameObject.GetComponent<ListItemCardDeck>();
                        if (listItemCardDeck != null)
                        {
                            listItemCardDeck.CardInsert(cardData);
                        }

                        StartCoroutine(DestroyObj(true));
                        break;

                    case CardDropTypeEnum.CARD_UPGRADE_OFFER:
                    case CardDropTypeEnum.CARD_MIX_OFFER:
                    case CardDropTypeEnum.CARD_PROMOTION_OFFER:
                    case CardDropTypeEnum.CARD_AWAKE_OFFER:
                        ManagementItemObject managementItemObject = ((Component)v.transform).gameObject.GetComponent<ManagementItemObject>();
                        if (null != managementItemObject)
                        {
                            managementItemObject.SetData(cardData);
                        }

                        StartCoroutine(DestroyObj(true));
                        break;

                    case CardDropTypeEnum.CARD_SALE_OFFER:
                        CardSale cardSale = ((Component)v.transform).gameObject.GetComponent<CardSale>();
                        if (cardSale != null)
                        {
                            isRunDestroyAction = true;
                            cardSale.SetSale(cardData);
                            StartCoroutine(DestroySaleAction());
                        }
                        else if (!isRunDestroyAction && i.Equals(raycastHit.Length - 1))
                        {
                            // A silent destroy happens only at the last hit, and only when no
                            // CardSale was found. For example, hits [CardSale, panel] set the flag
                            // at i=0, so i=1 starts no destroy.
                            StartCoroutine(DestroyObj(false));
                        }
                        break;

                    case CardDropTypeEnum.CARD_TRAINING:
                        TrainingCardSlot trainingCardSlot = ((Component)v.transform).GetComponent<TrainingCardSlot>();
                        if (null != trainingCardSlot)
                        {
                            trainingCardSlot.SetCard(cardData);
                        }

                        StartCoroutine(DestroyObj(true));
                        break;
                }
            }
        }
        else
        {
            // A drop over nothing removes the card without the insert sound.
            StartCoroutine(DestroyObj(false));
        }
    }

    /// <summary>
    /// 오브젝트 제거, 제거 사운드 처리
    /// audioSource 참고 - http://docs.unity3d.com/Documentation/ScriptReference/AudioSource.Stop.html
    /// </summary>
    /// <param name="playSound"></param>
    /// <returns></returns>
    private IEnumerator DestroyObj(bool playSound)
    {
        // The texture is hidden at once, so the card disappears while the sound is still playing.
        gameObject.GetComponent<UITexture>().enabled = false;

        if (playSound)
        {
            audioSrc.clip = insertSound;
            audioSrc.Play();

            // Waits for the clip to finish before Destroy, because destroying the object also
            // removes its AudioSource.
            while (audioSrc.isPlaying == true)
            {
                yield return null;
            }
        }

        Destroy(gameObject);
    }
}
