/*
 * Serializable helper whose three methods return vectors with each component drawn independently
 * by Random.Range between the matching min and max components. The methods have identical bodies
 * and serve the move, rotation and scale offsets respectively.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[System.Serializable]
public class SD_RandomTransforms {

	public SD_RandomTransforms () {
		
	}

	public Vector3 GetRandomTranslate (Vector3 moveRandomMin,Vector3 moveRandomMax) {
		Vector3 v3=Vector3.zero;
		// The float Range includes both ends; when min equals max for a component, that component
		// is fixed at that value.
		v3=new Vector3(
			Random.Range(moveRandomMin.x,moveRandomMax.x),
			Random.Range(moveRandomMin.y,moveRandomMax.y),
			Random.Range(moveRandomMin.z,moveRandomMax.z));
		return v3;
	}

	public Vector3 GetRandomRotate (Vector3 moveRandomMin,Vector3 moveRandomMax) {
		Vector3 v3=Vector3.zero;
		v3=new Vector3(
			Random.Range(moveRandomMin.x,moveRandomMax.x),
			Random.Range(moveRandomMin.y,moveRandomMax.y),
			Random.Range(moveRandomMin.z,moveRandomMax.z));
		return v3;
	}
	public Vector3 GetRandomScale (Vector3 moveRandomMin,Vector3 moveRandomMax) {
		Vector3 v3=Vector3.zero;
		v3=new Vector3(
			Random.Range(moveRandomMin.x,moveRandomMax.x),
			Random.Range(moveRandomMin.y,moveRandomMax.y),
			Random.Range(moveRandomMin.z,moveRandomMax.z));
		return v3;
	}

}
