/*
 * A tooltip with three layouts. Each SetToolTip overload fills one layout and ends in SetOnTime,
 * which shows the panel and records the time. Update then counts down and, after rateTime seconds,
 * starts the Close coroutine, which plays the legacy Animation and then deactivates the object.
 * CloseTooltip hides it at once. Because Update only runs while the object is active, the
 * countdown stops whenever the tooltip is hidden.
 */
using UnityEngine;
using System.Collections;
using System;

public class InfoToolTip : MonoBehaviour
{
    public Transform pivot;

    public UILabel name;
    public UILabel text;

    public UILabel level;
    public GameObject skillAddInfo;
    
    private Color normal = new Color(0.9f, 0.77f, 0.6f);
    private Color orange = new Color(0.96f, 0.53f, 0.0f);
    private Color gray = new Color(0.64f, 0.65f, 0.64f);
    private Color yellow = new Color(0.87f, 0.79f, 0.29f);

    /// <summary>
    /// Keeps Update from starting Close more than once for each time the tooltip is shown.
    /// </summary>
    private bool isClose = false;

    /// <summary>
    /// The DateTime tick count (100-nanosecond units) from the moment the tooltip was last shown.
    /// </summary>
    private long tickTime = 0;

    /// <summary>
    /// 출력 시간
    /// </summary>
    private float rateTime = 8.0f;

    public void SetPosition(Vector2 offset)
    {
        pivot.localPosition = offset;
    }

    /// <summary>
    /// The simplest layout: one orange text line, with the level label and the skill block hidden.
    /// </summary>
    public void SetToolTip(string name, string text)
    {
        level.gameObject.SetActive(false);
        skillAddInfo.SetActive(false);
        this.text.gameObject.SetActive(true);

        this.name.text = name;
        this.text.text = text;

        this.name.color = orange;
        this.text.color = orange;

        SetOnTime();
    }

    public void SetToolTip(string name, string mainText, string subText)
    {
        text.gameObject.SetActive(false);
        level.gameObject.SetActive(false);
        skillAddInfo.SetActive(true);
		
        // This layout uses only the main label and the second sub label. The first and third are
        // turned off here, and the six-argument overload turns them back on.
        UILabel labelMainText = Function.FindChild(skillAddInfo, "LabelMainText").GetComponent<UILabel>();
		UILabel labelSubText02 = Function.FindChild(skillAddInfo, "LabelSubText02").GetComponent<UILabel>();
		Function.FindChild(skillAddInfo, "LabelSubText01").SetActive(false);
		Function.FindChild(skillAddInfo, "LabelSubText03").SetActive(false);

        this.name.text = name;
        labelMainText.text = mainText;
        labelSubText02.text = subText;

        this.name.color = normal;
        labelMainText.color = gray;
        labelSubText02.color = gray;

        SetOnTime();
    }

    /// <summary>
    /// The full skill layout: name, level in yellow, and four grey lines.
    /// </summary>
    public void SetToolTip(string name, string level, string mainText, string subText01, string subText02, string subText03)
    {       
        text.gameObject.SetActive(false);
        this.level.gameObject.SetActive(true);
        skillAddInfo.SetActive(true);

        UILabel labelMainText = Function.FindChild(skillAddInfo, "LabelMainText").GetComponent<UILabel>();
        UILabel labelSubText01 = Function.FindChild(skillAddInfo, "LabelSubText01").GetComponent<UILabel>();
        UILabel labelSubText02 = Function.FindChild(skillAddInfo, "LabelSubText02").GetComponent<UILabel>();
        UILabel labelSubText03 = Function.FindChild(skillAddInfo, "LabelSubText03").GetComponent<UILabel>();

        labelSubText01.gameObject.SetActive(true);
        labelSubText03.gameObject.SetActive(true);

        this.name.text = name;
        this.level.text = level;
        labelMainText.text = mainText;
        labelSubText01.text = subText01;
        labelSubText02.text = subText02;
        labelSubText03.text = subText03;

        this.name.color = normal;
        this.level.color = yellow;
        labelMainText.color = gray;
        labelSubText01.color = gray;
        labelSubText02.color = gray;
        labelSubText03.color = gray;

        SetOnTime();
    }

    public void CloseTooltip()
    {
        if(gameObject.activeSelf)
        {
            // Stopping by name matches how Close is started, with a string in Update.
            StopCoroutine("Close");
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 화면에 정보가 출력되는 최종 루틴
    /// </summary>
    public void SetOnTime()
    {
        // Showing the tooltip again while it is closing cancels the close and restarts the timer.
        StopCoroutine("Close");

        if(!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        tickTime = DateTime.Now.Ticks;

        // Stops the close animation and resets alpha to 1 in case the animation changed it.
        if(null != animation)
        {
            animation.Stop();
        }

        UIPanel panel = GetComponent<UIPanel>();
        if(null != panel)
        {
            panel.alpha = 1.0f;
        }

        // Re-arms the countdown in Update.
        isClose = false;
    }

    /// <summary>
    /// 일정시간 후 자동 종료되는 작업
    /// </summary>
    /// <returns></returns>
    private IEnumerator Close()
    {
        // Without an Animation component the tooltip hides right away. With one, it waits until
        // the clip stops playing.
        if(null != animation)
        {
            animation.Play();

            while(animation.isPlaying)
            {
                yield return null;
            }
        }

        gameObject.SetActive(false);
        yield break;
    }

    private void Update()
    {
        if(!isClose)
        {
            // Integer division of long ticks truncates to whole seconds. For example, 7.9 seconds
            // elapsed becomes 7, so the tooltip closes on the first frame after a full 8 seconds
            // have passed.
            float time = (DateTime.Now.Ticks - tickTime) / 10000000;

            if(rateTime <= time)
            {
                // Set before starting the coroutine so that later frames do not start Close again.
                isClose = true;
                StartCoroutine("Close");
            }
        }
    }
}
