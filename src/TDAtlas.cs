using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A texture holding many sprites, the material that draws it and its bitmaps.
/// </summary>
public class TDAtlas : ScriptableObject
{
	public Texture texture;
	public Material material;
	public List<TDBitmap> bitmaps = new List<TDBitmap>();
}
