using UnityEngine;

/// <summary>
/// The rider on the bike. The rider's body parts (TFTriggers) report what they hit; the first hit
/// of a run is logged and ends the checking until the level is reset.
/// </summary>
public class TFRider : MonoBehaviour
{
	bool checkingForCollision = true;

	void OnEnable()
	{
		TFGameMgr.ResetLevelEvent += ResetLevel;
	}

	void OnDisable()
	{
		TFGameMgr.ResetLevelEvent -= ResetLevel;
	}

	void ResetLevel()
	{
		checkingForCollision = true;
	}

	public bool GetCheckingForCollision()
	{
		return checkingForCollision;
	}

	public void CollisionTriggered(string bodyPart, GameObject other)
	{
		checkingForCollision = false;
		Debug.Log("Rider's " + bodyPart + " hit " + other.name);
	}
}
