/*
 * Shows a localized message whose key comes either from SetMessage or, if messageIndex is set in
 * the inspector, from a fixed key picked in Start (1 and 2). Close runs the optional close
 * coroutine and then destroys the popup.
 */
#region

using System;
using System.Collections;
using UnityEngine;

#endregion

public class PopupSystemMessage : MonoBehaviour
{
    public int messageIndex;
    public Localizer text;
    public delegate IEnumerator EventFunc();
    public EventFunc CloseEventFunc;

    public void SetMessage(String key, EventFunc CloseEventFunc = null)
    {
        this.CloseEventFunc = CloseEventFunc;
        text.Key = key;
    }

    private void Start()
    {
        // messageIndex 0 or any other unmatched value keeps the key already set.
        if (messageIndex > 0)
        {
            switch (messageIndex)
            {
                case 1:
                    text.Key = "LOGIN_ERROR";
                    break;

                case 2:
                    text.Key = "LOGIN_COMPLETE";
                    break;

                default:
                    break;
            }
        }
    }

    private void Close()
    {
        if (CloseEventFunc != null)
        {
            // The coroutine runs on this component, so it stops when the object is destroyed at
            // the end of this frame.
            StartCoroutine(CloseEventFunc());
        }

        Destroy(gameObject);
    }
}
