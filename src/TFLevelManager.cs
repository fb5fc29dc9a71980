/*
 * A scene singleton that indexes every series, area and level definition found under its own game
 * object, tracks the current level, and keeps most progress in TDPlayerPrefs keys. Init fills the
 * series array and level list and then restores the saved current level. GetLevel and the lookups
 * built on it need Init to have run, because allSeries is null until then. SaveScore chooses
 * between consecutive mode, the series-5 arena and ordinary levels, and packs bike and stadium
 * data into a 64-bit word. CheckUnlocks queues the unlockers that are due, and ShowUnlock plays
 * them one at a time through the UnlockFinished callback.
 */
using System.Collections.Generic;
using System.Text;
using System;
using UnityEngine;


public class TFLevelManager : UtilsMonoSceneSingleton<TFLevelManager>
{
    /// <summary>
    /// Width reserved for stadium settings in the score metadata. GetConfigurableMetaData reads
    /// exactly 16 bits (0xFFFF) starting at bit 6, so the two values must stay in step.
    /// </summary>
    const   int             numConfigBits = 16;
    /// <summary>
    /// Bounds the per-level score keys 1 to 5 that GetConsecutiveTotalScore sums and that
    /// StartConsecutiveMode and QuitConsecutiveMode reset.
    /// </summary>
    public const    int     numLevelsPlayedInConsecutiveGameMode = 5;               // changing this number will require extensive test
    #region Public Properties
    public Transform seriesParent;                                      //the gameObject that contains all the series gameObjects
    #endregion

    #region Private Variables
    //Array References
    private TFLevelUnlockBase[]             allUnlockers;
    /// <summary>
    /// Indexed by series number minus one. Its length is the highest seriesNum found, so a missing
    /// number leaves a null slot.
    /// </summary>
    private TFLevelSeries[]                 allSeries;              //all the series in the game
    /// <summary>
    /// Filled once by SetupLevelData. The bulk operations such as UnlockAll, DisableAll,
    /// ResetAllScores and DisableAllLevelChallengesExceptCurrent walk this array.
    /// </summary>
    private TFLevelDefinition[]             allLevels;              //an array of all levels

    /// <summary>
    /// Backing field for CurrentLevel. Change it only through the property, because the setter also
    /// deactivates the other levels and saves the choice to prefs.
    /// </summary>
    [SerializeField, HideInInspector] private TFLevelDefinition     currentLevelUseOnlyInProperty;
    /// <summary>
    /// Total of GetNumStars over all levels, counted at setup. AddLevelStars adjusts it afterwards
    /// without recounting.
    /// </summary>
    private int                         numLevelStars;             // the total num stars in the game
    
    /// <summary>
    /// Scene root found by LevelLoaded. LoadLevel shows it again when the current level is already
    /// loaded, or unloads it before loading a different level. UnloadLevel only hides it.
    /// </summary>
    private UtilsDestroyOnLevelChange   lastLevel;
    #endregion

    #region Temporary Convert Items
    // Area Bitmaps
    public TDBitmap[] areaBitmaps = new TDBitmap[(int)TFLevelManager.AreaType.max];

    /// <summary>
    /// Each value is used as an index into areaBitmaps, areaDescStrings and areaTypeStrings, and is
    /// stored as an int under LvlMan_CurArea. The names also appear in prefs keys and localization
    /// keys. Reordering or renaming values changes saved data. max counts the real areas and also
    /// stands for a locked area.
    /// </summary>
    public enum AreaType { arena, challenges, daily, freestyle, ladder, group1, group2, group3, group4, group5, group6, group7, endless, max };
    /// <summary>
    /// Thirteen entries, one per area before max, in enum order. GetUserReadableAreaDescription
    /// handles max before indexing this array.
    /// </summary>
    private string[] areaDescStrings = new string[]
    {
        "Complete new jumps in this awesome show to unlock the next series",
        "Rise to the challenge from your friends and mystery performers",
        "Use a loan bike and try your best at three special jumps. Come back every day for bigger rewards",
        "Your local stunt park, set the difficulty for higher rewards.",
        "Compete against increasingly difficult targets to progress through the ladder",
        "G1", "G2","G3", "G4","G5", 
        "G6", "G7",
        "Ride as far as you can"
    };

    /// <summary>
    /// Fourteen entries, so max maps to the last one, "Locked".
    /// </summary>
    private string[] areaTypeStrings = new string[]
    {
        "Arena", "Challenges", "Daily", "Freestyle", "Ladder", "Group1", "Group2", "Group3", "Group4", "Group5", "Group6", "Group7", "Endless", "Locked"
    };

    #endregion

    /// <summary>
    /// Stored in prefs as its integer value, so the order of the members is part of the saved
    /// format.
    /// </summary>
    public enum LevelInProgressStates
    {
        NotInProgress,
        LoadTriggered,
        Started,
        Scored
    }

    /// <summary>
    /// Carries the bike id and part levels of the previous personal best together with the new
    /// ones. SaveScore raises it only when an earlier positive score is beaten.
    /// </summary>
    public delegate void NewHighScore(int prevPBBikeID, int[] prevPBBikeParts, int newPBBikeID, int[] newPBBikeParts);


    #region Static Variables

    public static NewHighScore NewHighScoreEvent = null;

    public static int NumLevelsPerGroup
    {
        get { return 5; }
    }

    #endregion


    #region Public Properties
    
    /// <summary>
    /// Setting a non-null level deactivates every level object, then reactivates the chosen one and
    /// saves its series, area and number, which Init reads back on the next launch. Setting null
    /// clears the field and leaves objects and prefs untouched.
    /// </summary>
    [ExposeProperty]
    public TFLevelDefinition CurrentLevel
    {
        get
        {
            return currentLevelUseOnlyInProperty;
        }
        set
        {
            currentLevelUseOnlyInProperty = value;
                                
            if (currentLevelUseOnlyInProperty != null)
            {
                DisableAll();    // Disable all levels. This will leave just the mid game highlighted.
             
                if (!currentLevelUseOnlyInProperty.gameObject.active)// just in case we have set the CurrentLevel before the obj is active (i.e. while instantiating the Levels
                    currentLevelUseOnlyInProperty.gameObject.active = true;
                  
                // Set prefs to final level
                TDPlayerPrefs.SetInt("LvlMan_CurSeries", currentLevelUseOnlyInProperty.LevelSeries);
                TDPlayerPrefs.SetInt("LvlMan_CurArea", (int)currentLevelUseOnlyInProperty.LevelArea);
                TDPlayerPrefs.SetInt("LvlMan_CurLevel", currentLevelUseOnlyInProperty.LevelNumber);
            }
        }
    }
    #endregion


    #region Bool conversions

    /// <summary>
    /// These three shortcuts dereference CurrentLevel, so a current level must be set before they
    /// are read.
    /// </summary>
    public int CurrentSeriesNum
    {
        get { return CurrentLevel.LevelSeries; }
    }
    public int CurrentLevelNum
    {
        get { return CurrentLevel.LevelNumber; }
    }
    public AreaType CurrentArea
    {
        get { return CurrentLevel.LevelArea; }
    }

    #endregion

    public int[] GetMedalScores(DLeaderboard leaderboard)
    {
        TFLevelArea area = GetAreaFromLeaderboardID(leaderboard.ID);
        return area.seriesTargets;
    }

    public int[] GetMedalRewards(DLeaderboard leaderboard)
    {
        TFLevelArea area = GetAreaFromLeaderboardID(leaderboard.ID);
        return area.seriesRewards;
    }

    /// <summary>
    /// IDs have the form "leaderboard" followed by a number, and 11 is the length of that prefix.
    /// Board 0 maps to the arena of series 5; any other number n maps to the freestyle area of
    /// series n. For example, "leaderboard3" gives suffix "3" and so series 3 freestyle. An ID
    /// without the prefix, or whose suffix does not parse, returns null.
    /// </summary>
    public TFLevelArea GetAreaFromLeaderboardID(string id)
    {
        // Remove the 'leaderboard' text at the start of the ID
        if (id.StartsWith("leaderboard"))
        {
            string suffix = id.Substring(11);
            int boardNum = 0;
            if (Int32.TryParse(suffix, out boardNum))
            {
                if (boardNum == 0)
                {
                    TFLevelSeries series = GetSeries(5);
                    return series.GetArea(TFLevelManager.AreaType.arena);
                }
                else
                {
                    TFLevelSeries series = GetSeries(boardNum);
                    return series.GetArea(TFLevelManager.AreaType.freestyle);
                }
            }
        }

        return null;
    }

    public TFLevelDefinition GetLevelFromLeaderboardID(string id)
    {
        return GetLevel(1, AreaType.endless, 1);
    }

    /// <summary>
    /// Endless areas and whole-area freestyle requests (level -1) both use "leaderboard" plus the
    /// series number. Series 5 arena with level -1 uses "leaderboard0". Any other combination logs
    /// and returns "NoLeaderboard", which GetAreaFromLeaderboardID maps to null because it lacks
    /// the prefix.
    /// </summary>
    public string GetLeaderboardID(int series, AreaType area, int level)
    {
        if (area == AreaType.endless)
        {
            return "leaderboard" + series;
        }
        if (level == -1)
        {
            if (area == AreaType.freestyle)
            {
                return "leaderboard" + series;
            }
            else if (area == AreaType.arena && series == 5)
            {
                return "leaderboard0";
            }
        }

        Debug.LogError("No leaderboards created for this combination");
        return "NoLeaderboard";
    }

    /// <summary>
    /// Arena, freestyle and group7 names stand alone. Other areas append the level number, so
    /// series 2 ladder level 3 becomes the localized text for "Series2Ladder" followed by " 3".
    /// </summary>
    public static string GetLevelName(TFLevelDefinition level)
    {
        string name = TFLevelManager.Instance.GetGroupName(level.LevelSeries, level.LevelArea);
        if (level.LevelArea != AreaType.arena && level.LevelArea != AreaType.freestyle && level.LevelArea != AreaType.group7)
        {
            name += " " + level.LevelNumber;
        }
        return name;
    }

    /// <summary>
    /// Builds the localization key from the series number and the enum name with its first letter
    /// capitalized. For example, series 1 endless gives "Series1Endless".
    /// </summary>
    public string GetGroupName(int seriesNum, AreaType groupArea)
    {
        string name = groupArea.ToString();
        name = Char.ToUpper(name[0]) + name.Substring(1);
        return Language.Get("Series" + seriesNum + name);
    }

    /// <summary>
    /// I know unlocking all levels is not a good idea but its the simplest way to
    /// check out the game.
    /// </summary>
    public void UnlockAll()
    {
        // Clearing the newly-unlocked flag right after unlocking means none of these levels is
        // later reported as a fresh unlock.
        foreach (TFLevelDefinition level in allLevels)
        {
            level.SetUnlocked(true);
            level.ClearNewlyUnlocked();
        }

        // Also unlocks freestyle consecutive mode for every series, counting down from the highest
        // series number to 1.
        for (int i = GetNumSeries(); i > 0; i--)
        {
            UnlockConsecutiveMode(i, AreaType.freestyle);
        }
    }

    public void DisableAll()
    {
        foreach (TFLevelDefinition level in allLevels)
        {
            if (level.gameObject.active)
                level.gameObject.active = false;
        }
    }

    //populates an array with all the series in the scene
    void SetupSeriesArray()
    {
        // Makes two passes. The first finds the highest seriesNum and calls Init on each series.
        // The second places each series at index seriesNum minus one. Non-positive numbers and
        // duplicates are logged and skipped, and the first series with a given number keeps its
        // slot.
        TFLevelSeries[] seriesInScene = base.gameObject.GetComponentsInChildren<TFLevelSeries>();
        int maxId = int.MinValue;
        foreach (TFLevelSeries series in seriesInScene)
        {
            if (series.seriesNum > maxId)
            {
                maxId = series.seriesNum;
            }
            series.Init();
        }
        // For example, series numbered 1, 2 and 4 give length 4, and slot 2 stays null; the loop
        // below reports it as missing ID 3.
        allSeries = new TFLevelSeries[maxId];
        foreach (TFLevelSeries series in seriesInScene)
        {
            if (series.seriesNum <= 0)
            {
                Debug.LogError("Series ID should start at 1" + series.seriesNum + " - MUST FIX THIS!");
                continue;
            }
            if (allSeries[series.seriesNum - 1] != null)
            {
                Debug.LogError("Duplicate Series ID " + series.seriesNum + " - MUST FIX THIS!");
                continue;
            }
            allSeries[series.seriesNum - 1] = series;
        }

        for (int i = 0; i < allSeries.Length; i++)
        {
            if (allSeries[i] == null)
            {
                Debug.LogError("Missing series ID " + (i + 1) + " - MUST FIX THIS!");
            }
        }
    }

    //populates an array with all the levels in the scene
    void SetupLevelData()
    {
        // Series are set up before levels are gathered, and the star total is computed last
        // because it reads allLevels.
        SetupSeriesArray();
        allLevels = base.gameObject.GetComponentsInChildren<TFLevelDefinition>();
        CalculateNumLevelStars();
    }

    void CalculateNumLevelStars()
    {
        numLevelStars = 0;
        foreach (TFLevelDefinition level in allLevels)
        {
            numLevelStars += level.GetNumStars();
        }
    }

    /// <summary>
    /// Valid only for real areas. The array is sized to max, so max itself has no slot.
    /// </summary>
    public TDBitmap GetAreaBitmap(AreaType area)
    {
        return areaBitmaps[(int)area];
    }

    public string GetUserReadableAreaName(AreaType area)
    {
       return areaTypeStrings[(int)area];
    }

    /// <summary>
    /// For the locked placeholder (max), returns a hint that names the previous series, series
    /// minus one. Any other area gets its fixed description.
    /// </summary>
    public string GetUserReadableAreaDescription(int series, AreaType area)
    {
        if (area == AreaType.max)
        {
            return "Unlock the arean on series " + (series-1) + "to unlock this series.";
        }
        return areaDescStrings[(int)area];
    }

    /// <summary>
    /// Called on every Init, so the backward and forward rotation stunts are always available.
    /// </summary>
    public void InitialUnlock()
    {
        TFStunts.UnlockRotation(TFBikeRotation.RotationType.backward);
        TFStunts.UnlockRotation(TFBikeRotation.RotationType.forward);
    }

    /// <summary>
    /// The order matters. Level data must exist before GetLevel runs, and the current level is
    /// restored last from prefs. On first run it defaults to series 1, freestyle, level 1.
    /// Assigning through the property saves the same values again and deactivates all other levels.
    /// </summary>
    public override void Init()
    {
        //Assign level data
        SetupLevelData();

        InitialUnlock();

        // Initialise all the unlocks
        allUnlockers = GetComponentsInChildren<TFLevelUnlockBase>();

        int defaultSeries = TDPlayerPrefs.GetInt("LvlMan_CurSeries", 1);
        AreaType defaultArea = (AreaType)TDPlayerPrefs.GetInt("LvlMan_CurArea", (int)AreaType.freestyle);
        int defaultLevel = TDPlayerPrefs.GetInt("LvlMan_CurLevel", 1);

        // Set the current level
        CurrentLevel = GetLevel(defaultSeries, defaultArea, defaultLevel);
    }

    /// <summary>
    /// Walks series, area and level directly, so all three must exist for the given numbers.
    /// </summary>
    void ResetLevelScore(int series, AreaType area, int level)
    {
        TFLevelSeries tfSeries = GetSeries(series);
        TFLevelArea tfArea = tfSeries.GetArea(area);
        TFLevelDefinition tfLevel = tfArea.GetLevel(level);
        tfLevel.ResetScore();
    }

    void LockLevel(int series, AreaType area, int level)
    {
        TFLevelSeries tfSeries = GetSeries(series);
        TFLevelArea tfArea = tfSeries.GetArea(area);
        TFLevelDefinition tfLevel = tfArea.GetLevel(level);
        tfLevel.SetLocked();
    }

    /// <summary>
    /// If the current level's scene is already loaded, this shows the kept scene root and returns
    /// null, so the caller has nothing to wait on. Otherwise it unloads the previous root and
    /// returns the async load. LevelLoaded must be called once loading completes, so that lastLevel
    /// points at the new scene.
    /// </summary>
    public AsyncOperation LoadLevel()
    {
        if ( CurrentLevel.IsLevelLoaded())
        {
            lastLevel.Show();
            return null;
        }
        else
        {
            if (lastLevel)
            {
                lastLevel.Unload();
                lastLevel = null;
            }
            return CurrentLevel.LoadLevel();
        }
    }

    public void LevelLoaded()
    {
        // Takes whichever UtilsDestroyOnLevelChange object the search finds first in the loaded
        // scene.
        lastLevel = FindObjectOfType(typeof(UtilsDestroyOnLevelChange)) as UtilsDestroyOnLevelChange;
    }

    /// <summary>
    /// Only hides the scene, so a later LoadLevel for the same level can show it again without
    /// reloading.
    /// </summary>
    public void UnloadLevel()
    {
        if (lastLevel)
            lastLevel.Hide();
    }

    public void ResetAllScores()
    {
        foreach (TFLevelDefinition level in allLevels)
        {
            // Score and stats are all set to -1, and the bike parts come from GetResetBikeParts,
            // also -1 each.
            level.SetScore(-1, -1, -1, -1, GetResetBikeParts());
        }
    }

    public void LockAllLevels()
    {
        foreach (TFLevelDefinition level in allLevels)
        {
            level.SetUnlocked(false);
        }
    }

    /// <summary>
    /// Clears the three consecutive counters (short falls, over-runs, crash landings) on every
    /// level.
    /// </summary>
    public void ResetLevelStats()
    {
        foreach (TFLevelDefinition level in allLevels)
        {
            level.ResetConsecutiveShortFalls();
            level.ResetConsecutiveOverRuns();
            level.ResetConsecutiveCrashLandings();
        }
    }

    TFLevelDefinition GetLevelDefinition(Transform levelTransform)
    {
        // Returns null for a missing transform instead of calling GetComponent on it.
        if (levelTransform)
            return (TFLevelDefinition)levelTransform.GetComponent(typeof(TFLevelDefinition));
        return null;
    }

    /// <summary>
    /// Sets Current Level by looking up the series, area and level number
    /// </summary>
    public void SetCurrentLevel(int series, AreaType levelType, int level)
    {
        // Assigns through the property so that deactivation and the prefs save both happen.
        CurrentLevel = GetLevel(series, levelType, level);
    }

    /// <summary>
    /// Returns the total number of series in the game
    /// </summary>
    public int GetNumSeries()
    {
        return allSeries.Length;
    }

    /// <summary>
    /// Returns a series based on its Number (not its index).
    /// </summary>
    public TFLevelSeries GetSeries(int seriesNum)
    {
        // Series numbers are 1-based; for example, series 1 is allSeries[0]. A slot can be null if
        // that number was missing at setup.
        return allSeries[seriesNum - 1];
    }

    public TFLevelArea GetArea(int seriesNum, AreaType areaType)
    {
        TFLevelSeries series = GetSeries(seriesNum);
        return series.GetArea(areaType);
    }

    public int GetNumLevels(int series, AreaType levelType)
    {
        TFLevelArea area = GetArea(series, levelType);
        // Returns 0 when the series has no such area.
        return area != null ? area.GetNumLevels() : 0;
    }

    public int GetNumLevelsCompleted(int series, AreaType levelType)
    {
        TFLevelArea area = GetArea(series, levelType);
        return area != null ? area.GetNumLevelsCompleted() : 0;
    }

    /// <summary>
    /// looks for the level in the specified area that has not been unlocked and sets the next level to that level
    /// </summary>
    public bool SetLevelToNextInArea(int series, AreaType areaType)
    {
        // Scans in array order and skips null slots. It makes the first still-locked level current
        // and returns false when every level is unlocked.
        TFLevelArea area = GetArea(series, areaType);
        TFLevelDefinition[] levels = area.Levels;
        for (int i = 0; i < levels.Length; i++)
        {
            if (levels[i])
            {
                if (!levels[i].GetUnlocked())
                {
                    CurrentLevel = levels[i];
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Gets a level with the specified parameters
    /// </summary>
    public TFLevelDefinition GetLevel(int seriesNum, AreaType areaType, int levelNum)
    {
        // Guards only against being called before Init has built allSeries. In that case it logs
        // and returns null.
        if (allSeries != null)
        {
            TFLevelSeries series = GetSeries(seriesNum);
            TFLevelArea area = series.GetArea(areaType);
            return area.GetLevel(levelNum);
        }
        else
        {
            Debug.LogError("GetLevel SHOULD NOT BE CALLED YET!");
            return null;
        }
    }

    /// <summary>
    /// One field of the score metadata word. numBits advances the shift for the next field, and
    /// value is ORed in as it is, so it must fit within its numBits.
    /// </summary>
    class BitPair
    {
        public ulong    value;
        public int      numBits;

        public BitPair(UInt64 v, int n)
        {
            value = v;
            numBits = n;
        }
    }

    /// <summary>
    /// Layout: bits 0 to 3 hold the bike id, which is 0 when no bike manager or current bike
    /// exists. Bits 4 and 5 hold 1 when the current level has a TFLevelConfigurable. Bits 6 to 21
    /// hold the packed stadium settings, present only when that flag is set. For example, bike 3 on
    /// a configurable level with settings 10 gives 3 + (1 &lt;&lt; 4) + (10 &lt;&lt; 6) = 659.
    /// </summary>
    public ulong CreateScoreMetaData()
    {
        List<BitPair>   pairs = new List<BitPair>();
        
        int bikeID = 0;
        if (UtilsMonoSceneSingleton<TFBikeManager>.Exists() && UtilsMonoSceneSingleton<TFBikeManager>.Instance.CurrentBike != null)
        {
            bikeID = UtilsMonoSceneSingleton<TFBikeManager>.Instance.CurrentBike.id;
        }
        
        BitPair bp = new BitPair((ulong)bikeID, 4);
        pairs.Add(bp);

        TFLevelConfigurable levelConfig = TFLevelManager.Instance.CurrentLevel.GetComponent<TFLevelConfigurable>();
        pairs.Add(new BitPair((ulong)(levelConfig != null ? 1 : 0), 2));
        if (levelConfig != null)
        {
            int numBits = FELevelStadium.NumBits;
            ulong config = FELevelStadium.PackedSettings;
            // The width always ends up as 16. The error is logged only when the stadium reports 16
            // or more bits; for example, NumBits 10 is silently widened to 16.
            if (numBits < numConfigBits)
            {
                numBits = numConfigBits;
            }
            else
            {
                Debug.LogError("TFLevelConfigurable.GetPackedData Using too many Bits!!! Let QZ know");
                numBits = numConfigBits;
            }
            bp = new BitPair(config, numBits);
            pairs.Add(bp);
        }

        ulong result = 0;
        int shift = 0;
        foreach (BitPair bitPair in pairs)
        {
            // Masking with 0x3F keeps the shift between 0 and 63, the range of a ulong shift.
            result |= (bitPair.value << (shift & 0x3F));
            shift += bitPair.numBits;
        }
            
        return result;
    }

    public int GetBikeIDFromMetaData(ulong metaData)
    {
        // Reads back the 4-bit bike field. For example, 659 & 0xF gives 3.
        return (int)(metaData & 0xF);
    }

    /// <summary>
    /// A zero flag field (bits 4 and 5) means the level had no configuration. Otherwise the 16
    /// settings bits are read from bit 6; for example, 659 gives (659 &gt;&gt; 6) &amp; 0xFFFF =
    /// 10.
    /// </summary>
    public ulong GetConfigurableMetaData(ulong metaData)
    {
        if ((metaData & 0x30) == 0)
            return 0;   // nothing in the configurable metadata

        return (metaData >> 6) & 0xFFFF;
    }


    /// <summary>
    /// Marks the level as Scored, then takes exactly one of three paths: a consecutive-mode run,
    /// the series-5 arena, or an ordinary level.
    /// </summary>
    public void SaveScore(bool jumpLanded, bool goalsCompleted, int score, float startingRevs, float rampHeight )
    {
        SetLevelInProgressState(LevelInProgressStates.Scored);
 
        ulong metaData = TFLevelManager.Instance.CreateScoreMetaData();

        // A non-zero progress means a consecutive run is active. The score is written under the
        // current level number's key, and also under the progress key unless progress has reached
        // 5. The best run total is kept per series and area, then progress advances.
        if (GetConsecutiveModeProgress() != 0)
        {
            TDPlayerPrefs.SetInt(GetConsecutiveScoreKey(CurrentLevelNum), score);
            int progress = GetConsecutiveModeProgress();
            if (progress == numLevelsPlayedInConsecutiveGameMode)
            {
            }
            else
            {
                TDPlayerPrefs.SetInt(GetConsecutiveScoreKey(progress), score);
            }
            int totalScore = GetConsecutiveTotalScore();
            if (totalScore > TDPlayerPrefs.GetInt(GetConsecutiveScoreTotalKey(CurrentSeriesNum, CurrentArea), 0))
            {
                TDPlayerPrefs.SetInt(GetConsecutiveScoreTotalKey(CurrentSeriesNum, CurrentArea), totalScore);
            }
            // Advancing progress through SetConsecutiveModeProgress also zeroes score keys from
            // the new progress up to 4. For example, moving from 2 to 3 zeroes keys 3 and 4.
            SetConsecutiveModeProgress(progress + 1);
            SetShownConsecutiveModeProgress(false);
        }
        else if (CurrentArea == AreaType.arena && CurrentSeriesNum == 5)
        {
            // Only landed jumps count in the arena. The per-configuration best is saved even when
            // the level's own best is not beaten.
            if (jumpLanded)
            {
                // Save the new configuration score - independently of the level score - score lost
                SaveArenaScore(score);
                
                if (CurrentLevel && score > CurrentLevel.GetScore())
                {
                    CurrentLevel.SetScore(score, startingRevs, rampHeight, GetBikeID(), GetBikeParts());
                }
            }
        }
        else if (CurrentLevel)
        {
            if (CurrentLevel.LevelArea == AreaType.endless || (goalsCompleted && jumpLanded))
            {
                int oldScore = CurrentLevel.GetScore();
				// Reset scores are -1 and unplayed ones are not positive, so this counts the first
				// completion of each level exactly once.
				if (oldScore <= 0)
				{
					// first time we are completing this level
					int levelsCompleted = TDPlayerPrefs.GetInt("NumLevelsCompleted", 0) + 1;
					TDPlayerPrefs.SetInt("NumLevelsCompleted", levelsCompleted);
				}
                if (score > oldScore)
                {
                    // Fires before SetScore, so the personal-best getters still return the
                    // previous bike. It needs an earlier positive score, so a first completion
                    // does not raise it.
                    if ( NewHighScoreEvent != null && CurrentLevel.GetScore() > 0 )
                    {
                        NewHighScoreEvent( CurrentLevel.GetPBBikeID(), CurrentLevel.GetPBBikeParts(), GetBikeID(), GetBikeParts() );
                    }
                    
                    CurrentLevel.SetScore(score, startingRevs, rampHeight, GetBikeID(), GetBikeParts());
                }
            }
        }
    }

    void SaveArenaScore(int score)
    {
        // Only levels with a TFStadiumLevelDefinition store a configuration score. The key lists
        // the number of objects of each stadium stat, and only a higher score replaces the stored
        // one.
        TFStadiumLevelDefinition stadium = CurrentLevel.GetComponent<TFStadiumLevelDefinition>();
        if (stadium != null)
        {
            int[] levelObjects = new int[(int)FEStadiumParam.Stats.max];
            for (int i = 0; i < (int)FEStadiumParam.Stats.max; i++)
            {
                levelObjects[i] = stadium.GetNumObjects((FEStadiumParam.Stats)i);
            }

            // Save the current arena config score
            string scoreKey = GetArenaScoreKey(levelObjects);
            int currentConfigScore = TDPlayerPrefs.GetInt(scoreKey, 0); // get the current score out of playerprefs for this configuration
            if (score > currentConfigScore)
            {
                TDPlayerPrefs.SetInt(scoreKey, score);
            }
        }
    }

    /// <summary>
    /// Appends each count after a comma. For example, three stats counting 2, 0 and 1 give
    /// "ArenaScore,2,0,1".
    /// </summary>
    string GetArenaScoreKey(int[] levelObjects)
    {
        string key = "ArenaScore";
        for (int i = 0; i < (int)FEStadiumParam.Stats.max; i++)
        {
            key += ",";
            key += levelObjects[i];
        }
        return key;
    }

    /// <summary>
    /// The array must hold at least one count per stadium stat. A configuration that has never been
    /// scored returns 0.
    /// </summary>
    public int GetArenaScore(int[] levelObjects)
    {
        return TDPlayerPrefs.GetInt(GetArenaScoreKey(levelObjects), 0); // get the current score out of playerprefs for this configuration
    }

    /// <summary>
    /// Determines if the score is higher than the current score.
    /// Importantly must be called before SaveScore.
    /// </summary>
    public bool IsPBScore(int newScore)
    {
        // SaveScore overwrites the stored score, so this comparison must be made before SaveScore
        // runs.
        if (CurrentLevel && newScore > CurrentLevel.GetScore())
        {
            return true;
        }
        return false;
    }

    public int GetBikeID()
    {
        // Needs the bike manager and a current bike. CreateScoreMetaData, by contrast, falls back
        // to 0 without them.
        return UtilsMonoSceneSingleton<TFBikeManager>.Instance.CurrentBike.id;
    }

    public int[] GetBikeParts()
    {
        // Records the fitted level of each of the four bike part slots.
        int[] parts = new int[4];
        for (int i = 0; i < 4; i++)
        {
            parts[i] = UtilsMonoSceneSingleton<TFBikeManager>.Instance.CurrentBike.parts[i].FittedLevel(UtilsMonoSceneSingleton<TFBikeManager>.Instance.CurrentBike);
        }
        return parts;
    }
    public int[] GetResetBikeParts()
    {
        // -1 in each of the four slots marks no recorded part, matching the -1 scores written by
        // ResetAllScores.
        int[] parts = new int[4];
        for (int i = 0; i < 4; i++)
        {
            parts[i] = -1;
        }
        return parts;
    }

    public int GetScore(int series, AreaType levelType, int level)
    {
        TFLevelDefinition leveldef = GetLevel(series, levelType, level);
        // A level that is not found scores 0.
        if (leveldef)
        {
            return leveldef.GetScore();
        }
        else
        {
            return 0;
        }
    }

    public bool IsLevelCompleted(int series, AreaType levelType, int level)
    {
        TFLevelDefinition leveldef = GetLevel(series, levelType, level);
        if (leveldef)
        {
            // A level counts as completed once it has at least one star.
            return (leveldef.GetNumStars() > 0);
        }
        else
        {
            return false;
        }
    }

    public int GetNumLevelStars()
    {
        return numLevelStars;
    }

    public void AddLevelStars(int stars)
    {
        // Keeps the cached star total in step when a level earns stars, without walking allLevels
        // again.
        numLevelStars += stars;
    }

    public bool IsLevelUnLocked(int series, AreaType levelType, int level)
    {
        // level number max for consecutive level --- check for it first
        if (level > GetNumLevels(series, levelType))
        {
            return IsConsecutiveModeUnlocked(series, levelType);
        }

        TFLevelDefinition leveldef = GetLevel(series, levelType, level);
        if (leveldef)
        {
            return leveldef.GetUnlocked();
        }
        else
        {
            return false;
        }
    }

    public bool IsLevelNewlyUnLocked(int series, AreaType levelType, int level)
    {
        // level number max for consecutive level --- check for it first
        if (level > GetNumLevels(series, levelType))
        {
            return IsConsecutiveModeNewlyUnlocked(series, levelType);
        }

        // Else check the actual level
        TFLevelDefinition leveldef = GetLevel(series, levelType, level);
        if (leveldef)
        {
            return leveldef.GetNewlyUnlocked();
        }
        else
        {
            return false;
        }
    }

    public void ClearLevelNewlyUnLocked(int series, AreaType levelType, int level)
    {
        // level number max for consecutive level --- clear unlock for it first
        if (level > GetNumLevels(series, levelType))
        {
            ClearConsecutiveModeNewlyUnlocked(series, levelType);
        }

        // Else clear it on the actual level
        TFLevelDefinition leveldef = GetLevel(series, levelType, level);
        if (leveldef)
        {
            leveldef.ClearNewlyUnlocked();
        }
    }

    public TFLevelDefinition GetNextLevel()
    {
        // Stays inside the current area. It returns null after the last level and never moves on
        // to another area or series.
        TFLevelSeries series = GetSeries(CurrentLevel.LevelSeries);
        TFLevelArea area = series.GetArea(CurrentLevel.LevelArea);
        if (CurrentLevel.LevelNumber + 1 <= area.GetNumLevels())
            return area.GetLevel(CurrentLevel.LevelNumber + 1);
        return null;
    }

    /// <summary>
    /// Steps to the next area and wraps after endless back to arena. For example, endless (12)
    /// becomes 13, which is max, so the result is arena.
    /// </summary>
    AreaType GetNextArea(AreaType levelType)
    {
        int at = (int)levelType;
        at++;
        if (at < (int)AreaType.max)
            return (AreaType)at;
        return AreaType.arena;
    }

    public void UnlockLevel(int series, AreaType levelType, int level)
    {
        TFLevelDefinition leveldef = GetLevel(series, levelType, level);
        if (leveldef)
        {
            leveldef.SetUnlocked(true);
        }
        // Unlocking the last level of an area also unlocks its consecutive mode. For example, in
        // an area of 5 levels this happens when level 5 is unlocked.
        if (level == this.GetNumLevels(series, levelType))
        {
            UnlockConsecutiveMode(series, levelType);
        }
    }

    public int GetNumStars(int series, AreaType levelType, int level)
    {
        TFLevelDefinition leveldef = GetLevel(series, levelType, level);
        // A missing level logs a warning and counts as 0 stars.
        if (leveldef == null)
        {
            Debug.LogWarning("Level not found - " + series + "," + levelType + "," + level);
        }
        return leveldef != null ? leveldef.GetNumStars() : 0;
    }

    /// <summary>
    /// Resets or restarts the level mode.
    /// </summary>
    public void StartConsecutiveMode(int series, AreaType area)
    {
        // Find out which level we are up to
        int progress = GetConsecutiveModeProgress();

        // If there's no progress recorded, start at level 1
        if (progress < 1) progress = 1;

        // Reset any beyond our current progress
        for (int i = progress; i <= numLevelsPlayedInConsecutiveGameMode; i++)
        {
            // Keeps scores already earned in this run and clears the rest. For example, progress 3
            // zeroes keys 3, 4 and 5 while scores 1 and 2 stay.
            TDPlayerPrefs.SetInt(GetConsecutiveScoreKey(i), 0);
        }

        // Set up the game to play at the current progress level
        if (progress <= numLevelsPlayedInConsecutiveGameMode)
        {
            // Once progress has passed the fifth level, the current level is left unchanged.
            CurrentLevel = GetLevel(series, area, progress);
        }

        // Save the last played level...
        SetConsecutiveModeProgress(progress);

        // Save the highest progress in PlayerPrefs (this number is used to give more powerups)
        if (GetConsecutiveModeProgressMax() < progress)
        {
            // The highest progress only ever rises here; QuitConsecutiveMode sets it back to 0.
            SetConsecutiveModeProgressMax(progress);
        }
    }

    #region Consecutive mode stat management

    /// <summary>
    /// Player Prefs - Which consecutive level the player is up to
    /// </summary>
    public static int GetConsecutiveModeProgress()
    {
        // 0 means no consecutive run, and SaveScore chooses its path on that. Values 1 to 5 name
        // the level being played, and 6 follows the fifth score.
        return TDPlayerPrefs.GetInt("LvlMan_ConsecutiveProgress", 0);
    }
    /// <summary>
    /// The loop stops below 5, so key 5 is left alone, and key 0 is also zeroed when i is 0. The
    /// instance is needed only to build the key names.
    /// </summary>
    public static void SetConsecutiveModeProgress(int i)
    {
        // Reset any beyond our current progress
        for (int j = i; j < TFLevelManager.numLevelsPlayedInConsecutiveGameMode; j++)
        {
            TDPlayerPrefs.SetInt(UtilsMonoSceneSingleton<TFLevelManager>.Instance.GetConsecutiveScoreKey(j), 0);
        }

        TDPlayerPrefs.SetInt("LvlMan_ConsecutiveProgress", i);
    }

    public static int GetConsecutiveModeNumRetries()
    {
        // A persisted retry counter; QuitConsecutiveMode sets it back to 0.
        return TDPlayerPrefs.GetInt("LvlMan_ConsecutiveRetries", 0);
    }
    public static void SetConsecutiveModeNumRetries(int i)
    {
        TDPlayerPrefs.SetInt("LvlMan_ConsecutiveRetries", i);
    }

    public static int GetConsecutiveModeProgressMax()
    {
        return TDPlayerPrefs.GetInt("LvlMan_ConsecutiveProgressMax", 0);
    }
    public static void SetConsecutiveModeProgressMax(int i)
    {
        TDPlayerPrefs.SetInt("LvlMan_ConsecutiveProgressMax", i);
    }

    public static bool GetShownConsecutiveModeProgress()
    {
        // Stored as 0 or 1. SaveScore clears it after every consecutive score.
        return (TDPlayerPrefs.GetInt("LvlMan_ShownConsecutiveProgress", 0) != 0);
    }
    public static void SetShownConsecutiveModeProgress(bool shown)
    {
        TDPlayerPrefs.SetInt("LvlMan_ShownConsecutiveProgress", shown ? 1 : 0);
    }

    /// <summary>
    /// Clears progress, the five run scores, retries and the highest progress. The best totals
    /// stored per series and area are kept.
    /// </summary>
    public void QuitConsecutiveMode()
    {
        // Progress
        SetConsecutiveModeProgress(0);

        // Reset consecutive scores
        for (int i = 1; i <= numLevelsPlayedInConsecutiveGameMode; i++)
        {
            TDPlayerPrefs.SetInt(GetConsecutiveScoreKey(i), 0);
        }

        SetConsecutiveModeNumRetries(0);
        SetConsecutiveModeProgressMax(0);
    }
    #endregion

    #region Consecutive mode stat management

    /// <summary>
    /// Player Prefs - Records whether consecutive level mode is unlocked
    /// </summary>
    public void UnlockConsecutiveMode(int series, AreaType levelType)
    {
        // The "New" flag is set only on the first unlock, so later calls do not flag the mode as
        // fresh again.
        if (!IsConsecutiveModeUnlocked(series, levelType))
        {
            TDPlayerPrefs.SetInt(GetConsecutiveLockKey(series, levelType) + "New", 1);
        }
        TDPlayerPrefs.SetInt(GetConsecutiveLockKey(series, levelType), 1);
    }
    public bool IsConsecutiveModeUnlocked(int series, AreaType levelType)
    {
        return (TDPlayerPrefs.GetInt(GetConsecutiveLockKey(series, levelType), 0) == 1);
    }
    public bool IsConsecutiveModeNewlyUnlocked(int series, AreaType levelType)
    {
        // The newly-unlocked flag counts only while the mode itself is unlocked.
        if (IsConsecutiveModeUnlocked(series, levelType))
        {
            return (TDPlayerPrefs.GetInt(GetConsecutiveLockKey(series, levelType) + "New", 0) == 1);
        }
        return false;
    }
    public void ClearConsecutiveModeNewlyUnlocked(int series, AreaType levelType)
    {
        TDPlayerPrefs.SetInt(GetConsecutiveLockKey(series, levelType) + "New", 0);
    }
    
    #endregion

    #region Consecutive scoring

    /// <summary>
    /// Player Prefs - records each score within consecutive level mode
    /// </summary>
    public int GetConsecutiveScore(int level)
    {
        return TDPlayerPrefs.GetInt(GetConsecutiveScoreKey(level), 0);
    }
    /// <summary>
    /// Sums the current run's keys 1 to 5. The overload below instead returns the best total stored
    /// for one series and area.
    /// </summary>
    public int GetConsecutiveTotalScore()
    {
        int result = 0;
        for (int i = 1; i <= numLevelsPlayedInConsecutiveGameMode; i++)
            result += TDPlayerPrefs.GetInt(GetConsecutiveScoreKey(i), 0);

        return result;
    }
    public int GetConsecutiveTotalScore(int series, AreaType area)
    {
        return TDPlayerPrefs.GetInt(GetConsecutiveScoreTotalKey(series, area), 0);
    }
    public string GetConsecutiveScoreKey(int level)
    {
        // Run scores are not split by series or area, so only one consecutive run is tracked at a
        // time.
        return "LvlMgr_ScrConS" + level;
    }
    string GetConsecutiveLockKey(int series, AreaType area)
    {
        // Includes the enum name. For example, series 2 freestyle gives
        // "LvlMgr_ScrConL2Afreestyle", so renaming an area changes the key.
        return "LvlMgr_ScrConL" + series + "A" + area;
    }
    public string GetConsecutiveScoreTotalKey(int series, AreaType area)
    {
        return "LvlMgr_ScrConT" + series + "A" + area;
    }

    /// <summary>
    /// medal scoring
    /// </summary>
    public void GetConsecutiveModeMedalScores(int[] medalScores, int series, AreaType area)
    {
        // The caller provides an array of at least three slots. Slot j receives the sum of target
        // j + 1 over levels 1 to 5 of the area, and each of those levels must exist.
        medalScores[0] = medalScores[1] = medalScores[2] = 0;
        for (int i = 1; i <= numLevelsPlayedInConsecutiveGameMode; i++)
        {
            TFLevelDefinition level = GetLevel(series, area, i);
            for (int j = 0; j < 3; j++)
            {
                medalScores[j] += level.GetTarget(j + 1);
            }
        }

        // For example, slot sums of 800 and 1000 become max(800, 850) = 850 in slot 0.
        medalScores[0] = Mathf.RoundToInt(Mathf.Max(medalScores[0], medalScores[1] * 0.85f)); // Hack to ensure platinum is at least close to gold
    }
    #endregion



    #region Level state management

    public static LevelInProgressStates GetLevelInProgressState()
    {
        // Defaults to NotInProgress when nothing has been stored.
        return (LevelInProgressStates)TDPlayerPrefs.GetInt("LvlMgr_LevelInProgressState", (int)LevelInProgressStates.NotInProgress);
    }
    public static void SetLevelInProgressState(LevelInProgressStates state)
    {
        TDPlayerPrefs.SetInt("LvlMgr_LevelInProgressState", (int)state);
    }
    
    #endregion

    #region Level In Progress save/load - needed when quitting mid game
    /// <summary>
    /// Returns all three stored values. Level 0 means nothing is in progress, and that is also the
    /// default when nothing has been stored.
    /// </summary>
    public static bool GetLevelInProgress(out int series, out AreaType area, out int level)
    {
        level = TDPlayerPrefs.GetInt("LvlMgr_LevelInProgress", 0);
        area = (AreaType)TDPlayerPrefs.GetInt("LvlMgr_AreaInProgress", 0);
        series = TDPlayerPrefs.GetInt("LvlMgr_SeriesInProgress", 0);
        return (level != 0);    // 0 indicates level is no longer in progress
    }
    /// <summary>
    /// A positive level marks the load as triggered; level 0 clears the in-progress state.
    /// </summary>
    public static void SetLevelInProgress(int series, AreaType area, int level)
    {
        TDPlayerPrefs.SetInt("LvlMgr_LevelInProgress", level);
        TDPlayerPrefs.SetInt("LvlMgr_AreaInProgress", (int)area);
        TDPlayerPrefs.SetInt("LvlMgr_SeriesInProgress", series);
        SetLevelInProgressState((level > 0 ? LevelInProgressStates.LoadTriggered : LevelInProgressStates.NotInProgress));
    }
    #endregion

    
    /// <summary>
    /// Calculates the highest medal for the given series and area
    /// 0 - No medal
    /// 1 - Bronze
    /// 2 - Silver
    /// 3 - Gold
    /// </summary>
    public int GetMedal(int series, AreaType area)
    {
        //
        // Get Leaderboard
        //
        DLeaderboard leaderboard = DLeaderboard.GetLeaderboard(GetLeaderboardID(series, area, -1));

        //
        // Find the insertion points for all three medal targets
        //
        int rank = leaderboard.entries.Count - 1;
        // Freestyle is judged on the best consecutive run total; other areas use the score of
        // their level 1.
        int score = -1;
        if (area == AreaType.freestyle)
        {
            score = GetConsecutiveTotalScore(series, area);
        }
        else
        {
            score = GetScore(series, area, 1);
        }
        // An area without a leaderboard of its own gets the fallback id, which leads to no area, so
        // its own targets are used.
        TFLevelArea boardArea = GetAreaFromLeaderboardID(leaderboard.ID);
        int[] targets = (boardArea != null ? boardArea : GetArea(series, area)).seriesTargets;
        // Checks gold (index 2) first, then silver, then bronze. rank starts at the last
        // leaderboard entry and only moves toward 0 across all three medals.
        for (int i = 2; i >= 0; i--)
        {
            // Walk down the leaderboard while a bot reaches the target or the score reaches it
            for (; (rank >= 0 && targets[i] <= leaderboard.entries.Keys[rank].Score) || score >= targets[i]; rank--)
            {
                // Score has beaten a bot OR
                // Score has beaten target
                bool scoreBeatenBot = rank >= 0 && targets[i] <= leaderboard.entries.Keys[rank].Score && !leaderboard.entries.Keys[rank].hidden;
                bool scoreBeatenTarget = score >= targets[i];
                if (scoreBeatenBot || scoreBeatenTarget)
                {
                    // Check if the Score or the Target is the cause of that
                    int botScore = 0;
                    if (rank >= 0 && !leaderboard.entries.Keys[rank].hidden)
                    {
                        botScore = leaderboard.entries.Keys[rank].Score;
                    }

                    // The medal is awarded when the player's score meets the target and beats the
                    // visible entry at rank, or when that entry belongs to the main user.
                    if (score >= targets[i] && score > botScore)
                    {
                        // It's due to a score from player
                        return i + 1;
                    }
                    else if(leaderboard.entries.Keys[rank].user.IsMainUser() )
                    {
                        // Must have a LB entry
                        return i + 1;
                    }
                    else
                    {
                        // We have a score and we haven't beat them
                        rank--;
                        // The entry at rank reached the target but the player did not beat it.
                        // Stepping past it and breaking moves on to the next lower medal.
                        break;
                    }
                }
            }
        }
        // No medal target was reached.
        return 0;
    }

    public int GetOverallScore()
    {
        int result = 0;
        // Sums the best freestyle run totals of series 1, 2 and 3.
        for (int i = 1; i < 4; i++)
			result += GetConsecutiveTotalScore(i, AreaType.freestyle);        
        return result;
    }

    #region Level settings

    public void DisableAllLevelChallengesExceptCurrent()
    {
        // Only the current level's TFChallengeBase stays enabled; levels without that component
        // are skipped.
        foreach (TFLevelDefinition level in allLevels)
            EnableLevelChallenge(level, level == CurrentLevel);
    }

    public void EnableLevelChallenge(TFLevelDefinition level, bool enable)
    {
        TFChallengeBase challenge = level.GetComponent<TFChallengeBase>();
        if (challenge)
        {
            challenge.enabled = enable;
        }
    }

    #endregion

    #region Unlocking
    /// <summary>
    /// Queue shared by CheckUnlocks, ShowUnlock and UnlockFinished.
    /// </summary>
    List<TFLevelUnlockBase> toUnlock = new List<TFLevelUnlockBase>();
    public void CheckUnlocks()
    {
        // Rebuilds the queue from scratch on every call. Sub-requirement unlockers are never
        // triggered on their own; they are only checked as siblings of a main unlocker on the same
        // GameObject.
        toUnlock.Clear();

        if (allUnlockers.Length > 0)
        {
            foreach (TFLevelUnlockBase unlocker in allUnlockers)
            {
                // unless we are subUnlockes
                if (!unlocker.isSubRequirement)
                {
                    bool due = unlocker.CheckLock();
                    if (due)
                    {
                        // For sub unlockers, all unlockers sharing the same gameobject must have been met
                        TFLevelUnlockBase[] subUnlockers = unlocker.GetComponents<TFLevelUnlockBase>();
                        bool meetsSubRequirements = true;
                        foreach (TFLevelUnlockBase subUnlocker in subUnlockers)
                        {
                            if (subUnlocker != unlocker && !subUnlocker.CheckLock())
                            {
                                meetsSubRequirements = false;
                                break;
                            }
                        }
                        if (meetsSubRequirements)
                        {
                            // Unlockers that want to be shown wait in the queue for ShowUnlock.
                            // The others unlock at once with no callback.
                            if (unlocker.ShowUnlock())
                                toUnlock.Add(unlocker);
                            else
                                unlocker.Unlock(null, null);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns whether there are pending unlocks
    /// </summary>
    public bool AreUnlocksPending()
    {
        return toUnlock.Count > 0;
    }

    /// <summary>
    /// Shows the ui for the unlocks that need to be shown.
    /// Unlocks are shown one by one.
    /// </summary>
    public void ShowUnlock()
    {
        // Passes the unlocker itself as user data so that UnlockFinished can remove it. With an
        // empty queue this goes straight to UnlockingFinished.
        if (toUnlock.Count > 0)
            toUnlock[0].Unlock(new TFLevelUnlockBase.UnlockFinished(UnlockFinished), toUnlock[0]);
        else
            UnlockingFinished();
    }

    public int GetNumPendingUnlocks()
    {
        return toUnlock.Count;
    }

    /// <summary>
    /// Removes the finished unlocker. If unlockNext is false, the remaining entries stay queued and
    /// AreUnlocksPending keeps returning true.
    /// </summary>
    void UnlockFinished(bool unlockNext, object userData)
    {
        toUnlock.Remove(userData as TFLevelUnlockBase);
        if (unlockNext)
            ShowUnlock();
        else
            UnlockingFinished();
    }

    
    public static string GetLastLevelUnlocked()
    {
        // Returns "none" when no unlock has been recorded.
        return TDPlayerPrefs.GetString(TFLevelDefinition.GetLastLevelUnlockedKey(), "none");
    }



    public bool UnlockingFinished()
    {
        // Returns FEInfoBar's decision on showing the in-app purchase advert.
        return UtilsMonoSceneSingleton<FEInfoBar>.Instance.ConsiderIAPAdvert(false, "In");
    }


    public static bool IsServerDefinedLevelUnlocked(string name, int defaultSeries, AreaType defaultArea, int defaultLevel)
    {
        // Server stats named after the given name can override the series, area and level; the
        // defaults apply otherwise. The result is true only if that level exists and is unlocked.
        int seriesNum = ServerStats.GetInt(name + "Series", defaultSeries);
        int areaNum = ServerStats.GetInt(name + "Area", (int)defaultArea);
        int levelNum = ServerStats.GetInt(name + "Level", defaultLevel);

        TFLevelDefinition level = UtilsMonoSceneSingleton<TFLevelManager>.Instance.GetLevel(seriesNum, (AreaType)areaNum, levelNum);
        if (level != null && level.GetUnlocked())
        {
            return true;
        }
        return false;
    }

    #endregion

    /// <summary>
    /// Works within series 1 endless. It returns the first unlocked level that has not been played.
    /// Failing that, it picks uniformly among the unlocked levels, which have all been played at
    /// that point.
    /// </summary>
    TFLevelDefinition GetLevelToPlay()
    {
        // First find an unlocked and never played level.
        int series = 1;
        AreaType areaType = AreaType.endless;

        int maxLevels = TFLevelManager.Instance.GetNumLevels(series, areaType);
        int numUnlockedAndPlayedLevels = 0;

        int levelToPlay = -1;
        int randomLevel = -1;

        for (int i = 1; i < (maxLevels + 1); i++)
        {
            TFLevelDefinition level =  TFLevelManager.Instance.GetLevel(series, areaType, i );
            if ( level.IsUnlocked() )
            {
                if ( !level.HasLevelBeenPlayed() )
                {
                    levelToPlay = i;
                    break;
                }
                else
                {
                    // Scan to get what number level we are up to
                    numUnlockedAndPlayedLevels++;
                }
            }
        }

        if ( levelToPlay == -1 )
        {
            int levelNumber = 0;
            // We didn't find an unexplored level so find a random one
            randomLevel = UnityEngine.Random.Range(0, numUnlockedAndPlayedLevels);

            for (int i = 1; i < (maxLevels + 1); i++)
            {
                TFLevelDefinition level = TFLevelManager.Instance.GetLevel(series, areaType, i);
                if (level.IsUnlocked())
                {
                    if (levelNumber == randomLevel)
                    {
                        levelToPlay = level.LevelNumber;
                        break;
                    }
                    levelNumber++;
                }
            }
        }

        return TFLevelManager.Instance.GetLevel( 1, TFLevelManager.AreaType.endless, levelToPlay );
    }

    #region Retry Level
    public void GoToEndlessLevel(float delayInEnteringToScene = 0.0f, float delayInHidingFromScene = 0.0f)
    {
        // Selects the level, clears any consecutive run, records the level as load-triggered, and
        // then opens the loading screen with the Retry loader.
        TFLevelDefinition level = GetLevelToPlay();
        SetCurrentLevel(level.LevelSeries, level.LevelArea, level.LevelNumber);

        // Make sure all this data is cleared before we retry
        QuitConsecutiveMode();

        TFLevelConfigurable config = CurrentLevel.GetComponent<TFLevelConfigurable>();

        SetLevelInProgress(level.LevelSeries, level.LevelArea, level.LevelNumber);

        UtilsMonoSceneSingleton<FELoadingScreen>.Instance.loader = FELoadingScreen.Loaders.Retry;
        UtilsMonoSceneSingleton<FELoadingScreen>.Instance.EnsureVisible(delayInEnteringToScene, delayInHidingFromScene);
    }

    public void GoToEndlessLevelTryBike(ShopItemBike bike, float delayInEnteringToScene = 0.0f, float delayInHidingFromScene = 0.0f)
    {
        // Same sequence as GoToEndlessLevel, but it first sets the trial bike and uses the Game
        // loader.
        TFLevelDefinition level = GetLevelToPlay();
 
        SetCurrentLevel(level.LevelSeries, level.LevelArea, level.LevelNumber);

        // Make sure all this data is cleared before we retry
        QuitConsecutiveMode();

        TFLevelConfigurable config = CurrentLevel.GetComponent<TFLevelConfigurable>();

        SetLevelInProgress(level.LevelSeries, level.LevelArea, level.LevelNumber);

        UtilsMonoSceneSingleton<TFGameMgr>.Instance.SetTrialBike(bike);

        UtilsMonoSceneSingleton<FELoadingScreen>.Instance.loader = FELoadingScreen.Loaders.Game;
        UtilsMonoSceneSingleton<FELoadingScreen>.Instance.EnsureVisible(delayInEnteringToScene, delayInHidingFromScene);
    }

    public void SetRetryLevel()
    {
        // Picks and sets the endless level without loading anything.
        TFLevelDefinition level = GetLevelToPlay();
        SetCurrentLevel(level.LevelSeries, level.LevelArea, level.LevelNumber);
    }

    public bool LevelUnlocked(int level)
    {
        // True when any series 1 endless level becomes available at exactly the given player
        // level.
        int levels = GetNumLevels(1, AreaType.endless);
        for (int i = 1; i <= levels; ++i)
        {
            TFLevelDefinition def = GetLevel(1, AreaType.endless, i);
            if (def.unlockedAtPlayerLevel == level)
                return true;
        }
        return false;
    }

    public TFLevelDefinition NewLevelToPlay()
    {
        // Same rule as the first pass of GetLevelToPlay: the first unlocked level that has not
        // been played, or null when there is none.
        int levels = GetNumLevels(1, AreaType.endless);
        for (int i = 1; i <= levels; ++i)
        {
            TFLevelDefinition def = GetLevel(1, AreaType.endless, i);
            if (def.IsUnlocked() && !def.HasLevelBeenPlayed())
                return def;
        }
        return null;
    }
    #endregion
}
