/*
 * Sets the stat's name once at Start and reloads its value each time the object is enabled.
 */
using UnityEngine;

public class FEPlayerStat : MonoBehaviour
{
	public CCText title;
	public CCText statValue;
	public TFPlayerStats.StatType type;
	
	void OnEnable() {
		statValue.Text = TFPlayerStats.GetStatValue(type);
	}
	
	// Use this for initialization
	void Start () {
		title.Text = TFPlayerStats.GetStatName(type);
	}
}
