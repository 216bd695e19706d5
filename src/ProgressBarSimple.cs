/*
 * Sets a fill rect's width to a point within the fill bounds, scaled by a progress fraction,
 * either at once or with a tween. The fill is hidden when progress is zero.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ProgressBarSimple : MonoBehaviour
{
	public RectTransform _fill;

	public FloatRange _fillBounds;

	public void SetProgress(float progress, float animTime = 0f)
	{
		Vector2 sizeDelta = _fill.sizeDelta;
		sizeDelta.x = _fillBounds._min + _fillBounds.GetLength() * progress;
		// Completing earlier tweens on the fill first snaps it to their end values, so overlapping
		// calls don't compete.
		DOTween.Complete(_fill);
		if (Mathf.Approximately(animTime, 0f))
		{
			_fill.sizeDelta = sizeDelta;
			if (Mathf.Approximately(progress, 0f))
			{
				_fill.gameObject.SetActive(false);
			}
			else
			{
				_fill.gameObject.SetActive(true);
			}
		}
		else
		{
			if (!Mathf.Approximately(progress, 0f))
			{
				_fill.gameObject.SetActive(true);
			}
			_fill.DOSizeDelta(sizeDelta, animTime).SetId(_fill).OnComplete(delegate
			{
				if (Mathf.Approximately(progress, 0f))
				{
					_fill.gameObject.SetActive(false);
				}
			});
		}
	}
}
