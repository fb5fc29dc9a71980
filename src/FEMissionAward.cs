/*
 * Runs a slot-machine style award pop-up in which bit i of each mask stands for buttons[i]. Update
 * keeps cycling the award on every button still set in changingMask until OnPressAward stops it.
 * Releasing an enabled button grants its award; when the button has a claimed object, Hidden and
 * ClaimShown swap the icon for it through chained tweens. Once nothing is left to claim, exitTime
 * counts one second, the pop-up hides, and HideComplete disables the component and runs the
 * callback. Award values 0 to 3 are power-ups, the next cashAmounts.Length values are coin
 * amounts, and the last value is one Coins2.
 */
using UnityEngine;

public class FEMissionAward : MonoBehaviour
{
	public delegate void AwardCompleteCallback();

	/// <summary>
	/// Each property setter recomputes every object's visibility, so availability and hidden state
	/// can be set in either order.
	/// </summary>
	[System.Serializable]
	public class Button
	{
		public CCText multiplierText;
		public TDQStretch icon;
		public GameObject notAvailiable;
		public GameObject availableGlow;
		public PulsingScale pulsingScale;
		public BoxCollider button;
		public GameObject claimed;
		public GameObject hideSlot;
		[HideInInspector]
		public AbstractGoTween tween;
	
		bool avail = false;
		public bool availiable
		{
			get
			{
				return avail;
			}
			set
			{
				avail = value;
				UpdateVisibilities();
			}
		}
	
		bool hidden = false;
		public bool hideContents
		{
			get
			{
				return hidden;
			}
			set
			{
				hidden = value;
				UpdateVisibilities();
			}
		}
	
		void UpdateVisibilities()
		{
			if (hideSlot)
			{
				// The slot backing shows when the button is available or already claimed. The
				// collider accepts taps only when the button is available and not hidden.
				hideSlot.SetActive(avail || hidden);
			}
	
			if (notAvailiable)
			{
				notAvailiable.gameObject.SetActive(!avail);
			}
	
			if (availableGlow)
			{
				availableGlow.gameObject.SetActive(avail);
			}
			
			if (pulsingScale)
			{
				pulsingScale.enabled = avail;
			}
			
			multiplierText.gameObject.SetActive(!hidden);
			icon.gameObject.SetActive(!hidden);
			
			button.enabled = avail && !hidden;
			button.gameObject.SetActive(!hidden);
	
			if (claimed)
			{
				claimed.SetActive(hidden);
			}
		}
	}

	// Number of power up types that can be awarded
	const int numPowerUpTypes = 4;

	public Button[] buttons;
	public CCText message;
	public CCText message2;
	/// <summary>
	/// Bits of the buttons still spinning. Show limits it to available buttons, and OnPressAward
	/// clears bits as buttons are stopped.
	/// </summary>
	public int changingMask;
	public int avaliablemask;
	public Vector3 defaultClaimedScale = new Vector3(300.0f, 300.0f, 1);

	public float popUpHeight = 1042f;
	public float speed = 0.1f;
	public TDBitmap coinBitmap;
	public TDBitmap cashBitmap;
	/// <summary>
	/// Each entry adds one coin award. With the default single entry there are six awards: four
	/// power-ups, one 100-coin award and the Coins2 award.
	/// </summary>
	public int[] cashAmounts = new int[]{100};
	
	int numAwards;
	AwardCompleteCallback callback;
	int[] award = new int[3];
	float lastTime;
	public Transform center;	// Moves the buttons while they hide ..
	public GameObject stars;
	float exitTime;
	AudioObject changeAudio;
	private int minMultiplier = 1;
	
	void Awake()
	{
		// Disabled so Update does nothing until Show enables it. HideComplete disables it again.
		enabled = false;
	}
	
	void Start()
	{
		for (int i = 0; i < buttons.Length; ++i)
		{
			award[i] = Random.Range(0, numAwards);
		}
			
		// When all the awards have been loaded - change all the bitmaps
		UtilsScene.CallWhenLoaded("AllLoaded", CompleteStart);
		exitTime = 0;
	}
	
	void CompleteStart(object userData)
	{
		for (int i = 0; i < buttons.Length; ++i)
		{
			ChangeAward(i);
		}
	}
	
	public void Show(AwardCompleteCallback callback,
	                 int changingmask,
	                 int avaliablemask,
	                 string message,
	                 string message2,
	                 int minMultiplier,
	                 bool showStars = true)
	{
		if (!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}

		// The last ones are coins and cash
		numAwards = numPowerUpTypes + cashAmounts.Length + 1;

		this.minMultiplier = minMultiplier;
		this.message.Text = message;
		if (this.message2 != null)
		{
			this.message2.Text = message2;
		}
		this.callback = callback;
		enabled = true;
		
		// A button spins only if it is both changing and available. Buttons outside changingmask
		// get hideContents set, so they show as claimed.
		changingMask = changingmask & avaliablemask;
		this.avaliablemask = avaliablemask;

		int lastAvaliable = 0;
		for (int i = 0; i < buttons.Length; ++i)
		{
			buttons[i].availiable = ((avaliablemask & (1 << i)) != 0);
			if (buttons[i].availiable)
			{
				lastAvaliable = i;
			}
			buttons[i].hideContents = ((changingmask & (1 << i)) == 0);
			
			// Reset Claimed Scale for next run
			if (buttons[i].claimed)
			{
				buttons[i].claimed.transform.localScale = defaultClaimedScale;
			}
			
			ChangeAward(i);
		}

		// Center so that the ones that hide go into the center position
		if (buttons[0].hideSlot && center)
		{
			// The row shifts by half a slot for each unused trailing slot. With slot spacing d,
			// lastAvaliable 2 gives 0, 1 gives d/2 and 0 gives d.
			float distnace = buttons[1].hideSlot.transform.localPosition.x - buttons[0].hideSlot.transform.localPosition.x;
			center.localPosition = new Vector3(distnace * (2 - lastAvaliable) * 0.5f, center.localPosition.y, center.localPosition.z);
		}
		
		UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayMusic("HitRamp", true);
		UtilsMonoSceneSingleton<FEPopUp>.Instance.Show(popUpHeight, gameObject);
		
		if (stars)
		{
			stars.SetActive(showStars);
		}
		
		exitTime = 0;

		// Play the award audio
		if (changingMask != 0)
		{
			bool playspinaudio = false;
			for (int powerUpIndex = 0; powerUpIndex < numPowerUpTypes; ++powerUpIndex)
			{
				if (!UtilsMonoSceneSingleton<TFPowerUpManager>.Instance.GetIsPowerUpLocked((TFPowerUpBase.powerUpType)powerUpIndex))
				{
					playspinaudio = true;
					break;
				}
			}
			// The spin sound plays when some power-up is unlocked or cashAmounts has more than one
			// entry. Otherwise the reel can only land on the coin and Coins2 awards.
			if (playspinaudio || numAwards > (numPowerUpTypes + 1))
			{
				// To avoid doubling up with the coin noise
				changeAudio = UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlayFESound("RandomBonus");
			}
		}
	}
	
	void ChangeAward(int index)
	{
		// Records the spin time that Update compares against speed.
		lastTime = Time.realtimeSinceStartup;
		
		// Cycle through some
		int numJumps = Random.Range(1, 8);
		// Advances 1 to 7 steps, each to the next award modulo numAwards, skipping locked
		// power-ups. The final award is accepted only when Random.Range(1, 100), which yields 1 to
		// 99, is below the server chance; the default 25 accepts 24 of 99 draws.
		for (int i = 0; i < numJumps; ++i)
		{
			do
			{
				award[index]++;
				award[index] = award[index] % numAwards;
				if (award[index] < numPowerUpTypes)
				{
					TFPowerUpBase.powerUpType type = (TFPowerUpBase.powerUpType)award[index];
					if (UtilsMonoSceneSingleton<TFPowerUpManager>.Instance.GetIsPowerUpLocked(type))
					{
						// Run it again
						continue;
					}
					// Else reward it
					break;
				}
				else if (award[index] >= (numPowerUpTypes + cashAmounts.Length))
				{
					// do a random so it doesn't come up every time
					if (Random.Range(1, 100) < ServerStats.GetInt("Coins2RewardChance", 25))
					{
						// reward it
						break;
					}
					// Else try again
				}
				else
				{
					// Reward it its a coin
					break;
				}
			} while(true);
		}
		// Got the next item
		
		if (award[index] < numPowerUpTypes)
		{
			TFPowerUpBase.powerUpType type = (TFPowerUpBase.powerUpType)award[index];
			buttons[index].icon.Bitmap = UtilsMonoSceneSingleton<TFPowerUpManager>.Instance.GetBitmap(type);
			buttons[index].multiplierText.Text = GetRewardNum(index).ToString();
		}
		else if (award[index] < (numPowerUpTypes + cashAmounts.Length))
		{
			// Its a coin reward
			buttons[index].icon.Bitmap = coinBitmap;
			// The coin amount is the multiplier times the chosen cashAmounts entry. Example:
			// button 2 with entry 100 shows 200.
			buttons[index].multiplierText.Text = (GetRewardNum(index) * cashAmounts[award[index] - numPowerUpTypes]).ToString();
		}
		else
		{
			// Cash reward
			buttons[index].icon.Bitmap = cashBitmap;
			buttons[index].multiplierText.Text = "1";
		}
	}
	
	/// <summary>
	/// The multiplier depends on the button's position, not the award: index 0 or 1 gives 1, and 2
	/// or above gives 2.
	/// </summary>
	int GetRewardNum(int index)
	{
		// if its 0 or less set to 1
		if (index <= 0)
		{
			index = 1;
		}
		
		// if its 3 or greater set to 2
		if (index > 2)
		{
			index = 2;
		}
		
		return index;
	}
	
	void Update()
	{
		
		// Uses realtimeSinceStartup, which ignores Time.timeScale, so spinning continues even when
		// game time is scaled to zero.
		if (changingMask != 0 && Time.realtimeSinceStartup - lastTime > speed)
		{
			for (int i = 0; i < buttons.Length; ++i)
			{
				if ((changingMask & (1 << i)) != 0)
				{
					ChangeAward(i);
				}
			}
		}
		
		if (exitTime != 0)
		{
			// exitTime acts as a state: 0 is idle, a small positive value starts the count, and
			// 10000 marks that Hide was already requested, so Hide is called only once.
			exitTime += Time.deltaTime;
			// Hate this static timer stuff - but will do for now
			if (exitTime > 1.0f && exitTime < 10000f)
			{
				exitTime = 10000.0f;
				UtilsMonoSceneSingleton<FEPopUp>.Instance.Hide(HideComplete);
			}
		}
	}
	
	// Press a box - we don't know who pressed it so have to work it out the hard way
	// from the button arrays
	void OnPressAward(UIUser user)
	{
		for (int i = 0; i < buttons.Length; ++i)
		{
			if (user.Pressed == buttons[i].button.gameObject)
			{
				// Stopping a button clears its bit. The spin sound stops once no button is still
				// spinning.
				changingMask = changingMask & (~(1 << (i & 31)));
				if (changingMask == 0 && changeAudio != null && changeAudio.IsPlaying())
				{
					changeAudio.Stop();
					changeAudio = null;
				}
				break;
			}
		}
	}
	
	void Hidden(AbstractGoTween tween)
	{
		for (int i = 0; i < buttons.Length; ++i)
		{
			if (buttons[i].tween == tween)
			{
				buttons[i].claimed.transform.localScale = Vector3.zero;
				buttons[i].hideContents = true;
				buttons[i].tween = Go.to(buttons[i].claimed.transform, 0.5f, new GoTweenConfig()
					.scale(defaultClaimedScale, false)
					.setEaseType(GoEaseType.BackOut)
					.onComplete(ClaimShown));
				break;
			}
		}
	}
	
	void ClaimShown(AbstractGoTween tween)
	{
		int remainingClaimedButtonsShowing = 0;
		for (int i = 0; i < buttons.Length; ++i)
		{
			if (buttons[i].tween == tween)
			{
				buttons[i].tween = null;
			}
			
			if (!buttons[i].hideContents && buttons[i].availiable && buttons[i].tween == null)
			{
				remainingClaimedButtonsShowing++;
			}
		}
		
		if (remainingClaimedButtonsShowing == 0 && exitTime == 0)
		{
			exitTime = 0.001f;
		}
	}

	// Press a box - we don't know who pressed it so have to work it out the hard way
	// from the button arrays
	void OnReleaseAward(UIUser user)
	{
		int buttonIndex = 0;
		for (int i = 0; i < buttons.Length; ++i)
		{
			if (user.Pressed == buttons[i].button.gameObject)
			{
				buttonIndex = i;
				break;
			}
		}
		// Disabling the collider first means each button can be claimed only once.
		if (buttons[buttonIndex].button.enabled)
		{
			buttons[buttonIndex].button.enabled = false;
			buttons[buttonIndex].pulsingScale.enabled = false;
			
			if (award[buttonIndex] < numPowerUpTypes)
			{
				TFPowerUpBase.powerUpType type = (TFPowerUpBase.powerUpType)award[buttonIndex];
				UtilsMonoSceneSingleton<TFPowerUpManager>.Instance.RewardPowerUps(type, GetRewardNum(buttonIndex));
			}
			else if (award[buttonIndex] < (numPowerUpTypes + cashAmounts.Length))
			{
				FEInfoBar.AwardCoins(GetRewardNum(buttonIndex) * cashAmounts[award[buttonIndex] - numPowerUpTypes]);
			}
			else
			{
				// Cash reward
				FEInfoBar.AwardCoins2(1);
			}
			
			if (buttons[buttonIndex].claimed)
			{
				// The pulsing icon shrinks after 0.5 s. Hidden then pops the claimed marker in,
				// and ClaimShown starts the exit once no available button remains unclaimed.
				buttons[buttonIndex].tween = Go.to(buttons[buttonIndex].pulsingScale.transform, 0.5f, new GoTweenConfig()
					.scale(Vector3.zero, false)
					.setEaseType(GoEaseType.BackIn)
					.onComplete(Hidden).setDelay(0.5f));
			}
			else
			{
				// Without a claimed marker, the exit starts as soon as no available button is
				// still spinning.
				if ((changingMask & avaliablemask) == 0 && exitTime == 0)
				{
					exitTime = 0.001f;
				}
			}
		}
	}
	
	/// <summary>
	/// Runs once FEPopUp has finished hiding.
	/// </summary>
	void HideComplete(object userData)
	{
		enabled = false;
		if (callback != null)
		{
			callback();
		}
	}
}
