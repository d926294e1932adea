/*
 * Fills an equipment tooltip: it builds one name line from the grade tag, the name and an optional
 * level, then sets the part and job localizer keys and the two stat labels.
 */
using UnityEngine;


public class EquipToolTip : MonoBehaviour {
    public UILabel name;
    public Localizer limitPart;
    public Localizer limitJob;
    public UILabel normalState;
    public UILabel addOption;
    Color normal = new Color(0.9f, 0.77f, 0.6f);
    Color orange = new Color(0.96f, 0.53f, 0f);
    Color gray = new Color(0.64f, 0.65f, 0.64f);
    Color yellow = new Color(0.87f, 0.79f, 0.29f);
    public void SetToolTip(string name, GradeEnum grade, string level, string limitPartKey, string limitJobKey, string normalState, string addOption)
    {
        // Any grade not listed below keeps the "N" tag.
        string _grade = "[FFFFFF]N[-]";
        switch (grade)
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

        // An empty or null level adds nothing. Level "2" gives "+2" inside its color tag.
        string _level = string.IsNullOrEmpty(level) ? string.Empty : "[BC95FE]+" + level + "[-]";

        // For example, "Sword", RARE and "2" give "[7AFF66]R[-] [E6C69B]Sword[-] [BC95FE]+2[-]".
        this.name.text = _grade + " [E6C69B]" + name + "[-] " + _level;
        limitPart.Key = limitPartKey;
        limitJob.Key = limitJobKey;
        this.normalState.text = normalState;
        this.addOption.text = addOption;
    }
}
