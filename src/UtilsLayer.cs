/*
 * Extension that sets a layer on a transform's object and, recursively, all descendants.
 */
using UnityEngine;

public static class UtilsLayer {

	public static void MoveToLayer(this Transform root, int layer)
	{
	    root.gameObject.layer = layer;
	
	    foreach(Transform child in root) 
		{
	        MoveToLayer(child, layer);
	    }
	}
}
