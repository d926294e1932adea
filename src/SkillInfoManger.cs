/*
 * Fills and positions one or two InfoToolTip panels for a skill. The SkillAddInfo overload builds
 * labelled level, rank, arouse-turn and cool-time lines from localized UI strings, and shows the
 * extra-skill panel beside the main one when the skill has one. The other two overloads show only
 * the main panel. CloseTooltip closes whichever panels are active.
 */
using UnityEngine;

public class SkillInfoManger : MonoBehaviour
{
    public InfoToolTip skillInfo;
    public InfoToolTip exSkillInfo;

    public void SetInfo(SkillAddInfo info, Vector2 offset)
    {
        skillInfo.gameObject.SetActive(true);
        // Resets the main panel to the origin, 20 units back on z (Vector3.back is negative z),
        // before the offset is applied.
        skillInfo.transform.localPosition = Vector3.back * 20;
        skillInfo.SetToolTip(info.name,
            LocalizeManager.Instance.GetUIString("LEVEL_DOT") + info.level, info.text,
            LocalizeManager.Instance.GetUIString("SKILL_RANK") + "  " + info.rank,
            LocalizeManager.Instance.GetUIString("SKILL_AROUSE_TURN") + "  " + info.turn,
            LocalizeManager.Instance.GetUIString("SKILL_COOL_TIME") + "  " + info.coolTime);

        // The extra panel is shown or hidden to match isExistExSkill on every call.
        exSkillInfo.gameObject.SetActive(info.isExistExSkill);

        if (info.isExistExSkill)
        {
            // With an extra skill, the main panel moves to x = -382 at the same depth, and the
            // extra panel keeps its own position.
            skillInfo.transform.localPosition = new Vector3(-382, 0, -20);
            exSkillInfo.SetToolTip(info.exSkillInfo.name, info.exSkillInfo.text);
        }

        skillInfo.SetPosition(offset);
        // The offset is applied to the extra panel even when it is hidden.
        exSkillInfo.SetPosition(offset);
    }

    public void SetInfo(SkillInfo info, Vector2 offset)
    {
        exSkillInfo.gameObject.SetActive(false);
        skillInfo.gameObject.SetActive(true);
        skillInfo.transform.localPosition = Vector3.back * 20;
        skillInfo.SetToolTip(info.name, info.text, info.skillType);
        skillInfo.SetPosition(offset);
    }

    public void SetInfo(string name, string text, Vector2 offset)
    {
        exSkillInfo.gameObject.SetActive(false);
        skillInfo.gameObject.SetActive(true);
        skillInfo.transform.localPosition = Vector3.back * 20;
        skillInfo.SetToolTip(name, text);
        skillInfo.SetPosition(offset);
    }

    public void CloseTooltip()
    {
        if (skillInfo.gameObject.activeSelf)
        {
            skillInfo.CloseTooltip();
        }

        if (exSkillInfo.gameObject.activeSelf)
        {
            exSkillInfo.CloseTooltip();
        }
    }
}
