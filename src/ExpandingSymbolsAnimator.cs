/*
 * Animates one reel's expansion. For each visible slot it spawns a copy of the expanding symbol's
 * animation at the start position and hands it to that slot. It then tweens the copy's scale from
 * a configured start value to one while moving it onto the slot. When each move ends, that slot's
 * regular animation is hidden.
 */
#pragma warning disable 618, 1591

using UnityEngine;
using DG.Tweening;

public class ExpandingSymbolsAnimator : IExpandingSymbolsAnimator
{
	[SerializeField]
	private bool _useScaleCurve;
	[SerializeField]
	private AnimationCurve _scaleCurve;
	[SerializeField]
	private AnimationCurve _scaleCurveMain;
	[SerializeField]
	private Vector3 _scaleStartValue;
	[SerializeField]
	private Ease _scaleEase = Ease.Linear;

	public override void Animate(ReelController2D reel, ReelSymbol symbol, SymbolAnimation animPrefab, Vector3 startPos, float animTime, int expandingIndex)
	{
		if (animPrefab == null)
		{
			ZENLANIX.Debug.LogError("Animation is null");
		}

		for (int i = 0; i < reel._symbolsVisible.Length; i++)
		{
			var dummy = Instantiate(animPrefab);
			dummy._t.position = startPos;
			if (symbol._SpriteData._playSpecialAnimationDuringExpanding)
			{
				dummy.PlaySpecialAnimation1();
			}

			HelperMethods.ChangeLayersRecursively(dummy._t, Layers.symbols);

			var symbol2D = reel._symbolsVisible[i] as ReelSymbol2D;

			symbol2D.SetExpandAnimation(dummy, symbol._SymbolValue);

			dummy._t.localScale = _scaleStartValue;
			var tween = dummy._t.DOScale(Vector3.one, animTime);
			if (_useScaleCurve)
			{
				// expandingIndex is the row the expansion started from. With three visible rows
				// and index 1, row 1 scales with _scaleCurveMain and rows 0 and 2 scale with
				// _scaleCurve.
				tween.SetEase(i == expandingIndex ? _scaleCurveMain : _scaleCurve);
			}
			else
			{
				tween.SetEase(_scaleEase);
			}

			// The scale and move tweens both last animTime, so each copy reaches full size as it
			// lands on its slot.
			dummy._t.DOMove(symbol2D.transform.position + new Vector3(0, 0, -100), animTime)
					.SetEase(Ease.OutQuad)
					.OnComplete(() =>
						{
							symbol2D.HideAnimationAfterExpandAnimationSet();
							if (symbol._SpriteData._playSpecialAnimationDuringExpanding)
							{
								dummy.MakeStatic();
							}
							if (symbol2D._symbolAnimation != null)
							{
								symbol2D._substituteAnimation.gameObject.SetActive(false);
							}
						});
		}
	}
}
