/*
 * Drives a paged tutorial pop-up for the endless mode. Display resets the page to 0 and shows the
 * pop-up, and the back and next handlers step pageNumber through screenOrder. They toggle the
 * buttons so that back is hidden on the first page and okay replaces next on the last. Each page
 * change calls StartPageAnimation, which activates the PlayMaker FSM that animates that page and
 * deactivates the others. On close, OnHide starts an endless level if the tutorial was opened from
 * the main menu, asking to buy a bike first when none is current, and then disables the scene.
 */
using UnityEngine;
using HutongGames.PlayMaker;

public class FETutorialEndless : UtilsMonoSceneSingleton<FETutorialEndless> {
	public UtilsScene scene;
	public GameObject backBtn;
	public GameObject nextBtn;
	public GameObject okayBtn;
	public GameObject riderObject;
	public PlayMakerFSM slamFsm;
	public PlayMakerFSM rotateFsm;
	public PlayMakerFSM rotateBtnsFsm;
	public PlayMakerFSM stuntFsm;
	public ParticleSystem fallingParticles;
	
	public enum Screens
	{
		Slam,
		Boost,
		Rotate,
		RotateBtn,
		Stunt,
		Crowd,
	}
	
	bool shownFromMainMenu = false;
	public float popUpHeight = 1350;
	/// <summary>
	/// Pages follow this array, and pageNumber indexes into it, so reordering or shortening it in
	/// the inspector changes the tutorial without code changes.
	/// </summary>
	public Screens[] screenOrder = { Screens.Slam, Screens.Boost, Screens.Rotate, Screens.RotateBtn, Screens.Stunt, Screens.Crowd };
	int pageNumber;
	private PlayMakerFSM riderFSM;
	
	void Start() {
		riderFSM = riderObject.GetComponent<PlayMakerFSM>();
	}
	
	// Use this for initialization
	public override void Init(){
		
	}
	
	public void Display(bool fromMainMenu){
		// renable anything enabled
		scene.RenableRecursivelyDisabledGameObjects();
		
		shownFromMainMenu = fromMainMenu;
		UtilsMonoSceneSingleton<FEPopUp>.Instance.Show(popUpHeight, gameObject, null, null);
		
		pageNumber = 0;
		StartPageAnimation(pageNumber);
		
		backBtn.SetActive(false);
		okayBtn.SetActive(false);
		nextBtn.SetActive(true);
	}
	
	private void OnBack(){
		PrevPage();
	}
	
	private void OnNext() {
		NextPage();
	}
	
	private void OnFinished(){
		UtilsMonoSceneSingleton<FEPopUp>.Instance.Hide(OnHide, null);
	}
	
	private void OnHide(object userData) {
		if(shownFromMainMenu){
			if(UtilsMonoSceneSingleton<TFBikeManager>.Instance.CurrentBike != null){
				StartLevel(null);
			}else{
				// StartLevel takes an object so that it fits the callback signature
				// AskToBuyFirstBike expects.
				FEShop.AskToBuyFirstBike(StartLevel);
			}	
		}
		// Runs whether or not a level starts, so the tutorial scene stays disabled until the next
		// Display.
		scene.RecursivelyDisable();
	}
	
	public void StartLevel(object userData)
	{
		TFLevelManager levelManager = UtilsMonoSceneSingleton<TFLevelManager>.Instance;
		levelManager.GoToEndlessLevel(0.0f, 0.0f);
	}
	
	void NextPage()
	{
		// Does nothing on the last page, so repeated presses cannot run past the end of the array.
		if(pageNumber < screenOrder.Length - 1)
		{
			// Leaving page 0 is the only time the back button needs to appear.
			if(pageNumber == 0)
			{
				backBtn.SetActive(true);
			}
			
			pageNumber++;
			
			// On reaching the last page, okay replaces next; with six screens this happens when
			// moving from page 4 to page 5.
			if(pageNumber == screenOrder.Length - 1)
			{
				okayBtn.SetActive(true);
				nextBtn.SetActive(false);
			}
			
			StartPageAnimation(pageNumber);
		}
	}
	
	void PrevPage()
	{
		if(pageNumber > 0)
		{
			// Leaving the last page undoes the okay and next swap before the index moves.
			if(pageNumber == screenOrder.Length - 1)
			{
				okayBtn.SetActive(false);
				nextBtn.SetActive(true);
			}
			
			pageNumber--;
			
			if(pageNumber == 0)
			{
				backBtn.SetActive(false);
			}
			
			StartPageAnimation(pageNumber);
		}
	}
	
	void StartPageAnimation(int pageNum)
	{
		// play tutorial animation
		if(fallingParticles)
		{
			fallingParticles.Stop();
			fallingParticles.Clear();
			fallingParticles.gameObject.SetActive(false);
		}
		switch(screenOrder[pageNum])
		{
			case Screens.Slam:
			slamFsm.gameObject.SetActive(true);
			// Slam and Boost share one FSM, and this bool selects which variant plays when the
			// tutorial event is sent.
			slamFsm.FsmVariables.GetFsmBool("showBoostTutorial").Value = false;
			slamFsm.SendEvent ("GameMgrshowTutorial");
			
			// rotateFsm and stuntFsm are null-checked throughout, while slamFsm and rotateBtnsFsm
			// are used without checks and must be assigned.
			if(rotateFsm)
			rotateFsm.gameObject.SetActive(false);
			
			rotateBtnsFsm.gameObject.SetActive(false);
			
			if(stuntFsm)
			stuntFsm.gameObject.SetActive(false);
			
			break;
			
			case Screens.Boost:
			slamFsm.gameObject.SetActive(true);
			slamFsm.FsmVariables.GetFsmBool("showBoostTutorial").Value = true;
			slamFsm.SendEvent ("GameMgrshowTutorial");
			
			if(rotateFsm)
			rotateFsm.gameObject.SetActive(false);
			
			rotateBtnsFsm.gameObject.SetActive(false);
			
			if(stuntFsm)
			stuntFsm.gameObject.SetActive(false);
			
			break;
			
			case Screens.Rotate:
			slamFsm.gameObject.SetActive(false);
			
			if(rotateFsm)
			{
				rotateFsm.gameObject.SetActive(true);
				rotateFsm.SendEvent ("GameMgrshowTutorial");
			}
			
			rotateBtnsFsm.gameObject.SetActive(false);
			
			if(stuntFsm)
			stuntFsm.gameObject.SetActive(false);
			
			break;
			
			case Screens.RotateBtn:
			slamFsm.gameObject.SetActive(false);
			
			if(rotateFsm)
			rotateFsm.gameObject.SetActive(false);
			
			rotateBtnsFsm.gameObject.SetActive(true);
			if(rotateFsm)
			{
				rotateFsm.SendEvent ("GameMgrshowTutorial");
			}
			
			if(stuntFsm)
			stuntFsm.gameObject.SetActive(false);
			break;
			
			// The crowd page keeps the stunt animation and adds the falling particles.
			case Screens.Stunt:
			case Screens.Crowd:
			slamFsm.gameObject.SetActive(false);
			
			if(rotateFsm)
			rotateFsm.gameObject.SetActive(false);
			
			rotateBtnsFsm.gameObject.SetActive(false);
			
			if(stuntFsm)
			{
				stuntFsm.gameObject.SetActive(true);
				stuntFsm.SendEvent ("GameMgrshowTutorial");
			}
			
			if(screenOrder[pageNum] == Screens.Crowd && fallingParticles)
			{
				fallingParticles.gameObject.SetActive(true);
				fallingParticles.Play();
			}
			break;
		}
	}
}
