using UnityEngine;

public class UtilsTexture
{
	/// <summary>
	/// The texture scaled to width x height (rows from the bottom, as SetPixels takes them). Each
	/// result pixel is the average of the source texels it covers; when shrinking by 4, of a
	/// 4x4 block. When enlarging, a pixel takes the texel under it.
	/// </summary>
	public static Color[] GetShrinkAvgColors(Texture2D source, int width, int height)
	{
		Color[] src = source.GetPixels();
		Color[] result = new Color[width * height];
		for (int y = 0; y < height; y++)
		{
			int y0 = y * source.height / height;
			int y1 = Mathf.Max(y0 + 1, (y + 1) * source.height / height);
			for (int x = 0; x < width; x++)
			{
				int x0 = x * source.width / width;
				int x1 = Mathf.Max(x0 + 1, (x + 1) * source.width / width);
				Color sum = Color.clear;
				for (int sy = y0; sy < y1; sy++)
				{
					for (int sx = x0; sx < x1; sx++)
					{
						sum += src[sy * source.width + sx];
					}
				}
				result[y * width + x] = sum / ((x1 - x0) * (y1 - y0));
			}
		}
		return result;
	}
}
