using UnityEngine;

/// <summary>
/// Editor helper that recalculates the normals of the skinned mesh.
/// </summary>
public class recalcnormies : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	[ContextMenu("as;kdjhas;klfj")]
	public void RecalculateNormals() {
		GetComponent<SkinnedMeshRenderer>().sharedMesh.RecalculateNormals();
	}
}
