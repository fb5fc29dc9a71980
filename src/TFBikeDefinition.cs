/*
 * Defines one bike: its base stats, its upgradeable parts with per-level stat bonuses, and its
 * ownership and fitting state. That state is kept in TDPlayerPrefs under keys built from the bike
 * id and the part id. Part levels start at 1, and 0 means stock; level n adds the bonuses of
 * levels 1 through n. Fitted stats and owned stats are therefore the base stats plus those sums.
 * On Awake, parts are indexed by id, the name is localized, and base stats are overwritten from
 * ServerStats. This happens again whenever new server values arrive, and fittedStats is recomputed
 * each time.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TFBikeDefinition:MonoBehaviour
{
	[System.Serializable]
	public class BikeStats
	{
		/// <summary>
		/// NumStats is a count used to loop over the stats, not a real stat.
		/// </summary>
		public enum Stats
		{
			Power,
			Suspension,
			Grip,
			Weight,
			NumStats
		}

		public float suspension;
		public float power;
		public float weight;
		public float grip;
		public int cost;
		public int cost2;

		public BikeStats()
		{

		}

		/// <summary>
		/// NumStats, or any other value outside the four stats, returns 0.
		/// </summary>
		public float GetStat(Stats stat)
		{
			switch(stat)
			{
				case Stats.Power:
					return power;
				case Stats.Suspension:
					return suspension;
				case Stats.Grip:
					return grip;
				case Stats.Weight:
					return weight;
				default:
					return 0.0f;
			}
		}

		/// <summary>
		/// A value outside the four stats is ignored.
		/// </summary>
		public void SetStat(Stats stat, float value)
		{
			switch(stat)
			{
				case Stats.Power:
					power = value;
					break;
				case Stats.Suspension:
					suspension = value;
					break;
				case Stats.Grip:
					grip = value;
					break;
				case Stats.Weight:
					weight = value;
					break;
			}
		}
	}


	[System.Serializable]
	public class BikePart
	{
		/// <summary>
		/// These numbers appear in the TDPlayerPrefs keys, so changing them breaks the link to
		/// saved data.
		/// </summary>
		public enum Parts
		{
			Engine = 1,
			Body = 2,
			Suspension = 3,
			Tyres = 4
		}

		public Parts id;
		public int sort;
		public TDBitmap bitmap;
		/// <summary>
		/// levels[0] holds level 1; level 0 is stock and has no entry.
		/// </summary>
		public BikeStats[] levels;

		public BikePart()
		{

		}

		/// <summary>
		/// For example, bike 2's Engine reads "BikeOwned_2P1"; with nothing saved, it returns 0.
		/// </summary>
		public int MaxLevelOwned(TFBikeDefinition bike)
		{
			return TDPlayerPrefs.GetInt("BikeOwned_"+bike.id+"P"+(int)id, 0); 
		}


		public bool IsFitted(TFBikeDefinition bike, int level)
		{
			return FittedLevel(bike) == level;
		}

		public int FittedLevel(TFBikeDefinition bike)
		{
			return  TDPlayerPrefs.GetInt("BikeFitted_"+bike.id+"P"+(int)id, 0); 
		}


		public bool IsLevelOwned(TFBikeDefinition bike, int level)
		{
			// The stock level counts as owned even if nothing is saved.
			if (level == 0)
			{
				return true;
			}
			return MaxLevelOwned(bike) >= level;
		}

		//The next level the player can select
		public int MaxLevelSelectable(TFBikeDefinition bike)
		{
			// For example, with 3 levels and 1 owned this returns 2; with all 3 owned it stays at
			// 3.
			int maxLevel = MaxLevelOwned(bike);
			
			if (maxLevel < levels.Length)
			{
				maxLevel++;
			}
			return maxLevel;
		}

		public int Cost(int level)
		{
			return GetLevel(level).cost;
		}

		public int Cost2(int level)
		{
			return 0;
		}

		public void Unlock(TFBikeDefinition bike, int level)
		{
			// Levels below 1 are ignored, and the stored maximum only ever rises.
			if (level < 1)
			{
				return;
			}
			int currUnlocked = MaxLevelOwned(bike);
			if (currUnlocked < level)
			{
				TDPlayerPrefs.SetInt("BikeOwned_"+bike.id+"P"+(int)id, level);
			}

			// The bike-wide percentage is reported even when nothing new was unlocked.
			int partsPercentage = bike.GetPartsOwnedPercentage();
			if (bike.fullyUpgradedAchievementID != -1)
			{
				TFAchievementManager.SetProgress(bike.fullyUpgradedAchievementID, partsPercentage);
			}
		}


		/// <summary>
		/// The level is stored as given. It must lie between 0 and levels.Length, because
		/// UpdateFittedStats reads every level up to it.
		/// </summary>
		public void Fit(TFBikeDefinition bike, int level)
		{

			TDPlayerPrefs.SetInt("BikeFitted_"+bike.id+"P"+(int)id, level);
			bike.UpdateFittedStats();
		}

		public BikeStats GetLevel(int level)
		{
			// Levels start at 1, so level 1 reads index 0.
			return levels[level-1];	
		}

		//delta is the difference between the current fitted level and the provided level
		public BikeStats UpgradeDelta(TFBikeDefinition bike, int level)
		{
			// Sums the levels strictly above the lower level, up to and including the higher one.
			// The sign is positive when moving up and negative when moving down. For example,
			// fitted 1 and target 3 add levels 2 and 3; fitted 3 and target 1 subtract the same
			// levels.
			BikeStats delta= new BikeStats();
			int currLevel = FittedLevel(bike);
			int diff = level - currLevel;
			if (diff != 0)
			{
				if (diff > 0)
				{
					diff = 1;
				}
				else
				{
					diff = -1;
				}

				int start = Math.Min(currLevel, level) + 1;
				int end = Math.Max(currLevel, level);
				for (int i = start; i <= end; i++)
				{
					if (i > 0)
					{
						BikeStats bs = GetLevel(i);
						delta.suspension+=(diff * bs.suspension);
						delta.power+=(diff * bs.power);
						delta.weight+=(diff * bs.weight);
						delta.grip+=(diff * bs.grip);
						delta.cost += (diff * bs.cost);
					}
				}
			}
			return delta;
		}

		// return the percentage of levels owned
		public int GetLevelOwnedAsPercent(TFBikeDefinition bike)
		{
			if (levels.Length == 0)
			{
				return 100;
			}
			
			// The result is rounded up; for example, 1 of 3 owned gives 33.3, which becomes 34. A
			// part with no levels counts as fully upgraded.
			float owned = MaxLevelOwned(bike);
			float total = levels.Length;
			float percentageAsFloat = (owned/total)*100;
			return (int)Math.Ceiling(percentageAsFloat);
		}
	}

	public int sortValue = 0;
	public int id = 0;
	public int tier = 0;
	public int minDailyChallengeBuses;
	public TDBitmap shopIcon;
	public float wheelRadius;
	public float FrontSuspensionDistance;
	public float RearSuspensionDistance;
	public string bodyTexture;
	public string wheelTexture;
	public string engineSFX;
	public int fullyUpgradedAchievementID;


	public BikeStats stats;	
	public BikeStats fittedStats;
	public BikePart[] parts;

	public string bestMessage=string.Empty;
	public float engineAudioIdlePitch=0.5f;
	public float engineAudioMaxPitch=3f;
	public bool availableInShop=true;

	public int purchasedAchievementID=-1;

	private string localizedName;
	private Dictionary<BikePart.Parts, BikePart> partsByID;


	public void UpdateFittedStats()
	{
		// Rebuilt from the base stats on each call, so repeated calls don't count bonuses twice.
		fittedStats = new BikeStats();
		fittedStats.suspension = stats.suspension;
		fittedStats.power = stats.power;
		fittedStats.weight = stats.weight;
		fittedStats.grip = stats.grip;
		fittedStats.cost = stats.cost;


		foreach (BikePart part in parts)
		{
			int level = part.FittedLevel(this);
			for(int i = 1; i <= level; i++)
			{
				BikeStats bs = part.GetLevel(i);
				fittedStats.suspension+= bs.suspension;
				fittedStats.power+= bs.power;
				fittedStats.weight+= bs.weight;
				fittedStats.grip+= bs.grip;
				fittedStats.cost+= bs.cost;
			}
		}
	}

	public bool IsOwned
	{
		get
		{
			return TDPlayerPrefs.GetInt("Bike"+id, 0)!=0;	
		}

		set
		{
			// The value is written only on change, but setting true reports the purchase
			// achievement every time when its id is above 0.
			if (value != IsOwned)
			{
				TDPlayerPrefs.SetInt("Bike"+id, (value?1:0));					
			}
			if (value && purchasedAchievementID > 0)
			{
				TFAchievementManager.SetProgress(purchasedAchievementID, 100.0f);
			}
		}
	}

	/// <summary>
	/// Same sum as the fitted stats, but up to each part's highest owned level instead of its
	/// fitted level.
	/// </summary>
	public BikeStats GetMaxOwnedStats()
	{
		BikeStats maxStats = new BikeStats();
		maxStats.suspension = stats.suspension;
		maxStats.power = stats.power;
		maxStats.weight = stats.weight;
		maxStats.grip = stats.grip;
		maxStats.cost = stats.cost;
		
		
		foreach (BikePart part in parts)
		{
			int maxLevelOwned = part.MaxLevelOwned(this);
			for(int i = 1; i <= maxLevelOwned; i++)
			{
				BikeStats bs = part.GetLevel(i);
				maxStats.suspension+= bs.suspension;
				maxStats.power+= bs.power;
				maxStats.weight+= bs.weight;
				maxStats.grip+= bs.grip;
				maxStats.cost+= bs.cost;
			}
		}
		return maxStats;
	}


	/// <summary>
	/// Averages the per-part percentages. For example, two parts at 50 and 100 give 150 / 200 =
	/// 0.75, which becomes 75, capped at 100.
	/// </summary>
	public int GetPartsOwnedPercentage()
	{
		float sum = 0;
		foreach (BikePart part in parts)
		{
			sum += part.GetLevelOwnedAsPercent(this);
		}
		//divide it by the number of parts (bike upgrades), and then by 100 (due to the original percentages)
		sum = sum/(parts.Length*100);
		//sum will now be 0 - 1 so multiply by 100 to get percentage 0-100
		sum = sum*100;
		int iSum = (int)Math.Ceiling(sum);
		if (iSum > 100)
		{
			iSum = 100;
		}
		return iSum;
	}

	/// <summary>
	/// Adds every level of every part: the fully upgraded bike.
	/// </summary>
	public BikeStats GetMaxPosibleStats()
	{
		BikeStats maxStats = new BikeStats();
		maxStats.suspension = stats.suspension;
		maxStats.power = stats.power;
		maxStats.weight = stats.weight;
		maxStats.grip = stats.grip;
		maxStats.cost = stats.cost;
		
		
		foreach (BikePart part in parts)
		{
			for(int i = 1; i <= part.levels.Length; i++)
			{
				BikeStats bs = part.GetLevel(i);
				maxStats.suspension+= bs.suspension;
				maxStats.power+= bs.power;
				maxStats.weight+= bs.weight;
				maxStats.grip+= bs.grip;
				maxStats.cost+= bs.cost;
			}
		}
		return maxStats;
	}

	public BikePart GetPartByID(BikePart.Parts id)
	{
		// Throws if this bike has no part with that id. Only valid after Awake has built the map.
		return partsByID[id];
	}

	public string GetEngineSound()
	{
		return engineSFX;
	}

	public float GetIdlePitch()
	{
		return 1f;
	}

	public float GetMaxPitch()
	{
		return 1.5f;
	}

	public string Name
	{
		get
		{
			return localizedName;
		}
	}

	void Awake()
	{
		partsByID = new Dictionary<BikePart.Parts, BikePart>();
		foreach(BikePart part in parts)
		{
			// Add throws if two parts share an id.
			partsByID.Add(part.id, part);
		}

		localizedName = Language.Get("Bike_" + id + "Name");

		//get the server values
		ServerStats.Instance.serverStatsReceivedEvent += GetServerStats;
		GetServerStats();
	}

	void GetServerStats()
	{
		for (int i = 0; i < (int)BikeStats.Stats.NumStats; i++)
		{
			BikeStats.Stats stat = (BikeStats.Stats)i;
			// For example, bike 2 reads "Bike_2 Power"; the current value is the fallback.
			string configKey = "Bike_"+id+" "+stat.ToString();
			float value = ServerStats.GetFloat(configKey, stats.GetStat(stat));
			stats.SetStat(stat, value);
		}
		
		UpdateFittedStats();
	}
}
