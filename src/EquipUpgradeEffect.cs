/*
 * Shows the before and after states of an equipment upgrade. The first SetData looks up both item
 * indexes in Cache.Item and points each sprite at the weapon or armor atlas, using the index as
 * the sprite name. The second SetData formats the name line with a grade tag and a level, then
 * fills the optional localizer and stat fields.
 */
using Model;
using UnityEngine;

public class EquipUpgradeEffect : MonoBehaviour
{
    public UISprite uiSpritePre = null;
    public UISprite uiSpriteNext = null;

    public UILabel labelName = null;
    public Localizer limitPart = null;
    public Localizer limitJob = null;
    public UILabel normalState = null;
    public UILabel addOption = null;

    public void SetData(int preItemIndex, int currItemIndex)
    {
        ItemData pre = Cache.Item.GetData(preItemIndex);
        ItemData cur = Cache.Item.GetData(currItemIndex);

        if (null != uiSpritePre)
        {
            // Only WEAPON and ARMOR change the atlas; any other type keeps the atlas already
            // assigned, while the sprite name is still set.
            switch ((ItemTypeEnum)pre.item_type_index)
            {
                case ItemTypeEnum.WEAPON:
                    {
                        uiSpritePre.atlas = ElhazData.itemWeapon;
                    }
                    break;
                case ItemTypeEnum.ARMOR:
                    {
                        uiSpritePre.atlas = ElhazData.itemArmor;
                    }
                    break;
            }
            // Sprites are named by item index, so item 1203 looks for a sprite "1203" in the
            // chosen atlas.
            uiSpritePre.spriteName = preItemIndex.ToString();
        }
        if (null != uiSpriteNext)
        {
            switch ((ItemTypeEnum)cur.item_type_index)
            {
                case ItemTypeEnum.WEAPON:
                    {
                        uiSpriteNext.atlas = ElhazData.itemWeapon;
                    }
                    break;
                case ItemTypeEnum.ARMOR:
                    {
                        uiSpriteNext.atlas = ElhazData.itemArmor;
                    }
                    break;
            }
            uiSpriteNext.spriteName = currItemIndex.ToString();
        }
    }

    public void SetData(string name, GradeEnum grade, string level, string limitPartKey, string limitJobKey, string normalState, string addOption)
    {
        // Grades not listed keep the "N" tag, the same mapping the tooltip classes use.
        string _grade = "[FFFFFF]N[-]";
        switch(grade)
        {
            case GradeEnum.RARE:
                _grade = "[7AFF66]R[-]";
                break;
            case GradeEnum.SPECIAL:
                _grade = "[3EB8FF]S[-]";
                break;
            case GradeEnum.HERO:
                _grade = "[BA8AFF]H[-]";
                break;
            case GradeEnum.SUPER_HERO:
                _grade = "[FF661A]SH[-]";
                break;
            case GradeEnum.LEGEND:
                _grade = "[FCE610]L[-]";
                break;
        }

        string _level = string.IsNullOrEmpty(level) ? string.Empty : "[BC95FE]+" + level + "[-]";

        // labelName is the one field used without a null check, so it has to be assigned in the
        // prefab; the fields after it may be left empty.
        labelName.text = _grade +" [E6C69B]"+ name + "[-] " + _level;
        if (null != limitPart)
        {
            limitPart.Key = limitPartKey;
        }
        if (null != limitJob)
        {
            limitJob.Key = limitJobKey;
        }
        if (null != this.normalState)
        {
            this.normalState.text = normalState;
        }
        if (null != this.addOption)
        {
            this.addOption.text = addOption;
        }
    }
}
