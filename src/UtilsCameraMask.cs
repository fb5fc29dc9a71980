using UnityEngine;

/// <summary>
/// A camera that draws only the rectangle of size around this object, at the place and scale
/// where ParentCamera shows that rectangle, so whatever lies outside it is cut off.
/// </summary>
[RequireComponent(typeof(Camera))]
public class UtilsCameraMask : MonoBehaviour
{
	public Camera ParentCamera;
	public Vector2 size = new Vector2(100.0f, 100.0f);

	void LateUpdate()
	{
		if (ParentCamera == null)
		{
			return;
		}
		Vector3 half = new Vector3(size.x * 0.5f, size.y * 0.5f, 0.0f);
		Vector3 min = ParentCamera.WorldToViewportPoint(transform.position - half);
		Vector3 max = ParentCamera.WorldToViewportPoint(transform.position + half);
		Rect r = ParentCamera.rect;
		camera.rect = new Rect(r.x + min.x * r.width, r.y + min.y * r.height, (max.x - min.x) * r.width, (max.y - min.y) * r.height);
		camera.orthographicSize = size.y * 0.5f;
	}
}
