/*
 * Guest confirmation dialog. Ok starts the coroutine given to Init, or only hides the dialog when
 * none was given; Cancel only hides it.
 */
using UnityEngine;
using System.Collections;

public class PoupGuestLoginConfirm : MonoBehaviour
{
    public delegate IEnumerator IENUMERATOR();
    private IENUMERATOR Ok_Button_Event;

    public void Init(IENUMERATOR Ok_Button_Event)
    {
        this.Ok_Button_Event = Ok_Button_Event;
    }

    private void Cancel()
    {
        base.gameObject.SetActive(false);
    }

    private void Ok()
    {
        if (null != this.Ok_Button_Event)
            StartCoroutine(this.Ok_Button_Event());
        else
            this.Cancel();
    }
}
