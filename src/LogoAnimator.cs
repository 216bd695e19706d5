/*
 * Switches which logo objects are visible and fades the static Spine skeleton's alpha with DOTween
 * over half a second. Fading out ends by hiding the out object and starting the loading
 * background's fade.
 */
using UnityEngine;
using DG.Tweening;

public class LogoAnimator : MonoBehaviour 
{
	public GameObject _staticAnim;
	public GameObject _animIn;
	public GameObject _animOut;

	public void PlayStatic(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		//Hide Animation
		_animIn.gameObject.SetActive(false);
		_animOut.gameObject.SetActive(false);
		
		//Show Static
		_staticAnim.gameObject.SetActive(true);		
	}
	
	public void PlayAnimIn()
	{
		//Fade Static In
		Spine.Skeleton skel = _staticAnim.GetComponentInChildren<SkeletonAnimation>().skeleton;
		// Alpha is reset to 0 first so the fade always starts from fully transparent.
		skel.A = 0;
		DOTween.To(()=> skel.A, x=> skel.A = x, 1, 0.5f);
		
	}

	public void PlayAnimOut()
	{
		//Fade Static Out
		Spine.Skeleton skel = _staticAnim.GetComponentInChildren<SkeletonAnimation>().skeleton;

		DOTween.To(()=> skel.A, x=> skel.A = x, 0f, 0.5f).OnComplete(()=>
		{
			//Hide Animation
			_animOut.gameObject.SetActive(false);

			//Show Background
			LoadingBackgroundController._instance.FadeBackground();
		});
	}
}
