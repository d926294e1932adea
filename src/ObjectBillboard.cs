/*
 * Turns an object to match a camera's rotation every frame, optionally mirroring its yaw. Awake
 * picks the NGUI camera that renders the object's layer. SetTempCamera swaps in another camera
 * until ResetCamera restores the first one.
 */
using UnityEngine;

public class ObjectBillboard : MonoBehaviour 
{
    bool        isInit = false;
    Camera      mainCamera = null;
    Camera      currCamera = null;

    public bool mirror = false;



	// Update is called once per frame
	void Update() 
	{
		if(!isInit)
			return;
		
		if (null != currCamera)
		{
            transform.eulerAngles = currCamera.transform.eulerAngles;
            if (mirror)
            {
                Vector3 angles = transform.localEulerAngles;
                // The mirror reflects local yaw about 90 degrees, so 30 becomes 150.
                transform.localEulerAngles = new Vector3(angles.x, 180f - angles.y, angles.z);
            }
		}
	}

	void Awake()
	{
		mainCamera = NGUITools.FindCameraForLayer(gameObject.layer);
		currCamera = mainCamera;
		isInit = true;
	}

	public void SetTempCamera(Camera camera)
	{
		currCamera = camera;
	}

	public void ResetCamera()
	{
		currCamera = mainCamera;
	}
	
	
}
