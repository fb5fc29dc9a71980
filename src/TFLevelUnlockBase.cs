using UnityEngine;

/// <summary>
/// On a level's object: unlocks that level once the required level is completed. The level
/// manager checks every unlocker; one marked isSubRequirement only adds its requirement to the
/// main unlocker on the same object. An unlock with a text shows it in a question, and the
/// manager shows the next one after it is answered.
/// </summary>
public class TFLevelUnlockBase : MonoBehaviour
{
	public delegate void UnlockFinished(bool unlockNext, object userData);

	public bool isSubRequirement;
	public int requiredSeries = 1;
	public TFLevelManager.AreaType requiredArea = TFLevelManager.AreaType.group1;
	public int requiredLevel = 1;
	public string unlockText;		// language key of the message shown on unlocking; none unlocks quietly

	// An unlock message is up.
	private static bool showing = false;

	private UnlockFinished finished;

	/// <summary>
	/// True while the level is still locked and the required level is completed: it is due.
	/// </summary>
	public bool CheckLock()
	{
		return !GetComponent<TFLevelDefinition>().GetUnlocked() && TFLevelManager.Instance.IsLevelCompleted(requiredSeries, requiredArea, requiredLevel);
	}

	public bool ShowUnlock()
	{
		return !string.IsNullOrEmpty(unlockText);
	}

	public void Unlock(UnlockFinished finished, object userData)
	{
		GetComponent<TFLevelDefinition>().SetUnlocked(true);
		if (ShowUnlock())
		{
			showing = true;
			this.finished = finished;
			FEQuestion.Instance.Ask(Language.Get(unlockText), Language.Get("Ok"), Answered, userData);
		}
		else if (finished != null)
		{
			finished(true, userData);
		}
	}

	void Answered(int answer, object userData)
	{
		showing = false;
		finished(true, userData);
	}

	/// <summary>
	/// The reward hint keeps away from an unlock message.
	/// </summary>
	public static bool CanShowRewardHint()
	{
		return !showing;
	}
}
