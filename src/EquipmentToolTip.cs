/*
 * Tooltip for equipment that hides itself after a set time. SetToolTip fills the labels and calls
 * SetOnTime, which cancels any running close, reactivates the object, records the current tick and
 * resets the panel alpha. Update compares elapsed whole seconds with rateTime and starts Close
 * once; Close plays the default animation, waits for it to end and deactivates the object.
 * CloseTooltip hides it at once.
 */
using System.Collections;
using UnityEngine;

public class EquipmentToolTip : MonoBehaviour
{
    /// <summary>
    /// Offset target for SetPosition; only this child moves, not the tooltip root.
    /// </summary>
    public Transform pivot = null;
    public UILabel name;
    public Localizer limitPart;
    public Localizer limitJob;
    public UILabel normalState;
    public UILabel addOption;
    Color normal = new Color(0.9f, 0.77f, 0.6f);
    Color orange = new Color(0.96f, 0.53f, 0f);
    Color gray = new Color(0.64f, 0.65f, 0.64f);
    Color yellow = new Color(0.87f, 0.79f, 0.29f);

    /// <summary> Tooltip을 유지할 시간 - 초 단위 /// </summary>
    private float rateTime = 8.0f;

    /// <summary>
    /// Set when the timeout fires, so Update starts Close only once per SetOnTime.
    /// </summary>
    private bool isClose = false;

    private long tickTime;

    /// <summary>
    /// Kept so that SetOnTime can stop a close that is already running when the tooltip is
    /// refreshed.
    /// </summary>
    private IEnumerator closeRoutine = null;

    public void SetPosition(Vector2 offset)
    {
        pivot.localPosition = offset;
    }

    public void SetToolTip(string name, GradeEnum grade, string level, string limitPartKey, string limitJobKey, string normalState, string addOption)
    {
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

        string _level = string.IsNullOrEmpty(level) ? string.Empty : "[BC95FE]+" + level + "[-]";

        this.name.text = _grade + " [E6C69B]" + name + "[-] " + _level;
        limitPart.Key = limitPartKey;
        limitJob.Key = limitJobKey;
        this.normalState.text = normalState;
        this.addOption.text = addOption;

        SetOnTime();
    }

    /// <summary> 스크롤 뷰에서 이벤트 박스 이동시 상단에 뜨는 tooltip 닫기 /// </summary>
    public void CloseTooltip()
    {
        if (gameObject.activeSelf)
        {
            StopCoroutine(Close());
            gameObject.SetActive(false);
        }
    }

    /// <summary> Tab을 유지할 시간을 현재 시간으로 refresh /// </summary>
    public void SetOnTime()
    {
        if (null != closeRoutine)
        {
            StopCoroutine(closeRoutine);
            closeRoutine = null;
        }

        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        tickTime = System.DateTime.Now.Ticks;

        // Stopping the close animation and putting alpha back to 1 undo any close that had already
        // begun.
        if (null != animation)
        {
            animation.Stop();
        }
        // 최초 투명도를 복귀
        UIPanel uiPanel = GetComponent<UIPanel>();
        if (null != uiPanel)
        {
            uiPanel.alpha = 1;
        }

        isClose = false;
    }

    /// <summary>
    /// 참고 - http://docs.unity3d.com/Documentation/ScriptReference/WaitForSeconds.GetType.html
    /// </summary>
    /// <returns></returns>
    private IEnumerator Close()
    {
        if (null != animation)
        {
            animation.Play();

            while (animation.isPlaying)
            {
                yield return null;
            }
        }

        gameObject.SetActive(false);
    }

    void Update()
    {
        if (!isClose)
        {
            // DateTime ticks are 100 ns, so dividing by 10,000,000 gives whole seconds with the
            // fraction cut off. For example, 8.7 s gives 8, which meets the 8 s limit.
            float addTime = ((System.DateTime.Now.Ticks - tickTime) / 10000000);
            // 지정된 시간을 넘으면 실행
            if (rateTime <= addTime)
            {
                isClose = true;
                // The routine is stored so SetOnTime can stop it if the tooltip is shown again
                // during the close animation.
                closeRoutine = Close();
                StartCoroutine(closeRoutine);
            }
        }
    }
}
