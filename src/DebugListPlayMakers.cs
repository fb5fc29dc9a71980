/// <summary>
/// On release by a UIUser, logs every PlayMakerFSM found in the scene with its hierarchy path, its
/// FSM name and whether it is enabled.
/// </summary>
public class DebugListPlayMakers : UnityEngine.MonoBehaviour
{
	void 
	OnRelease(UIUser user)
	{
		UnityEngine.Object[] fsms = UnityEngine.Object.FindSceneObjectsOfType(typeof(PlayMakerFSM));
		
		foreach (UnityEngine.Object t in fsms)
		{
			PlayMakerFSM fsm = t as PlayMakerFSM;
			
			string path = DebugListPlayMakers.GetGameObjectPath(fsm.gameObject) + "/" + fsm.FsmName;
			
			UnityEngine.Debug.Log("FSM: " + path + " enabled=" + fsm.enabled);
		}	
	}
	
	/// <summary>
	/// Walks up the parents and prepends each name, so a root "A" with child "B" gives "/A/B".
	/// </summary>
	public static string 
	GetGameObjectPath(UnityEngine.GameObject go) 
	{
		string path = "/" + go.name;
		while (go.transform.parent != null) 
		{
			go = go.transform.parent.gameObject;
			path = "/" + go.name + path;
		}
		return path;
	}
}
