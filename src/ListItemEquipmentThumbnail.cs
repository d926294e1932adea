/*
 * Shows one equipment item as a list thumbnail with its sprite and enhancement label, and turns
 * taps on it into a tooltip request or a drag card. Init must run first, because it stores the
 * item data, mode and ItemListManager that OnClick and Press read later. In Select mode a click
 * forwards the item to the manager. A press held for a tenth of a second without moving creates a
 * drag card that can only be dropped as an upgrade material.
 */
using UnityEngine;
using System.Collections;

public class ListItemEquipmentThumbnail : MonoBehaviour
{
    public enum ObjectType
    {
        None = 0, Select = 1
    }

    private ItemListManager itemListManager = null;
    public UISprite thumbnail = null;
    public UILabel level = null;
    public GameObject selected = null;
    /// <summary>
    /// Null until Init, and OnClick and Press do nothing while it is null.
    /// </summary>
    private Packet2.ItemData itemData = null;
    private ObjectType objectType = ObjectType.None;

    /// <summary>
    /// 0 : 무기, 1 : 방어구, 2 : 전용장비, 3 : 정령
    /// </summary>
    private int itemType = 0;

    public void Init(Packet2.ItemData itemData, ObjectType objectType, int itemType, ItemListManager itemListManager)
    {
        this.itemData = itemData;
        this.objectType = objectType;
        this.itemType = itemType;
        this.itemListManager = itemListManager;

        SetImage(itemData.item_index);

        if (null != level)
        {
            // Level 1 shows nothing and higher levels show the level minus one, so level 3 reads
            // "+2".
            level.text = (1 < itemData.level) ? "+" + (itemData.level - 1) : string.Empty;
        }

        // Every thumbnail starts with the selection marker hidden, so Press is not blocked at
        // first.
        SetOffer(false);
    }

    private void SetImage(int itemIndex)
    {
        Model.ItemData cache = Cache.Item.GetData(itemIndex);
        // If the item index has no cached data, the thumbnail is left untouched, including its
        // active state.
        if (null == cache)
        {
            return;
        }

        // Only weapon and armor pick an atlas; any other type keeps the atlas the sprite already
        // had, and the sprite name is still the item index.
        switch ((ItemTypeEnum)cache.item_type_index)
        {
            case ItemTypeEnum.WEAPON:
                thumbnail.atlas = ElhazData.itemWeapon;
                break;
            case ItemTypeEnum.ARMOR:
                thumbnail.atlas = ElhazData.itemArmor;
                break;
        }

        thumbnail.spriteName = itemIndex.ToString();
        thumbnail.gameObject.SetActive(true);
    }

    public void SetOffer(bool isSelect)
    {
        // The marker is optional, and without it the call does nothing.
        if (selected)
        {
            selected.SetActive(isSelect);
        }
    }

    void OnClick()
    {
        // Only Select mode reacts; None thumbnails ignore clicks.
        switch (objectType)
        {
            // 장비 정보 툴팁
            case ObjectType.Select:
                if (null != itemListManager && null != itemData)
                {
                    itemListManager.EquipThumbnailOnClick(transform.position, itemData);
                }
                break;
        }
    }

    void Press()
    {
        if (objectType.Equals(ObjectType.Select) && null != itemData)
        {
            // A thumbnail already shown as selected cannot start another drag.
            if (selected && selected.activeSelf)
            {
                return;
            }

            // The pointer position at press time is later compared with the current one to reject
            // a moved press.
            StartCoroutine(SelectEquipment(Input.mousePosition));
        }
    }

    /// <summary>
    /// 길게 누르면 강화 재료 슬롯으로 드래그
    /// </summary>
    private IEnumerator SelectEquipment(Vector3 beforePos)
    {
        float count = 0;
        // Frame time accumulates while Fire1 stays held; releasing it before 0.1 seconds ends the
        // coroutine without creating anything.
        while (count < 0.1f)
        {
            if (Input.GetButton("Fire1"))
            {
                count += Time.deltaTime;
                yield return null;
            }
            else
            {
                yield break;
            }
        }

        Camera camera = PopupSceneManger.Instance.camera2D;
        Ray ray = camera.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;

        GameObject hitObject = null;
        // The ray from the 2D popup camera reaches 1000 units; with no hit, hitObject stays null
        // and fails the check below.
        if (Physics.Raycast(ray, out hit, 1000))
        {
            hitObject = hit.transform.gameObject;
        }

        Vector3 afterPos = Input.mousePosition;
        // Each axis must stay strictly within 15 pixels. A press at (100, 200) still counts as the
        // same spot at (114, 200) but not at (115, 200).
        bool isSamePos = beforePos.x - 15 < afterPos.x && afterPos.x < beforePos.x + 15 &&
                         beforePos.y - 15 < afterPos.y && afterPos.y < beforePos.y + 15;

        if (isSamePos && hitObject == gameObject)
        {
            GameObject dragObject = Instantiate(Resources.Load<GameObject>("Prefab/UI/ListItem/UIListItemDragCardObject")) as GameObject;
            Function.AttachChild(CityManager.Instance.uiPopup, dragObject, false);

            DragCardObject dragCardObject = dragObject.GetComponent<DragCardObject>();
            dragCardObject.cardData = itemData;
            // 장비는 강화 재료로만 놓을 수 있다
            dragCardObject.cardDropTypeEnum = CardDropTypeEnum.CARD_UPGRADE_OFFER;

            if (null != itemListManager)
            {
                dragCardObject.draggablePanel = itemListManager.draggablePanel.gameObject;
                // The list's draggable panel is disabled and its object is handed to the drag
                // card.
                itemListManager.draggablePanel.enabled = false;
            }

            UITexture uiTexture = dragObject.GetComponent<UITexture>();
            // The icon texture is applied only when ElhazData.itemIcon has an entry for this item
            // index.
            if (null != uiTexture && ElhazData.itemIcon.ContainsKey(itemData.item_index))
            {
                uiTexture.mainTexture = ElhazData.itemIcon[itemData.item_index] as Texture;
            }

            dragObject.transform.position = camera.ScreenToWorldPoint(Input.mousePosition);

            Vector3 pos = dragObject.transform.localPosition;
            // After placing the card under the pointer in world space, its local z is forced to
            // -110 while x and y are kept.
            pos.z = -110;
            dragObject.transform.localPosition = pos;
        }
    }
}
