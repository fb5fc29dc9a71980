using UnityEngine;
using System.Collections.Generic;

public class TFAchievement : MonoBehaviour
{
	public static Dictionary<int, TFAchievement> allAchievements = new Dictionary<int, TFAchievement>();

	public int id;
	public string googlePlayID;
	public string facebookID;
	public string heyZapGoogleID;

	public void Awake()
	{
		// A clash is only logged, then Add throws, so the second achievement is not registered.
		// The dictionary is static and outlives the scene; OnDestroy takes each achievement out.
		if (allAchievements.ContainsKey(id))
		{
			Debug.Log("Mission "+name+" has id ("+id+") that clashes with"+allAchievements[id].name);
		}
		allAchievements.Add(id, this);
	}

	void OnDestroy()
	{
		if (allAchievements.ContainsKey(id) && allAchievements[id] == this) allAchievements.Remove(id);
	}


	public void UpdatePercent(float percent)
	{
		TFAchievementManager.SetProgress(id, percent);
	}
}
