/*
 * Masks the screen during a tutorial step so that only one rectangle can be tapped.
 * SetTutorialBlock hides the full base block and places four blocks around the rectangle, with a
 * cursor at its centre; ClearTutorialBlock restores the base block. While the scenario manager's
 * isTutorialLayerActive flag is set, Update raycasts each mouse release. A release on any collider
 * other than the four blocks triggers that object's UIButtonMessage and clears the flag, so each
 * step lets exactly one tap through.
 */
using UnityEngine;
using Packet2;

public class PopupTutorialLayer : MonoBehaviour
{
    public Transform baseBlock;

    public GameObject layerGroup;
    public Transform topBlock;
    public Transform leftBlock;
    public Transform rightBlock;
    public Transform bottomBlock;
    public Transform touchCursor;

    public ScenarioManager manager;

    private Vector3 pressPosition = new Vector3();

    /// <summary>
    /// 튜토리얼 클릭 블랙 설정
    /// </summary>
    public void SetTutorialBlock(float x, float y, float width, float height)
    {
        // The full-screen block is swapped for the group of four blocks that leaves the hole open.
        baseBlock.gameObject.SetActive(false);
        layerGroup.SetActive(true);

        Vector3 topPosition = new Vector3();
        Vector3 leftPosition = new Vector3();
        Vector3 rightPosition = new Vector3();
        Vector3 bottomPosition = new Vector3();
        Vector3 cursorPosition = new Vector3();

        topPosition.z = leftPosition.z = rightPosition.z = bottomPosition.z = 0;

        topPosition.x = x;
        leftPosition.y = y;
        rightPosition.y = y;
        bottomPosition.x = x;

        // Each block is pushed out from the centre by a fixed amount plus half the hole. For x=0,
        // y=0, width 200 and height 100: top y=1130, bottom y=-1130, left x=-2020, right x=2020.
        topPosition.y = y + 1080 + (height * 0.5f);
        leftPosition.x = x - 1920 - (width * 0.5f);
        rightPosition.x = x + 1920 + (width * 0.5f);
        bottomPosition.y = y - 1080 - (height * 0.5f);

        cursorPosition.x = x;
        cursorPosition.y = y;

        topBlock.localPosition = topPosition;
        leftBlock.localPosition = leftPosition;
        rightBlock.localPosition = rightPosition;
        bottomBlock.localPosition = bottomPosition;

        touchCursor.localPosition = cursorPosition;
    }

    /// <summary>
    /// 튜토리얼 클릭 블랙 해제
    /// </summary>
    public void ClearTutorialBlock()
    {
        baseBlock.gameObject.SetActive(true);
        layerGroup.SetActive(false);
    }

    private void Update()
    {
        if (manager.isTutorialLayerActive)
        {
            if (Input.GetMouseButtonDown(0))
            {
                // Uses Camera.main and a physics raycast, so the tapped widget needs a collider
                // that this camera can hit.
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit))
                {
                    GameObject go = hit.collider.gameObject;
                    if (go != topBlock.gameObject &&
                        go != bottomBlock.gameObject &&
                        go != leftBlock.gameObject &&
                        go != rightBlock.gameObject)
                    {
                        pressPosition = Input.mousePosition;
                    }
                }
            }
            // The release is checked on its own; a press anywhere followed by a release on the
            // target still counts.
            if (Input.GetMouseButtonUp(0))
            {
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit))
                {
                    GameObject go = hit.collider.gameObject;
                    if (go != topBlock.gameObject &&
                        go != bottomBlock.gameObject &&
                        go != leftBlock.gameObject &&
                        go != rightBlock.gameObject)
                    {
                        // The collider is turned off before the message is sent and turned back
                        // on afterwards.
                        go.collider.enabled = false;
                        UIButtonMessage msg = go.GetComponent<UIButtonMessage>();
                        if (msg != null)
                        {
                            // Calls the button's handler on its target directly by name, instead
                            // of through the normal NGUI click path.
                            (msg.target != null ? msg.target : go).SendMessage(msg.functionName);
                        }
                        go.collider.enabled = true;
                        // One tap per activation; the scenario must set the flag again for the
                        // next step.
                        manager.isTutorialLayerActive = false;
                    }
                }
            }
        }
    }
}
