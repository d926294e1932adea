// Stand-in for NGUI 2.x UICamera, UIRoot and UISpriteAnimation: plain MonoBehaviours (no input, nothing drawn).
using UnityEngine;

public class UICamera : MonoBehaviour
{
}

public class UIRoot : MonoBehaviour
{
}

public class UISpriteAnimation : MonoBehaviour
{
	public int framesPerSecond = 30;
}
