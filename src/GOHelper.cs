using UnityEngine;

public class GOHelper  {
    
    /// <summary>
    /// Finds a game object in a single call. Pass root to
    /// navigate from top level, or omit to navigate from hierarchy root.
    /// </summary>
    public static GameObject Find(params string[] path)
    {
        return Find(null,path);
    }
    
    /// <summary>
    /// Without a root, the first segment is searched scene-wide. Later segments are looked up under
    /// the previous object. A null at any step returns null, and an empty path returns root.
    /// </summary>
    public static GameObject Find(GameObject root, params string[] path)
    {
        GameObject curObj = root;
        foreach(string node in path)
        {
            if (curObj == null){
                curObj = GameObject.Find(node);
            }else{
                Transform child = curObj.transform.Find(node);
                curObj = child != null ? child.gameObject : null;
            }
            if (curObj==null)
                return null;
        }
        return curObj;
    }
}
