/*
 * Draws a stat bar with up to two fill layers and a text readout, and redraws whenever an exposed
 * property gets a new value, in the editor too. CurrentValue is the base value and CurrentValue2
 * the compared one. The inner bar shows the larger of the two, the sub bar shows the smaller, and
 * deltaText shows the rounded change between them.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FEShopBikeSlider : MonoBehaviour
{
	[HideInInspector][SerializeField]
	private float max = 10.0f;
	/// <summary>
	/// Each setter redraws only when the value changes, so assigning the same number does nothing.
	/// </summary>
	[ExposeProperty]
	public float Max { get {  return max; } set { if (value != max) { max = value; UpdateLooks(); } } }
	
	[HideInInspector][SerializeField]
	private	float units = 1.0f;
	[ExposeProperty]
	public float Units { get {  return units; } set { if (value != units) { units = value; UpdateLooks(); } } }
	
	[HideInInspector][SerializeField]
	private float currentValue = 3.0f;
	[ExposeProperty]
	public float CurrentValue { get {  return currentValue; } set { if (value != currentValue) { currentValue = value; UpdateLooks(); } } }
	
	[SerializeField][HideInInspector]
	private float currentValue2 = 3.0f;
	[ExposeProperty]
	public float CurrentValue2 { get {  return currentValue2; } set { if (value != currentValue2) { currentValue2 = value; UpdateLooks(); } } }
	
	[HideInInspector][SerializeField]
	private CCText textBox;
	[ExposeProperty]
	public CCText TextBox { get {  return textBox; } set { if (value != textBox) { textBox = value; UpdateLooks(); } } }
	
	[HideInInspector][SerializeField]
	private string format = "{0}";
	[ExposeProperty]
	public string Format { get {  return format; } set { if (value != format) { format = value; UpdateLooks(); } } }
	
	public float visualMultiplier = 1.0f;
	
	public TDQStretch container;
	public TDQStretch innerBar;
	public TDQStretch innerSubBar;
	public CCText deltaText;
	
	private void UpdateLooks()
	{
		if (!container)
		{
			container = GetComponent<TDQStretch>();
		}
		if (!innerBar)
		{
			// If no inner bar is assigned, the first TDQStretch found on an object other than this
			// one is used.
			Component[] children = GetComponentsInChildren(typeof(TDQStretch));
			
			foreach (Component child in children)
			{
				if (child.gameObject != gameObject)
				{
					innerBar = child as TDQStretch;
					break;
				}
			}
		}
		
		
		if (container)
		{
			if (innerBar)
			{
				float value = Mathf.Max(currentValue, currentValue2);
				
				Vector2 size = container.WorldSize;
				// The fill is value over max, capped at 1; with max 10, a value of 4 fills 40% of
				// the container width and a value of 12 fills all of it.
				float ratio = Mathf.Min(1, Mathf.Min(value, max) / max);
				size.x *= ratio;
				innerBar.WorldSize = new Vector2(size.x, innerBar.WorldSize.y);
			} else {
				Debug.LogWarning("slider "+name+" missing inner");
			}
			
			if (innerSubBar)
			{
				float value = Mathf.Min(currentValue, currentValue2);
				
				Vector2 size = container.WorldSize;
				float ratio = Mathf.Min(1, Mathf.Min(value, max) / max);
				size.x *= ratio;
				innerSubBar.WorldSize = new Vector2(size.x, innerSubBar.WorldSize.y);
			}
		}
		else { Debug.LogWarning("slider "+name+" container"); }
		
		if (textBox)
		{
			// The value is scaled, then rounded to a multiple of units; value 3.7 with multiplier
			// 10 and units 5 gives 37/5 = 7.4, which rounds to 7 and shows 35.
			float shownValue = Mathf.Round(visualMultiplier * currentValue / units) * units;
			
			textBox.Text = string.Format(format, shownValue, max);
		}
		
		if (deltaText)
		{
			char dir = '↑';
			
			float value = (currentValue2 - currentValue) * visualMultiplier;
			if (value < 0) {
				// Down arrow
				dir = '↓';
				value = -value;
			}
			
			// The scaled delta is rounded, and a result of zero hides the text; for example, a
			// scaled delta of 0.4 hides it.
			int roundedDelta = Mathf.RoundToInt(value);
			
			bool visible = (roundedDelta != 0);
			
			if (visible != deltaText.gameObject.active) {
				deltaText.gameObject.SetActiveRecursively(visible);
			}		
			
			deltaText.Text = string.Format("{0}{1}", dir, roundedDelta);
		}
	}
	
	private void Start()
	{
		UpdateLooks();
	}
}
