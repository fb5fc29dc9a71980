/*
 * A scene singleton that collects every TFBikeDefinition under it, tracks the current bike, and
 * saves its id under BikeCurrent in TDPlayerPrefs. Changing CurrentBike, or calling
 * ForceCurrentBikeToNewBike, saves the id and refreshes the challenge completed states. The setup
 * helpers assign the field directly and refit parts without saving. GetNormalizedStats maps raw
 * stats to 0 to 1 against statsBase, statsMax and statsMin. The comparison helpers use it to judge
 * the current bike against owned upgrades, possible upgrades and bikes of other tiers.
 */
using UnityEngine;
using System.Collections.Generic;

public class TFBikeManager : UtilsMonoSceneSingleton<TFBikeManager>
{
	[System.Serializable]
	public class BikePropertyRange
	{
		public enum Properties
		{
			Boost,
			MaxSpeed,
			MotorForce,
			BrakeForce
		}
		
		public float min;
		public float max;
		public Properties property;
	}

	//the configurable bike base for the bike builder
	const int configurableBikeID = 4;

	private TFBikeDefinition currentBike;
	[System.NonSerialized]
	[HideInInspector]
	public TFBikeDefinition[] allBikes;
	private Dictionary<int, TFBikeDefinition> bikesByID;

	public TFBikeDefinition.BikeStats statsBase;
	public TFBikeDefinition.BikeStats statsMin;
	public TFBikeDefinition.BikeStats statsMax;
	public TFBikeDefinition.BikeStats debugCurrent;
	public float minBoost;
	public float maxBoost;

	public BikePropertyRange[] ranges = new BikePropertyRange[4];

	public TFBikeDefinition CurrentBike 
	{
		get
		{
			return currentBike;
		}
		set
		{
			// Assigning the same bike again does nothing; ForceCurrentBikeToNewBike skips this
			// check.
			if(currentBike != value)
			{
				currentBike = value;
				UpdateCurrentBike();
			}
		}
	}

	public void ForceCurrentBikeToNewBike(TFBikeDefinition newBike)
	{
		currentBike = newBike;
		UpdateCurrentBike();
	}

	void UpdateCurrentBike()
	{
		// A null bike is saved as -1.
		TDPlayerPrefs.SetInt( "BikeCurrent", (currentBike != null)?currentBike.id :-1);

		TFChallengeMgr.Instance.UpdateChallengeCompletedStates();
	}

	
	public TFBikeDefinition.BikeStats GetNormalizedStats()
	{
		return GetNormalizedStats(CurrentBike.fittedStats);		
	}
	
	/// <summary>
	/// Grip, power and suspension scale from statsBase (0) to statsMax (1). Weight is inverted,
	/// from statsMin (1) to statsBase (0), so a lighter bike scores higher. Results are clamped to
	/// 0 through 1. For example, base power 10, max 20 and bike 15 give 0.5.
	/// </summary>
	public TFBikeDefinition.BikeStats GetNormalizedStats(TFBikeDefinition.BikeStats bikeStats)
	{
		TFBikeDefinition.BikeStats normalizedStats = new TFBikeDefinition.BikeStats();		
		normalizedStats.grip = Mathf.Min(1.0f, Mathf.Max(0.0f, (bikeStats.grip - statsBase.grip)/(statsMax.grip-statsBase.grip)));
		normalizedStats.power = Mathf.Min(1.0f, Mathf.Max(0.0f, (bikeStats.power - statsBase.power)/(statsMax.power-statsBase.power)));
		normalizedStats.weight = Mathf.Min(1.0f, Mathf.Max(0.0f, 1.0f - (bikeStats.weight - statsMin.weight)/(statsBase.weight-statsMin.weight)));
		normalizedStats.suspension = Mathf.Min(1.0f, Mathf.Max(0.0f, (bikeStats.suspension - statsBase.suspension)/(statsMax.suspension-statsBase.suspension)));
		return normalizedStats;

	}

	public override void Init()
	{
		// Each bike goes into allBikes. A later bike with a duplicate id replaces the earlier one
		// in bikesByID.
		TFBikeDefinition[] bikes = GetComponentsInChildren<TFBikeDefinition>();
		allBikes = new TFBikeDefinition[bikes.Length];
		bikesByID = new Dictionary<int, TFBikeDefinition>();
		int i = 0;
		foreach (TFBikeDefinition bike in bikes)
		{
			allBikes[i++] = bike;
			bikesByID[bike.id] = bike;
		}

		SetBikeToSavedBike();
	}

	/// <summary>
	/// With no saved id, bike 0 is chosen, saved and marked owned. If no bike matches the saved id,
	/// currentBike stays null. The field is set directly, so nothing is written back.
	/// </summary>
	public void SetBikeToSavedBike()
	{
		int bikeID = TDPlayerPrefs.GetInt("BikeCurrent", -1);
		if (bikeID<0)
		{
			bikeID = 0;
			TDPlayerPrefs.SetInt("BikeCurrent", bikeID);
		}

		currentBike = null;
		if (bikeID >= 0)
		{
			foreach (TFBikeDefinition bike in allBikes)
			{
				if (bike.id == bikeID)
				{
					currentBike = bike;
					if (TFChallengeMgr.Exists())
					{
						TFChallengeMgr.Instance.UpdateChallengeCompletedStates();
					}
					break;
				}
			}
		}
		if (bikeID == 0)
		{
			currentBike.IsOwned = true;
		}
	}

	/// <summary>
	/// Uses the configurable bike (id 4) with every part fitted at level 0. Fit writes to
	/// TDPlayerPrefs, so this replaces that bike's saved fitting.
	/// </summary>
	public void SetBikeToTrainingBike()
	{		
		foreach (TFBikeDefinition bike in allBikes)
		{
			if(bike.id == configurableBikeID)
			{
				Dictionary<TFBikeDefinition.BikePart.Parts, int> defaultLevels = new Dictionary<TFBikeDefinition.BikePart.Parts, int>();
				for(int i = 0; i < bike.parts.Length; i++)
				{
					defaultLevels.Add(bike.parts[i].id, 0);
				}
				SetBikeToSpecificSetup(configurableBikeID, defaultLevels);
				break;
			}
		}
	}


	/// <summary>
	/// Same setup as the training bike, but for the given bike; its saved fitting is also replaced
	/// with stock levels.
	/// </summary>
	public void SetBikeToTrialBike(TFBikeDefinition trialBike)
	{		
		Dictionary<TFBikeDefinition.BikePart.Parts, int> defaultLevels = new Dictionary<TFBikeDefinition.BikePart.Parts, int>();
		for(int i = 0; i < trialBike.parts.Length; i++)
		{
			defaultLevels.Add(trialBike.parts[i].id, 0);
		}
		SetBikeToSpecificSetup(trialBike.id, defaultLevels);
	}

	/// <summary>
	/// Parts missing from partLevels keep their fitted level. An unknown id leaves currentBike
	/// unchanged. BikeCurrent is not saved, and challenges are not refreshed. debugCurrent then
	/// holds the normalized stats of whatever bike is current.
	/// </summary>
	public void SetBikeToSpecificSetup(int bikeID, Dictionary<TFBikeDefinition.BikePart.Parts, int> partLevels)
	{
		foreach (TFBikeDefinition bike in allBikes)
		{
			if(bike.id == bikeID)
			{
				currentBike = bike;
				for(int i = 0; i < currentBike.parts.Length; i++)
				{
					TFBikeDefinition.BikePart.Parts id = bike.parts[i].id;
					if (partLevels.ContainsKey(id))
					{
						currentBike.parts[i].Fit(currentBike, partLevels[id]);
					}
				}
				break;
			}
		}

		debugCurrent = GetNormalizedStats();
	}

	/// <summary>
	/// True unless some owned bike other than the configurable one has a higher tier than the
	/// current bike.
	/// </summary>
	public bool IsCurrentBikeBestBikeOwned()
	{
		foreach (TFBikeDefinition bike in allBikes)
		{
			if (bike.id != configurableBikeID && bike.tier > currentBike.tier && bike.IsOwned)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Like the owned check, but any bike in a higher tier counts, owned or not.
	/// </summary>
	public bool IsCurrentBikeBestBikeAvailable()
	{
		foreach (TFBikeDefinition bike in allBikes)
		{
			if (bike.id != configurableBikeID && bike.tier > currentBike.tier)
			{
				return false;
			}
		}
		return true;
	}

	public bool IsCurrentStatHighestAvailable(TFBikeDefinition.BikeStats.Stats stat)
	{
		// Compares the fitted stats with the highest owned levels, both normalized. Because of
		// clamping, two values at 1 count as equal.
		TFBikeDefinition.BikeStats maxAvailableStats = GetNormalizedStats(currentBike.GetMaxOwnedStats());
		TFBikeDefinition.BikeStats currentStats = GetNormalizedStats();
		if (currentStats.GetStat(stat) >= maxAvailableStats.GetStat(stat))
		{
			return true;
		}
		return false;
	}

	public bool CanStatBeIncreased(TFBikeDefinition.BikeStats.Stats stat)
	{
		// True while fitting more levels, owned or not, would raise the normalized stat.
		TFBikeDefinition.BikeStats maxPosibleStats = GetNormalizedStats(currentBike.GetMaxPosibleStats());
		TFBikeDefinition.BikeStats currentStats = GetNormalizedStats();
		if (maxPosibleStats.GetStat(stat) > currentStats.GetStat(stat))
		{
			return true;
		}
		return false;
	}

	public TFBikeDefinition GetBikeByID(int bikeID)
	{
		// Throws for an id that no bike has.
		return bikesByID[bikeID];
	}

	public int GetNumBikes()
	{
		// Counts distinct ids, so duplicates make this smaller than allBikes.Length.
		return bikesByID.Count;
	}
}
