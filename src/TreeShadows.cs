/*
 * Attaches shadow copies to tree transforms: index 0 of treeShadowObjects is the default template
 * and index 1 the one for trees whose name contains "Palm". Start hides the templates,
 * PlaceTreeShadows clones one under each childless tree, and ClearTreeShadows destroys all tree
 * children.
 */
using UnityEngine;

public class TreeShadows : MonoBehaviour
{
	public Transform[] treeTransforms;
	public GameObject[] treeShadowObjects;
	// Use this for initialization
	void Start ()
	{
		foreach (GameObject shadowObject in treeShadowObjects) {
			shadowObject.SetActive(false);
		}
	}

	public void PlaceTreeShadows() {
		foreach (Transform treeTransform in treeTransforms) {
			// Skipping trees that already have children keeps repeated calls from stacking
			// shadows.
			if (treeTransform.childCount == 0) {
				if (treeTransform.name.Contains("Palm")) {
					if (treeShadowObjects[1]) {
						GameObject shadow = Instantiate(treeShadowObjects[1]) as GameObject;
						shadow.transform.parent = treeTransform;
						shadow.transform.localPosition = Vector3.zero;
						// World z is forced to 0 after centring the shadow on the tree.
						shadow.transform.position = new Vector3(shadow.transform.position.x, shadow.transform.position.y, 0.0f);
						shadow.transform.localRotation = Quaternion.identity;
					}
				}
				else {
					if (treeShadowObjects[0]) {
						GameObject shadow = Instantiate(treeShadowObjects[0]) as GameObject;
						shadow.transform.parent = treeTransform;
						shadow.transform.localPosition = Vector3.zero;
						shadow.transform.position = new Vector3(shadow.transform.position.x, shadow.transform.position.y, 0.0f);
						shadow.transform.localRotation = Quaternion.identity;
					}
				}
			}
		}
	}
	
	public void ClearTreeShadows() {
		foreach (Transform treeTransform in treeTransforms) {
			if (treeTransform.childCount > 0) {
				// Runs backwards because DestroyImmediate removes each child at once.
				for (int i = treeTransform.childCount - 1; i >= 0; --i) {
					DestroyImmediate(treeTransform.GetChild(i).gameObject);
				}
			}
		}
	}
}
