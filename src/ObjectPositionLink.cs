/*
 * Each frame copies the linked object's world position onto this object axis by axis, keeping its
 * own coordinate on any unlinked axis. With isCamera it also copies the linked rotation and, for
 * an orthographic camera, the orthographic size.
 */
using UnityEngine;

public class ObjectPositionLink:MonoBehaviour
{
    public GameObject linkObject;
    public bool isCamera=false;

    public bool isLinkX = true;
    public bool isLinkY = true;
    public bool isLinkZ = true;
    void Update()
    {
        if (linkObject != null)
        {
            Vector3 position;
            position = new Vector3();

            Transform linkTransform = linkObject.transform;

            //x
            if (isLinkX)
            {
                position.x = linkTransform.position.x;
            }
            else
            {
                position.x = transform.position.x;
            }

            //y
            if (isLinkY)
            {
                position.y = linkTransform.position.y;
            }
            else
            {
                position.y = transform.position.y;
            }

            //z
            if (isLinkZ)
            {
                position.z = linkTransform.position.z;
            }
            else
            {
                position.z = transform.position.z;
            }

            // Example: the link is at (1,2,3), this object is at (9,9,9) and isLinkY is false, so
            // the result is (1,9,3).
            transform.position = position;

            if (isCamera)
            {
                Quaternion rotation;
                rotation = new Quaternion();
                rotation = linkTransform.rotation;

                transform.rotation = rotation;
                // Uses the legacy camera property. Both objects need a Camera when this branch
                // runs.
                if (gameObject.camera.isOrthoGraphic)
                {
                    gameObject.camera.orthographicSize = linkObject.camera.orthographicSize;
                }

            }
        }
    }
}
