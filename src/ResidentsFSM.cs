/*
 * Drives a wandering town resident along a waypoint path read from XML as a small state machine.
 * Process holds the current state method, and Update calls it each frame. Move walks toward the
 * current waypoint for up to one whole second, then Preparation rolls a die to either walk again
 * or play a wait animation (Idle). LoockAtTarget advances waypoints and turns the model, and
 * reports false at the end of the path, which leads to Arrival and sets isArrival. A click turns
 * the resident toward the camera, plays its sound and Hello animation, and Greeting returns to
 * Preparation when that animation ends.
 */
#region

using System.Collections.Generic;
using System.Xml;
using UnityEngine;

#endregion

public class ResidentsFSM : MonoBehaviour
{
    #region Delegate

    private delegate void Func();

    #endregion

    #region Fields

    private const float checkTime = 1.0f;
    /// <summary>
    /// Seconds that a resident with zero or negative speed keeps idling before LoockAtTarget
    /// returns false and it goes to Arrival.
    /// </summary>
    private const float keepCheckTime = 300;
    /// <summary>
    /// Percent chance that Preparation chooses Wait instead of Walk for a moving resident.
    /// </summary>
    private const float idleProbability = 15;
    private string modeID = string.Empty;
    private int pathTargetIndex;

    private List<Vector3> path = new List<Vector3>();

    private float speed;
    private Func Process;
    /// <summary>
    /// DateTime ticks (100 ns each) when walking last started, or when Init ran.
    /// </summary>
    private long tickTime;
    private bool isGoal;
    private AudioSource audioSource;

    private Vector3 targetPosition = Vector3.zero;
    private Vector3 direction = Vector3.zero;

    #endregion

    #region Properties

    public bool isArrival
    {
        get
        {
            return isGoal;
        }
    }

    #endregion

    #region Methods

    public void Init(XmlNode pathNode, float speed, string modeID)
    {
        foreach (XmlNode node in pathNode.ChildNodes)
        {
            // A value such as "(1.5,0,-2)" splits into "", "1.5", "0", "-2", "", so the numbers
            // are at indexes 1 to 3.
            string[] temp = node.Attributes["position"].Value.Split('(', ',', ')');
            path.Add(new Vector3(float.Parse(temp[1]), float.Parse(temp[2]), float.Parse(temp[3])));
        }

        // At least two path nodes are needed: the resident starts on the first and heads for the
        // second.
        transform.localPosition = path[0];
        targetPosition = path[1];
        pathTargetIndex = 1;

        this.speed = speed;
        this.modeID = modeID;

        tickTime = System.DateTime.Now.Ticks;
        // Every resident starts in Move.
        Process = new Func(Move);

        audioSource = gameObject.GetComponent<AudioSource>();

        if (audioSource != null)
        {
            // A modeID other than Resident1 to Resident3 keeps this empty clip.
            AudioClip clip = new AudioClip();

            switch (modeID)
            {
                case "Resident1":
                    clip = (AudioClip)Resources.Load("Sound/Effect/Mtn_Citizen01");
                    break;

                case "Resident2":
                    clip = (AudioClip)Resources.Load("Sound/Effect/Mtn_Citizen02");
                    break;

                case "Resident3":
                    clip = (AudioClip)Resources.Load("Sound/Effect/Mtn_Citizen03");
                    break;
            }

            audioSource.clip = clip;
        }
    }

    private bool LoockAtTarget()
    {
        bool result = true;

        if (0 >= speed)
        {
            System.DateTime now = System.DateTime.Now;
            // Integer division of the tick difference gives whole seconds, so 25,000,000 ticks
            // becomes 2.
            float difference = (now.Ticks - tickTime) / 10000000;

            if (keepCheckTime > difference)
            {
                result = true;
            }
            else
            {
                result = false;
            }
        }

        // The waypoint counts as reached within (0.1 + smoothDeltaTime * speed) * 100 units; speed
        // 2 at 0.02 s gives 14 units. Reaching the last point returns false.
        if ((0 < speed) && ((0.1f + Time.smoothDeltaTime * speed) * 100) >= Vector3.Distance(transform.localPosition, targetPosition))
        {
            if (path.Count > pathTargetIndex + 1)
            {
                targetPosition = path[++pathTargetIndex];
            }
            else
            {
                return false;
            }
        }

        direction = (targetPosition - transform.localPosition).normalized;
        // The heading is measured in the XZ plane by moving Z into the y slot, and Vector2.Angle
        // gives 0 to 180 degrees from +X.
        float angle = Vector2.Angle(new Vector3(direction.x, direction.z, direction.y), new Vector3(1, 0, 0));

        Vector3 cross = Vector3.Cross(new Vector3(direction.x, direction.z, direction.y), new Vector3(1, 0, 0));

        // cross.z is minus the Z component, so positive Z headings are mirrored into 180 to 360;
        // direction (0,0,1) gives 90 and then 270.
        if (0 > cross.z)
        {
            angle = 360 - angle;
        }

        transform.localEulerAngles = new Vector3(0, angle, 0);
        return result;
    }

    private void Update()
    {
        if (null != Process)
        {
            Process();
        }
    }

    private void Preparation()
    {
        if (LoockAtTarget())
        {
            // A roll of 0 to 100 above 15 walks; for example 10 waits and 40 walks.
            float dice = Random.Range(0.0f, 100.0f);

            if (0 < speed)
            {
                if (idleProbability < dice)
                {
                    animation.CrossFade(modeID + "Walk");
                    // Resetting the start time gives the next Move its full second.
                    tickTime = System.DateTime.Now.Ticks;
                    Process = new Func(Move);
                }
                else
                {
                    animation.CrossFade(modeID + "Wait");
                    Process = new Func(Idle);
                }
            }
            else
            {
                animation.CrossFade(modeID + "Wait");
                Process = new Func(Idle);
            }
        }
        else
        {
            Process = new Func(Arrival);
        }
    }

    private void Move()
    {
        // Whole seconds, so Move ends once a full second has passed, or at once when speed is zero
        // or negative.
        float difference = (System.DateTime.Now.Ticks - tickTime) / 10000000;

        if (0 < speed && 1.0f > difference)
        {
            // At the end of the path nothing moves; after the second, Preparation gets false again
            // and switches to Arrival.
            if (LoockAtTarget())
            {
                // Moves speed * 100 units per second along the current heading.
                transform.localPosition += direction * Time.smoothDeltaTime * speed * 100;
            }
        }
        else
        {
            Process = new Func(Preparation);
        }
    }

    private void Idle()
    {
        // Stays in Idle until the Wait animation has stopped playing.
        if (!animation.IsPlaying(modeID + "Wait"))
        {
            Process = new Func(Preparation);
        }
    }

    private void Arrival()
    {
        // Terminal state; Update keeps calling it and isArrival stays true.
        isGoal = true;
    }

    private void Greeting()
    {
        if (!animation.IsPlaying(modeID + "Hello"))
        {
            Process = new Func(Preparation);
        }
    }

    private void OnClick()
    {
        Camera cam = NGUITools.FindCameraForLayer(gameObject.layer);
        if (null != cam)
        {
            // The camera direction is flattened to its x and y parts before the angle is taken.
            Vector3 diff = (cam.transform.position - transform.position).normalized;
            diff = new Vector2(diff.x, diff.y);

            float angle = Vector2.Angle(new Vector2(diff.x, diff.y), new Vector3(1, 0, 0));

            Vector3 cross = Vector3.Cross(diff, new Vector3(1, 0, 0));

            // Same sign trick as LoockAtTarget, turning the 0 to 180 angle into 0 to 360.
            if (0 > cross.z)
            {
                angle = 360 - angle;
            }

            transform.localEulerAngles = new Vector3(0, angle, 0);
        }

        CityManager.Instance.ResidentDialogue(modeID);
        if (audioSource != null)
        {
            audioSource.Play();
        }
        animation.CrossFade(modeID + "Hello");
        // After the Hello animation, Greeting hands control back to Preparation, which starts a
        // new walk or wait.
        Process = new Func(Greeting);
    }

    #endregion
}
