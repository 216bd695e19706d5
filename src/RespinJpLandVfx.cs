/*
 * Fades a frame in and out through its material's _alpha property, optionally playing a burst
 * effect when shown.
 */
#pragma warning disable 618, 1591

using UnityEngine;
using DG.Tweening;

public class RespinJpLandVfx : MonoBehaviour
{
	public MeshRenderer _frame;
	public SkeletonAnimation _vfxAnim;
	public GameObject _vfxGameGo;

	public float _fadeInTime;
	public float _fadeOutTime;

	private Material _frameMat;

	private void Awake()
	{
		// Reading .material gives this renderer its own material instance, so alpha changes don't
		// reach other renderers sharing it.
		_frameMat = _frame.material;
	}

	public void Show(bool playBurst)
	{
		_frameMat.SetFloat("_alpha", 0);
		_frame.gameObject.SetActive(true);

		DOTween.To(()=>0, (a)=>{_frameMat.SetFloat("_alpha", a);}, 1, _fadeInTime).SetEase(Ease.OutQuad);

		if (playBurst)
		{
			if(_vfxAnim != null)
				SkeletonAnimation.PlayAnimation(_vfxAnim, true, null, 0.25f);
			else if(_vfxGameGo != null)
				_vfxGameGo.SetActive(true);
		}
	}

	public void Hide()
	{
		// Always tweens from 1 to 0 whatever the current alpha, then turns off the frame and the
		// burst object.
		DOTween.To(()=>1, (a)=>{_frameMat.SetFloat("_alpha", a);}, 0, _fadeOutTime).SetEase(Ease.OutQuad).OnComplete(
			()=>{
				_frame.gameObject.SetActive(false);
				FCUtils.SafeSetStatus(_vfxGameGo, false);
			});
	}
}
