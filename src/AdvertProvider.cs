/*
 * Base class for ad providers. It declares availability checks and show calls for full-screen,
 * more-apps, offer-wall and V4VC adverts, with defaults that report nothing available and show
 * nothing. The generic IsAvailiable and Show dispatch on the advert type to the per-type virtual
 * methods, so a subclass can override either level. SortValue combines a fixed priority with a
 * usage counter that SetLastUsed advances, which gives an ordering value across providers.
 */
using UnityEngine;

/// <summary>
/// This is the base class for the advertising providers that Advertising uses
/// </summary>
public abstract class AdvertProvider : MonoBehaviour
{
    //not virtual to avoid polymorphism, simpyl used for sorting
    public int priority = 0;
    /// <summary>
    /// Forms the low 16 bits of SortValue; a lower value means the provider was used longer ago.
    /// </summary>
    public int lastUsed = 0;
    /// <summary>
    /// Static, so all providers share it and lastUsed values order uses across every provider.
    /// </summary>
    static int usedCount = 0;
    public abstract int idBit();
    public abstract string Name();

    public virtual bool IsAvailiableFullScreen(string location) 
    { 
        return false; 
    }

    public int SortValue
    {
        get
        {
            // Priority dominates. Priority 2 with lastUsed 5 gives 131077, which exceeds any
            // priority-1 value (at most 131071).
            return (priority << 16) + lastUsed;
        }
    }

    public void SetLastUsed()
    {
        // Masking to 16 bits keeps lastUsed out of the priority bits; after 65536 uses the stored
        // value wraps back to 0.
        lastUsed = (usedCount++) & 0xffff;
    }

    public virtual void ShowFullScreen(string location)
    {
    }

    public virtual Advertising.States IsShowing()
    {
        return Advertising.States.None;
    }

    public virtual bool MoreAppsAvailiable(string location) 
    { 
        return false; 
    }

    public virtual void ShowMoreApps(string location)
    {
    }

    public virtual void TryClose()
    {
    }

    public virtual bool IsASync() 
    { 
        return false; 
    }
	
	public virtual bool HasPayPerView()
	{
		return false;
	}

    public virtual bool OfferWallAvailiable(string location) { return false; }
    public virtual void ShowOfferWall(string location) { }

    /// <summary>
    /// These overloads pass expectedReward 0, which the virtual versions treat as accepting any
    /// reward amount.
    /// </summary>
    public int IsV4VCAvailiable(string location, bool alsoTryNonV4VC) { return IsV4VCAvailiable(location, alsoTryNonV4VC, 0); }
    public void ShowV4VC(string location, bool alsoTryNonV4VC, Advertising.V4VCCallBack callback, object userData) { ShowV4VC(location, alsoTryNonV4VC, 0, callback, userData); }

    public virtual int IsV4VCAvailiable(string location, bool alsoTryNonV4VC, int expectedReward)
    {
        return 0;
    }

    public virtual void CheckForCurrency() { }
    /// <summary>
    /// The default reports failure through the callback at once.
    /// </summary>
    public virtual void ShowV4VC(string location, bool alsoTryNonV4VC, int expectedReward, Advertising.V4VCCallBack callback, object userData)
    {
        if (callback != null)
        {
            callback(userData, false);
        }
    }
	
    /// <summary>
    /// Null or empty locations become "Default", so providers can use the location as a lookup key.
    /// </summary>
    protected void EnsureLocationValid(ref string location)
    {
        if (location == null || location.Length == 0)
        {
            location = "Default";
        }
    }

    public virtual bool IsAvailiable(Advertising.AdvertTypes type, string location)
    {
        switch (type)
        {
            case Advertising.AdvertTypes.FullScreen: return IsAvailiableFullScreen(location);
            case Advertising.AdvertTypes.MoreApps: return MoreAppsAvailiable(location);
            case Advertising.AdvertTypes.OfferWall: return OfferWallAvailiable(location);
            // V4VC has its own reward-aware methods; this case logs an error and then falls
            // through to return false.
            case Advertising.AdvertTypes.V4VC: Debug.LogError("IsAvailiable does not support AdvertTypes.V4VC yet use IsV4VCAvailiable instead"); break;
        }

        return false;
    }

    public virtual void Show(Advertising.AdvertTypes type, string location)
    {
        switch (type)
        {
            case Advertising.AdvertTypes.FullScreen: ShowFullScreen(location); break;
            case Advertising.AdvertTypes.MoreApps: ShowMoreApps(location); break;
            case Advertising.AdvertTypes.OfferWall: ShowOfferWall(location); break;
            case Advertising.AdvertTypes.V4VC: Debug.LogError("Show does not support AdvertTypes.V4VC yet use ShowV4VC instead"); break;
        }
    }

    public virtual bool GetPauseTransition()
    {
        return false;
    }
}
