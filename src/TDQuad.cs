using UnityEngine;

/// <summary>
/// A plain coloured quad. Its size starts as the authored DefaultSize until SizeX or SizeY is set.
/// </summary>
public class TDQuad : MonoBehaviour
{
	[SerializeField]
	Color color = Color.white;
	[SerializeField]
	Vector2 defaultSize = Vector2.one;

	// A negative size means the default one.
	float sizeX = -1.0f;
	float sizeY = -1.0f;

	public Color Color
	{
		get { return color; }
		set { color = value; }
	}

	public Vector2 DefaultSize
	{
		get { return defaultSize; }
	}

	public float SizeX
	{
		get { return sizeX < 0.0f ? defaultSize.x : sizeX; }
		set { sizeX = value; }
	}

	public float SizeY
	{
		get { return sizeY < 0.0f ? defaultSize.y : sizeY; }
		set { sizeY = value; }
	}
}
