/*
 * Keeps the HUD's coin and distance labels current and lets static callers show or hide it. Coins
 * arrive through an event held between Start and OnDestroy, while distance is polled each frame.
 * Show and Hide lazily find the scene's HUD first.
 */
using UnityEngine;

public class TFGameHUD : MonoBehaviour 
{
	private static TFGameHUD gameHUD = null;
	private static UtilsShowHide showHide = null;
	
	public CCText coins;
	public CCText distance;
	public int lastDist = 0;
	
	// Use this for initialization
	static void Init() 
	{
		// Runs the lookup once; later calls reuse the cached component.
		if (showHide == null)
		{
			gameHUD = UnityEngine.Object.FindObjectOfType(typeof(TFGameHUD)) as TFGameHUD;
			
			showHide = gameHUD.GetComponent<UtilsShowHide>();
		}
	}
	
	public void Start() 
	{
		FEResultsScreen.coinsPickedUpChanged += CoinsChanged;
	}
	
	public void OnDestroy() 
	{
		FEResultsScreen.coinsPickedUpChanged -= CoinsChanged;
	}
	
	private void CoinsChanged(int coins)
	{
		if (this.coins != null)
			this.coins.Text = coins.ToString();
	}
	
	private void Update()
	{
		if (distance != null)
		{
			int currDist = (int)TFJumpStats.Instance.GetCurrentDistance();
			// The cast truncates, so 12.7 and 12.2 both give 12 and skip the redraw.
			if (currDist != lastDist)
			{
				distance.Text = currDist.ToString() + "m";
				lastDist = currDist;
			}
		}
	}
	
	public static void Show()
	{
		Init();	

		showHide.Show();
	}
	
	public static void Hide()
	{
		Init();
		
		if(showHide.IsHidden)
		{
			return;
		}
		
		showHide.Hide( true );
	}
}
