/// <summary>
/// Base for collectables: the public Reset forwards its optional argument to the virtual DoReset,
/// which does nothing here and is overridden by subclasses such as EndlessCoins.
/// </summary>
public class EndlessCollectableBase : UnityEngine.MonoBehaviour
{
	private static System.Collections.Generic.SortedDictionary<EndlessCollectableBase, EndlessCollectableBase> collectables = new System.Collections.Generic.SortedDictionary<EndlessCollectableBase, EndlessCollectableBase>();

	public void 
	Reset(object timeObj = null)
	{
		DoReset(timeObj);
	}
	
	protected 
	virtual void DoReset(object timeObj = null)
	{
	}
}
