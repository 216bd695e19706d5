/*
 * Slides a window panel with DOTween between a hidden anchored position and the center, returning
 * a yield instruction that coroutines can wait on until the tween completes.
 */
using UnityEngine;
using DG.Tweening;


public class SlideFSWAnimator : FullScreenWindowAnimator {

	public RectTransform _mainPanel;
	public Vector2 _hiddenPos;
	public bool _useFinalPos;
	public Vector2 _finalPos;
	public float _showTime = 0.5f;
	public float _hideTime = 0.5f;
	public Ease _ease = Ease.Linear;

	public bool _initiallyHidden = true;

	void Awake() {
		if (_initiallyHidden) {
			_mainPanel.anchoredPosition = _hiddenPos;
		}
	}

	/// <summary>
	/// Always starts from _hiddenPos, so a show ends at anchored position zero even if a tween was
	/// mid-way.
	/// </summary>
	public override YieldInstruction Show(object sender, System.Action cb = null) {
		_mainPanel.anchoredPosition = _hiddenPos;
		return DoAnimate(Vector2.zero, _showTime, cb);
	}

	public override YieldInstruction Hide(object sender, System.Action cb = null) {
		Vector2 position = (_useFinalPos ? _finalPos : _hiddenPos);
		return DoAnimate(position, _hideTime, cb);
	}

	/// <summary>
	/// Returns null when there is no panel, and the callback runs only through the tween's
	/// completion.
	/// </summary>
	private YieldInstruction DoAnimate(Vector2 position, float time, System.Action cb) {
		if (_mainPanel == null) {
			return null;
		}

		Tweener t = _mainPanel.DOAnchorPos(position, time).SetEase(_ease).OnComplete(()=> {
			if (cb != null) {
				cb();
			}
		});
		if (t != null){
			return t.WaitForCompletion();
		} else {
			return null;
		}
	}
}
