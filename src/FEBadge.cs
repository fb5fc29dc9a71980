using UnityEngine;

/// <summary>
/// A count shown on a button, such as open challenges. A count of zero hides the badge.
/// </summary>
public class FEBadge : MonoBehaviour
{
	public CCText numberText;

	int number;

	public int Number
	{
		get { return number; }
		set
		{
			number = value;
			if (numberText)
			{
				numberText.Text = number.ToString();
			}
			gameObject.SetActive(number > 0);
		}
	}
}
