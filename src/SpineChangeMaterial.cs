using UnityEngine;

/// <summary> Utility for runtime changing material(s) of the current spine object.</summary>
public class SpineChangeMaterial : MonoBehaviour {
	/// <summary> Material to replace currently applied material to object.</summary>
	public Material _newMaterial;

	/// <summary> Materials to replace currently applied materials to object.
	///          Min. amount of materials on object -> [object].Length requires to be the same as on the original spine object.  
	///          If length is the same as on the original it replaces all.
	///          If longer then available it will use whats available.
	///          If shorter then the length it will replace the amount given. </summary>
	public Material[] _newMaterials;

	/// <summary>
	/// Reapplied every LateUpdate, so a renderer that resets its materials each frame is overridden
	/// again.
	/// </summary>
	void LateUpdate () {
		MeshRenderer mr = GetComponent<MeshRenderer>();
		// A single material takes priority over the array.
		if(_newMaterial != null) {
			mr.sharedMaterial = _newMaterial;
		} else {
			Material[] mats = mr.sharedMaterials;
			int newMaterialLength = _newMaterials.Length;
			// Only the first min(renderer count, array length) slots are replaced, and the rest
			// are kept.
			for(int i = 0, len = mats.Length; i < len; i++) {
				if(i<newMaterialLength) {
					mats[i] = _newMaterials[i];
				}
			}
			mr.sharedMaterials = mats;
		}
	}
}
