/// <summary>
/// Shows a details panel for the map group the camera is near, and fades it in and out with
/// distance. Show picks the group and refreshes the icons and name through UpdateData. It then
/// turns the camera's flat distance from the group centre into a visibility value, which the scroll
/// map adjusts. The Visibility setter scales the panel, switches the visibility object on or off,
/// chooses the stadium or multi-level layout and sets the first-level arrow. Init must run first,
/// because the setter uses the scale component that Init fetches. AutoClick triggers a level as if
/// its icon had been pressed and released.
/// </summary>
public class FELevelGroup : UtilsMonoSceneSingleton<FELevelGroup>
{
    public UnityEngine.Camera mapCamera;
    public FELevelIcon[] levelIcons;
    public FEScrollMap scrollMap;
    public UnityEngine.GameObject hideWhenRun;
    public UnityEngine.GameObject visibilityObject;
    public UnityEngine.GameObject stadiumMode;
    public UnityEngine.GameObject multipleLevels;
    public UnityEngine.GameObject dailyChallenge;
    public UnityEngine.GameObject customChallenge;
    public FEBadge customChallengeBadge;
    public CCText groupName;
    public UnityEngine.GameObject bouncingArrowLevel1;
    /// <summary>
    /// Camera distance, in world units, at which visibility reaches zero; distances above it are
    /// clamped to it.
    /// </summary>
    public float maxDist = 350.0f;
    /// <summary>
    /// Added to the group centre's z when the panel is placed, in UpdateData.
    /// </summary>
    public float zOffset = 50.0f;
    /// <summary>
    /// Starts at -1 so that the first assignment of 0 in Init differs from it and runs the whole
    /// setter instead of returning early.
    /// </summary>
    private float visibility = -1.0f;
    public float Visibility
    {
        get
        {
            return this.visibility;
        }
        set
        {
            // Show assigns this on every call, so the equality check keeps repeated calls with an
            // unchanged value from doing any work.
            if (value == this.visibility)
            {
                return;
            }
            this.visibility = value;
            // Scales x and y by visibility and keeps z at 1; a visibility of 0.5 draws the panel
            // at half size.
            this.removeScale.localScale = new UnityEngine.Vector3(this.visibility, this.visibility, 1.0f);
            bool active = this.visibility > 0.0f && base.enabled;
            // Layout, badge, arrow and data are recomputed only when the active state flips; a
            // size change alone stops here.
            if (this.visibilityObject.active == active)
            {
                return;
            }
            this.visibilityObject.SetActive(active);
            if (this.currentGroup != null)
            {
                this.stadiumMode.SetActive(this.currentGroup.singleLevel);
                this.multipleLevels.SetActive(!this.currentGroup.singleLevel);
                if (this.currentGroup.singleLevel && this.customChallengeBadge)
                {
                    // The badge number comes from the leaderboard for this group's series and
                    // area, requested with level -1.
                    DLeaderboard leaderboard = DLeaderboard.GetLeaderboard(UtilsMonoSceneSingleton<TFLevelManager>.Instance.GetLeaderboardID(this.currentGroup.series, 
                        this.currentGroup.area, 
                        -1));
                    this.customChallengeBadge.Number = leaderboard.GetBadgeValue();
                }
                // The arrow is shown only for group1 of series 1, and only while its level 2 is
                // still locked.
                if (this.currentGroup.series == 1 && this.currentGroup.area == TFLevelManager.AreaType.group1)
                {
                    this.arrowActive = !UtilsMonoSceneSingleton<TFLevelManager>.Instance.IsLevelUnLocked(this.currentGroup.series, 
                        this.currentGroup.area, 
                        2);
                }
                else
                {
                    this.arrowActive = false;
                }
            }
            // A panel that just became hidden stops here; the arrow update and the data refresh
            // only happen on becoming active.
            if (!active)
            {
                return;
            }
            if (this.bouncingArrowLevel1)
            {
                this.bouncingArrowLevel1.SetActive(this.arrowActive);
            }
            this.UpdateData();
        }
    }

    private bool showing;
    public FEMapGroup currentGroup;
    private bool arrowActive;
    private FERemoveScale removeScale;
    /// <summary>
    /// Fetches removeScale before the Visibility assignment, because the setter uses it. Since the
    /// field starts at -1, setting 0 runs the setter fully and deactivates visibilityObject.
    /// </summary>
    public override void Init()
    {
        if (this.hideWhenRun)
        {
            this.hideWhenRun.SetActiveRecursively(false);
        }
        this.removeScale = base.GetComponent<FERemoveScale>();
        this.Visibility = 0f;
    }

    public void Start()
    {
        if (this.hideWhenRun)
        {
            // Moves the hideWhenRun object onto the "hidden" layer, as well as the deactivation
            // done in Init.
            UtilsLayer.MoveToLayer(this.hideWhenRun.transform, UnityEngine.LayerMask.NameToLayer("hidden"));
        }
    }

    public void Show(FEMapGroup mapGroup)
    {
        this.Show(mapGroup, false);
    }

    /// <summary>
    /// Places the panel at the group centre, pushed along z by zOffset, fills the level icons for
    /// multi-level groups and sets the group name. It returns at once when there is no current
    /// group.
    /// </summary>
    private void UpdateData()
    {
        if (this.currentGroup == null)
        {
            return;
        }
        UnityEngine.Vector3 center = this.currentGroup.GetCenter();
        center.z += this.zOffset;
        base.transform.position = center;
        int series = this.currentGroup.series;
        TFLevelManager.AreaType area = this.currentGroup.area;
        if (!this.currentGroup.singleLevel)
        {
            TFLevelManager levelManager = UtilsMonoSceneSingleton<TFLevelManager>.Instance;
            for (int i = 0; i < this.levelIcons.Length; i++)
            {
                // Icon i shows level i + 1 of the group, so the first icon is level 1.
                TFLevelDefinition level = levelManager.GetLevel(series, area, i + 1);
                this.levelIcons[i].level = level.LevelNumber;
                this.levelIcons[i].userLevelNo = i + 1;
                this.levelIcons[i].series = level.LevelSeries;
                this.levelIcons[i].area = level.LevelArea;
                // The unlock animation is requested only while the panel is visible and a
                // completion callback is registered.
                this.levelIcons[i].UpdateStatus(this.visibility > 0.0f && FELevelIcon.UnlockAnimCompleteCallBacks != null);
            }
        }
        this.groupName.Text = UtilsMonoSceneSingleton<TFLevelManager>.Instance.GetGroupName(series, 
            area);
        // The name label is hidden for group1 and for any group that has its own areaName.
        this.groupName.gameObject.SetActive(area != TFLevelManager.AreaType.group1 && 
                                            this.currentGroup.areaName == null);
    }

    public void Show(FEMapGroup mapGroup, bool forceRefersh)
    {
        // The group is switched and reloaded only when it changes or a refresh is forced. The
        // distance-based visibility below is recomputed on every call.
        if (this.currentGroup != mapGroup || forceRefersh)
        {
            this.currentGroup = mapGroup;
            if (mapGroup && mapGroup.wholeSeries)
            {
                // A whole-series group counts as no group, so the panel hides below.
                this.currentGroup = null;
            }
            // Tests mapGroup rather than currentGroup; for a whole-series group UpdateData returns
            // at once, because currentGroup is null.
            if (mapGroup != null)
            {
                this.UpdateData();
            }
        }
        if (this.currentGroup == null)
        {
            this.Visibility = 0f;
            this.showing = false;
            return;
        }
        // Only x and y count, since z is zeroed. With maxDist 350, a distance of 175 gives 0.5,
        // and a distance of 500 is clamped to 350 and gives 0.
        UnityEngine.Vector3 offset = this.mapCamera.transform.position - this.currentGroup.GetCenter();
        offset.z = 0f;
        float distance = offset.magnitude;
        distance = UnityEngine.Mathf.Min(distance, this.maxDist);
        float groupDetailsVisibility = 1.0f - distance / this.maxDist;
        // The scroll map gets the final say on the visibility value.
        this.Visibility = this.scrollMap.GetGroupDetailsVisibility(groupDetailsVisibility);
        if (this.showing)
        {
            return;
        }
        this.showing = true;
    }

    /// <summary>
    /// Clears only the showing flag; the visibility and the panel are left as they are.
    /// </summary>
    public void Hide()
    {
        if (!this.showing)
        {
            return;
        }
        this.showing = false;
    }

    private void OnEnter()
    {
        // Calls Show on the singleton with a forced refresh, so the same group is reloaded even
        // though it has not changed.
        UtilsMonoSceneSingleton<FELevelGroup>.Instance.Show(this.currentGroup, true);
    }
    
    private void OnCreateOwnJump(UIUser user)
    {
        // Clears PlayUserChallenge before level 1 of the current group is started.
        FELevelStadium.PlayUserChallenge = null;
        UtilsMonoSceneSingleton<FELevelSelectMapScreen>.Instance.StartLevel(
            user, 
            this.currentGroup.series, 
            this.currentGroup.area, 
            1, 
            false);
    }

    /// <summary>
    /// Needs a non-null currentGroup. A single-level group starts level 1 directly. Otherwise the
    /// matching icon receives the same messages a touch would send.
    /// </summary>
    public void AutoClick(TFLevelDefinition level, bool dailyChallenge)
    {
        // Uses the first UIUser found; a null result is passed on unchanged.
        UIUser user = UnityEngine.Object.FindObjectOfType(typeof(UIUser)) as UIUser;
        UnityEngine.GameObject iconObject = null;
        if (this.currentGroup.singleLevel)
        {
            // The dailyChallenge flag matters only for single-level groups, where it clears
            // PlayUserChallenge.
            if (dailyChallenge)
            {
                FELevelStadium.PlayUserChallenge = null;
            }
            UtilsMonoSceneSingleton<FELevelSelectMapScreen>.Instance.StartLevel(user, 
                this.currentGroup.series, 
                this.currentGroup.area, 
                1, 
                false);
            return;
        }
        for (int i = 0; i < this.levelIcons.Length; i++)
        {
            // An icon matches only when its number, series and area all equal those of the level.
            if (this.levelIcons[i].level == level.LevelNumber && 
                this.levelIcons[i].series == level.LevelSeries && 
                this.levelIcons[i].area == level.LevelArea)
            {
                iconObject = this.levelIcons[i].gameObject;
                break;
            }
        }
        // If no icon matches, nothing happens.
        if (!(iconObject != null))
        {
            return;
        }
        // OnPress plays the tween and sound, and OnRelease starts the level or asks to unlock it;
        // this order matches a real touch.
        iconObject.SendMessage("OnPress", user);
        iconObject.SendMessage("OnRelease", user);
    }
}
