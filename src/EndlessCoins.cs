/// <summary>
/// A spinning coin collectable. Update spins rotateMe about Y, and the first trigger contact from
/// an object on layer 30 speeds up the spin, tweens the scale to zero, plays a sound, tells the
/// results screen and raises the static CoinCollectedEvent. DoReset, reached through the base
/// Reset, restores the spin speed, a stored start position if one was set and the scale, and
/// re-arms the trigger.
/// </summary>
public class EndlessCoins : EndlessCollectableBase
{
	private const float tweenToBikeTime = 1;
	
	public delegate void CoinCollected();
	/// <summary>
	/// One static event is shared by every coin; it is null-checked before being raised.
	/// </summary>
	public static CoinCollected CoinCollectedEvent = null;
	
	private bool triggered = false;
	
	private bool movingToBike = false;
	private UnityEngine.GameObject bike;
	private float tweenToBikeTimeRemaining;
	private UnityEngine.Vector3 moveVelocity;
	private UnityEngine.Vector3 startPosition;
	private bool startPositionSet = false;

	// rotation
	public UnityEngine.Transform rotateMe;
	/// <summary>
	/// Spin rate in degrees per second: 200 while idle, 600 after pickup.
	/// </summary>
	private float speed = 200.0f;
	
	private void 
	Start()
	{
		bike = UtilsMonoSceneSingleton<TFGameMgr>.Instance.GetSteveCenter();
		movingToBike = false;
		startPositionSet = false;
	}

	/// <summary>
	/// The angle comes from absolute time rather than being accumulated, so a change of speed jumps
	/// it; at 10 s, 200 gives 2000° and 600 gives 6000°.
	/// </summary>
	private void 
	Update()
	{
		// rotation
		rotateMe.localEulerAngles = new UnityEngine.Vector3 ( 0, UnityEngine.Time.time * speed, 0);
	}
	
	protected 
	override void DoReset(object timeObj = null)
	{
		speed = 200f;
		if (startPositionSet)
		{
			transform.position = startPosition;
			startPositionSet = false;
		}
		
		if (timeObj == null)
		{
			transform.localScale = UnityEngine.Vector3.one;
		}
		else
		{
			transform.localScale = UnityEngine.Vector3.zero;
			// The argument is unboxed, so callers must pass a boxed float; a boxed int or double
			// would throw InvalidCastException.
			float delay = (float)timeObj;
			if (delay > 0)
			{
				// Grows back over half the delay; for example, a delay of 1 grows over 0.5 s with
				// BackIn easing.
				Go.to( transform, delay / 2, new GoTweenConfig().scale( UnityEngine.Vector3.one ).setEaseType( GoEaseType.BackIn ) );
			}
			else
			{
				transform.localScale = UnityEngine.Vector3.one;
			}
		}
		
		triggered = false;
		
		movingToBike = false;
	}
	
	private void
	OnTriggerEnter2D(UnityEngine.Collider2D other)
	{
		Trigger(other.gameObject.layer);
	}
	
	private void
	OnTriggerEnter(UnityEngine.Collider other)
	{
		Trigger(other.gameObject.layer);
	}
	
	private void
	Trigger(int layer)
	{
		// The triggered flag makes pickup happen once per reset, and only for layer 30.
		if (triggered == false && layer == 30) // player layer
		{
			speed = 600.0f;
			Go.to( transform, 0.25f, new GoTweenConfig().scale( UnityEngine.Vector3.zero ).setEaseType( GoEaseType.BackIn ) );
			UtilsMonoSceneSingleton<TFSoundMgr>.Instance.PlaySound("CoinAccent", transform, true, 1.0f, 1.0f);
			UtilsMonoSceneSingleton<FEResultsScreen>.Instance.CoinPickedUp();
			if (CoinCollectedEvent != null)
			{
				CoinCollectedEvent();
			}
			
			triggered = true;
			
			movingToBike = false;
		}
	}
}
