// Stand-in for NGUI 2.x NGUITools and NGUIMath: the helpers the widgets and the game call.
using UnityEngine;

public static class NGUITools
{
	/// The first active camera whose culling mask sees the given layer.
	public static Camera FindCameraForLayer(int layer)
	{
		int layerMask = 1 << layer;
		foreach (Object o in Object.FindObjectsOfType(typeof(Camera)))
		{
			Camera cam = o as Camera;
			if (cam != null && cam.gameObject.activeInHierarchy && (cam.cullingMask & layerMask) != 0) return cam;
		}
		return null;
	}
}

static class NGUIMath
{
	/// Bounds of the active widgets under child, in root's local space. A widget spans relativeSize
	/// (scaled by its transform) from its pivot, as NGUI lays it out.
	public static Bounds CalculateRelativeWidgetBounds(Transform root, Transform child)
	{
		UIWidget[] widgets = child.GetComponentsInChildren<UIWidget>();
		if (widgets.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);

		Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);

		foreach (UIWidget w in widgets)
		{
			Vector2 size = w.relativeSize;
			Vector2 offset = w.pivotOffset;
			float x0 = offset.x * size.x;
			float y0 = (offset.y - 1f) * size.y;
			Transform wt = w.transform;

			for (int i = 0; i < 4; i++)
			{
				Vector3 corner = new Vector3(x0 + ((i & 1) == 0 ? 0f : size.x), y0 + ((i & 2) == 0 ? 0f : size.y), 0f);
				Vector3 v = root.InverseTransformPoint(wt.TransformPoint(corner));
				min = Vector3.Min(min, v);
				max = Vector3.Max(max, v);
			}
		}

		return new Bounds((min + max) * 0.5f, max - min);
	}
}
