using UnityEngine;

/// <summary>
/// The bar showing the player's coins, coins2 and fuel, all kept in saved preferences. Spending
/// more than the player has is refused; CanWeAfford says so through FEQuestion first.
/// </summary>
public class FEInfoBar : UtilsMonoSceneSingleton<FEInfoBar>
{
	// Raised whenever coins or coins2 change.
	public static System.Action coinsChanged = null;

	public GameObject visibility;
	public CCText coinsText;
	public CCText coins2Text;
	public CCText petrolText;
	// Fuel held by full tanks; a new player starts with them full.
	public int maxPetrol = 5;
	// Cleared while the bar's buttons must not open anything.
	public bool allowPress = true;

	int restoreLayer;

	public static int GetCoins()
	{
		return TDPlayerPrefs.GetInt("Coins", 0);
	}

	public static int GetCoins2()
	{
		return TDPlayerPrefs.GetInt("Coins2", 0);
	}

	public static void AwardCoins(int coins)
	{
		SetCoins("Coins", GetCoins() + coins);
	}

	public static void AwardCoins2(int coins)
	{
		SetCoins("Coins2", GetCoins2() + coins);
	}

	static void SetCoins(string key, int coins)
	{
		TDPlayerPrefs.SetInt(key, coins);
		if (coinsChanged != null)
		{
			coinsChanged();
		}
	}

	public int Coins
	{
		get { return GetCoins(); }
	}

	public int Coins2
	{
		get { return GetCoins2(); }
	}

	public bool Visible
	{
		get { return visibility.activeSelf; }
		set { visibility.SetActive(value); }
	}

	void OnEnable()
	{
		coinsChanged += UpdateTexts;
		UpdateTexts();
	}

	void OnDisable()
	{
		coinsChanged -= UpdateTexts;
	}

	void UpdateTexts()
	{
		coinsText.Text = GetCoins().ToString();
		coins2Text.Text = GetCoins2().ToString();
		petrolText.Text = Petrol.ToString();
	}

	public bool CanWeAfford(int coins, string tag = "")
	{
		return CanWeAfford(coins <= GetCoins(), "NotEnoughCoins");
	}

	public bool CanWeAfford2(int coins2, string tag = "")
	{
		return CanWeAfford(coins2 <= GetCoins2(), "NotEnoughCoins2");
	}

	bool CanWeAfford(bool enough, string messageKey)
	{
		if (!enough)
		{
			FEQuestion.Instance.Ask(Language.Get(messageKey), Language.Get("Ok"), null, null);
		}
		return enough;
	}

	public bool SpendCoins(int coins)
	{
		return Spend("Coins", GetCoins(), coins);
	}

	public bool SpendCoins2(int coins2)
	{
		return Spend("Coins2", GetCoins2(), coins2);
	}

	static bool Spend(string key, int have, int cost)
	{
		if (cost > have)
		{
			return false;
		}
		SetCoins(key, have - cost);
		return true;
	}

	int Petrol
	{
		get { return TDPlayerPrefs.GetInt("Petrol", maxPetrol); }
		set
		{
			TDPlayerPrefs.SetInt("Petrol", value);
			UpdateTexts();
		}
	}

	public void AwardPetrol(int petrol)
	{
		Petrol += petrol;
	}

	public void FillTanks()
	{
		Petrol = maxPetrol;
	}

	public void EmptyTanks()
	{
		Petrol = 0;
	}

	/// <summary>
	/// Moves the bar to another layer (over a pop-up) until RestoreLayer.
	/// </summary>
	public void SetLayer(int layer)
	{
		restoreLayer = gameObject.layer;
		transform.MoveToLayer(layer);
	}

	public void RestoreLayer()
	{
		transform.MoveToLayer(restoreLayer);
	}

	/// <summary>
	/// The coin sponsorships on offer: a rewarded video paying coins, if one is available.
	/// </summary>
	public int NumCoinSponsorships()
	{
		return Advertising.Instance.IsV4VCAvailiable(IAPItem.AdvertLocation(IAPItem.Items.SponsorCoins), false) > 0 ? 1 : 0;
	}

	/// <summary>
	/// Leaving a place where nothing was bought may show a full-screen advert there.
	/// </summary>
	public void ConsiderAdvert(string location, bool anythingBought)
	{
		ConsiderIAPAdvert(anythingBought, location);
	}

	/// <summary>
	/// Shows the full-screen advert for the location if one is available and nothing was bought;
	/// true when it showed.
	/// </summary>
	public bool ConsiderIAPAdvert(bool anythingBought, string location)
	{
		if (anythingBought || string.IsNullOrEmpty(location) || !Advertising.Instance.IsAvailiable(Advertising.AdvertTypes.FullScreen, location))
		{
			return false;
		}
		Advertising.Instance.Show(Advertising.AdvertTypes.FullScreen, location);
		return true;
	}

	public static void ConsiderFailJumpAdvert()
	{
		Advertising.Instance.CacheFullScreen("FailJump", true);
	}
}
