/*
 * A clickable set thumbnail that tints its card by ownership. On click it shows a tooltip with
 * every card of its group, which hides itself after about two seconds. Ownership flags come from
 * the parent entry's isExist.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ListItemSynergyThumbnail : MonoBehaviour
{
    public ListItemSynergyDictionary manager;
    public UITexture illustration;
    public GameObject tooltip;
    public GameObject tooltipThumbnail;
    public GameObject tooltipBackground;
    public float waitTime;

    void OnClick()
    {
        manager.manager.SynergyTooltipOn(this);
        tooltip.SetActive(true);
        StartCoroutine(TooltipOn());
    }

    /// <summary>
    /// Each click restarts the two-second countdown. An older coroutine sees waitTime jump up and
    /// quits, so only the newest one hides the tooltip. For clicks at 0 s and 1.5 s, the first
    /// coroutine finds waitTime near 2.0, above its last value near 0.5, and stops.
    /// </summary>
    IEnumerator TooltipOn()
    {
        waitTime = 2.0f;
        var beforeTime = waitTime;
        while (waitTime > 0)
        {
            waitTime -= Time.deltaTime;
            if (beforeTime < waitTime)
                yield break;
            beforeTime = waitTime;
            yield return null;
        }
        if (tooltip.activeSelf && waitTime <= 0)
        {
            tooltip.SetActive(false);
        }
    }

    public void SetThumbnailState(bool haveCard)
    {
        if (haveCard)
            illustration.color = Color.white;
        else
            illustration.color = Color.gray;
    }
    
    public void SetToolTipThumbnail(List<Model.ItemData> itemList)
    {
        for(int i=0;i< itemList.Count;i++)
        {
            GameObject obj = Resources.Load<GameObject>("Prefab/UI/ListItem/UIListItemCardThumbnail");
            GameObject GO = Instantiate(obj) as GameObject;
            Function.AttachChild(tooltipThumbnail, GO, false);

            bool haveCard;
            // TryGetValue leaves haveCard false for a card with no entry.
            manager.isExist.TryGetValue(itemList[i].item_index, out haveCard);
            GO.GetComponent<ListItemCardThumbnail>().SetData(new Packet2.ItemData(itemList[i].item_index), haveCard);
        }

        tooltipThumbnail.GetComponent<UIGrid>().Reposition();
        Vector3 BGScale = new Vector3(182, 182, 1);
        // The background is 160 wide per card plus 22, so 3 cards give a 502 by 182 background.
        BGScale.x = 160 * itemList.Count + 22;
        tooltipBackground.transform.localScale = BGScale;
    }
}
