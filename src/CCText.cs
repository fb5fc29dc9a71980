using UnityEngine;

/// <summary>
/// A text label. Nothing is drawn here: the label keeps its text and colour for whoever reads
/// them back.
/// </summary>
public class CCText : MonoBehaviour
{
	[SerializeField]
	string text = string.Empty;
	[SerializeField]
	Color color = Color.white;

	public string Text
	{
		get { return text; }
		set { text = value; }
	}

	public Color Color
	{
		get { return color; }
		set { color = value; }
	}
}
