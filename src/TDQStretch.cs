using UnityEngine;

/// <summary>
/// A sprite quad stretched to a size. In Scale mode Size is a multiple of the bitmap's size in
/// texels, in Absolute mode it is in units; switching mode keeps the quad's size. Colours are
/// kept per corner.
/// </summary>
public class TDQStretch : MonoBehaviour
{
	public enum SizeModes { Absolute, Scale }

	[System.Serializable]
	public class CornerColors
	{
		public Color[] colors = new Color[] { Color.white, Color.white, Color.white, Color.white };

		public void SetColor(Color color)
		{
			for (int i = 0; i < colors.Length; i++)
			{
				colors[i] = color;
			}
		}
	}

	public CornerColors Colors = new CornerColors();
	public Vector2 AnchorVector = new Vector2(0.5f, 0.5f);

	[SerializeField]
	TDBitmap bitmap;
	[SerializeField]
	SizeModes sizeMode = SizeModes.Scale;
	[SerializeField]
	Vector2 size = Vector2.one;

	public TDBitmap Bitmap
	{
		get { return bitmap; }
		set { bitmap = value; }
	}

	public Color Color
	{
		get { return Colors.colors[0]; }
		set
		{
			Colors.SetColor(value);
			UpdateColors();
		}
	}

	public SizeModes SizeMode
	{
		get { return sizeMode; }
		set
		{
			Vector2 units = Units;
			sizeMode = value;
			Units = units;
		}
	}

	public Vector2 Size
	{
		get { return size; }
		set { size = value; }
	}

	/// <summary>
	/// The size in world space, after the object's scale.
	/// </summary>
	public Vector2 WorldSize
	{
		get { return Vector2.Scale(Units, transform.lossyScale); }
		set
		{
			Vector3 scale = transform.lossyScale;
			Units = new Vector2(value.x / scale.x, value.y / scale.y);
		}
	}

	/// <summary>
	/// Puts the corner colours on the object's material, if it has one.
	/// </summary>
	public void UpdateColors()
	{
		if (renderer != null && renderer.material != null)
		{
			renderer.material.color = Colors.colors[0];
		}
	}

	Vector2 Texels
	{
		get { return bitmap != null ? bitmap.SizeInTexels : Vector2.one; }
	}

	Vector2 Units
	{
		get { return sizeMode == SizeModes.Scale ? Vector2.Scale(size, Texels) : size; }
		set { size = sizeMode == SizeModes.Scale ? new Vector2(value.x / Texels.x, value.y / Texels.y) : value; }
	}
}
