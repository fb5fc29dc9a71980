public class DebugListPlayMakers : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// On release, logs every PlayMaker FSM in the scene with its full hierarchy path and enabled
	/// state.
	/// </summary>
	void 
	OnRelease(UIUser user)
	{
		UnityEngine.Object[] trans = UnityEngine.Object.FindSceneObjectsOfType(typeof(PlayMakerFSM));
		
		foreach (UnityEngine.Object t in trans)
		{
			PlayMakerFSM fsm = t as PlayMakerFSM;
			
			string path = DebugListPlayMakers.GetGameObjectPath(fsm.gameObject) + "/" + fsm.FsmName;
			
			UnityEngine.Debug.Log("FSM: " + path + " enabled=" + fsm.enabled);
		}	
	}
	
	/// <summary>
	/// Walks up to the root and prepends each name, giving a path like "/Root/Child/Leaf".
	/// </summary>
	public static string 
	GetGameObjectPath(UnityEngine.GameObject obj) 
	{
		string path = "/" + obj.name;
		while (obj.transform.parent != null) 
		{
			obj = obj.transform.parent.gameObject;
			path = "/" + obj.name + path;
		}
		return path;
	}
}
