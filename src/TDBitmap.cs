using UnityEngine;

/// <summary>
/// A sprite: a rectangle of texels in an atlas texture. Its UV rectangle is in texture space
/// (0..1, from the bottom left).
/// </summary>
public class TDBitmap : ScriptableObject
{
	public TDAtlas Atlas;
	public Vector2 SizeInTexels;
	public Rect UV;

	/// <summary>
	/// x and y are texels from the top left of an atlas of atlasSize texels, as atlas tools count
	/// them. For example, (0, 462, 50, 50) in a 512 atlas is the bottom left 50x50 cell. rotated is
	/// not kept, as nothing reads it.
	/// </summary>
	public void SetUVs(int x, int y, int width, int height, bool rotated, Vector2 atlasSize)
	{
		UV = new Rect(x / atlasSize.x, 1.0f - (y + height) / atlasSize.y, width / atlasSize.x, height / atlasSize.y);
	}
}
