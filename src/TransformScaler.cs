/*
 * On Awake, starts a coroutine that can wait until the end of the frame. It then reads the current
 * aspect ratio and gets a lerper from the config. The lerper's blended scale is applied to the
 * transform.
 */
using FC;
using System.Collections;
using UnityEngine;

public class TransformScaler : MonoBehaviour
{
	public bool _delayOneFrame;

	public AspectRatioConfigs _config;

	private void Awake()
	{
		StartCoroutine(LerpTransformCor());
	}

	private IEnumerator LerpTransformCor()
	{
		if (_delayOneFrame)
		{
			yield return new WaitForEndOfFrame();
		}
		Transform myT = base.transform;
		float ar = LetterboxWidescreen.CurrentAr;
		global::FC.Debug.Log("TransformScaler: Current AR = " + ar.ToString());
		AspectRatioConfigLerper config = _config.GetLerper(ar);
		global::FC.Debug.Log("TransformScaler: Current AR = " + ar.ToString() + ", Lerper = " + config.ToString() + ", " + base.transform.GetFullHierarchyPath(), this);
		myT.localScale = config.LerpScale();
		// The offset is added to the existing local position rather than assigned, so the result
		// depends on the position set before this runs.
		myT.localPosition += config.LerpOffset();
	}
}
