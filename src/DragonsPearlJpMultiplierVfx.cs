/*
 * Animates the multiplier badge that pops off a jackpot symbol. Init places it on the symbol and
 * gives it the symbol's multiplier sprite. PlayStartAnim bounces it up and settles it at an
 * offset. PlayEndAnim moves it back, plays a skeleton or fallback effect, fades it and destroys
 * the object. Both play methods return the tween time so callers can wait, and the outro needs the
 * intro to have run first, because it returns to the position the intro saved.
 */
using DG.Tweening;
using UnityEngine;

public class DragonsPearlJpMultiplierVfx : MonoBehaviour
{
	public SkeletonAnimation _vfxAnim;
	public GameObject _vfxGameObject;

	public SpriteRenderer _spriteRenderer;
	[Header("Intro")]
	public Vector3 _scaleUp;
	public float _scaleUpTime;
	public Vector3 _scaleDown;
	public float _scaleDownTime;
	public Vector3 _scaleDownOffset;
	
	[Header("Outro")]
	public float _outroTime;
	public float _fadeTime;

	private Vector3 _originalPos;
	
	public void Init(DragonsPearlJackpotSymbol jpSymbol)
	{
		transform.position = jpSymbol.transform.position;
		_spriteRenderer.sprite = jpSymbol.GetMultiplierSprite();
	}

	public float PlayStartAnim()
	{
		StartCoroutine(PlayStartAnimCor());
		return _scaleUpTime + _scaleDownTime;
	}

	public float PlayEndAnim()
	{
		StartCoroutine(PlayEndAnimCor());
		// The returned time leaves out the wait for the skeleton animation's completion callback.
		return _outroTime + _fadeTime;
	}

	private System.Collections.IEnumerator PlayStartAnimCor()
	{
		var t = _spriteRenderer.transform;
		_originalPos = t.localPosition;
		yield return t.DOScale(_scaleUp, _scaleUpTime).SetEase(Ease.OutBack).WaitForCompletion();
		t.DOScale(_scaleDown, _scaleDownTime).SetEase(Ease.OutBack);
		yield return t.DOLocalMove(_scaleDownOffset, _scaleDownTime).SetEase(Ease.OutBack).WaitForCompletion();
	}

	private System.Collections.IEnumerator PlayEndAnimCor()
	{
		var t = _spriteRenderer.transform;
		t.DOScale(_scaleUp, _outroTime).SetEase(Ease.OutBack);
		yield return t.DOLocalMove(_originalPos, _outroTime).SetEase(Ease.OutBack).WaitForCompletion();
		var doneAnim = false;
		if (_vfxAnim != null)
		{
			SkeletonAnimation.PlayAnimation(_vfxAnim, true, () => { doneAnim = true; }, 0.2f);
			t.DOScale(Vector3.zero, _fadeTime).SetEase(Ease.OutBack);
		}
		else
		{
			_vfxGameObject.SetActive(true);
			doneAnim = true;
		}
		yield return _spriteRenderer.DOFade(0, _fadeTime).SetEase(Ease.OutBack).WaitForCompletion();
		while (!doneAnim)
		{
			yield return null;
		}
		Destroy(gameObject);
	}
}
