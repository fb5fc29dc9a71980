/// <summary>
/// While enabled, listens for TFGameMgr.ResetLevelEvent. On it, calls Reset with no argument on
/// each direct child that has an EndlessCollectableBase, so coins reappear at full scale at once.
/// Deeper descendants are not visited.
/// </summary>
public class EndlessCollectables : UnityEngine.MonoBehaviour
{
  void
	OnEnable()
	{
		TFGameMgr.ResetLevelEvent += ResetCollectables;
	}
	
	void
	OnDisable()
	{
		TFGameMgr.ResetLevelEvent -= ResetCollectables;
	}
	
	public void
	ResetCollectables()
	{
		foreach(UnityEngine.Transform child in transform)
		{
            EndlessCollectableBase collectable = child.GetComponent<EndlessCollectableBase>();
			if (collectable != null)
			{
				collectable.Reset();
			}
		}
	}
}
