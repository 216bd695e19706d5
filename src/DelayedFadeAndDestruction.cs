using UnityEngine;
using DG.Tweening;

/// <summary>
/// Uses DOTween to fade _imageToFade to zero alpha over _fadeTime seconds, then destroys this
/// object. The listed objects are still destroyed by the base class Update.
/// </summary>
public class DelayedFadeAndDestruction : DelayedDestruction
{
	public float _fadeTime;
	public SpriteRenderer _imageToFade;
	
	protected override void DoDestroy()
	{
		_imageToFade.DOFade(0, _fadeTime).OnComplete(() => Destroy(gameObject));
	}
}
