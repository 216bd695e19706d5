/*
 * Dims and restores the symbol's static sprite in a colour yoyo whenever the SymbolAnimation on
 * the same object plays, and rewinds the tween when it pauses.
 */
using UnityEngine;
using DG.Tweening;

public class SymbolAnimationBlinking : MonoBehaviour
{
	Tweener _tweener;
	SymbolAnimation _symbolAnimation;

	void Awake()
	{
		_symbolAnimation = GetComponent<SymbolAnimation>();

		if(_symbolAnimation != null)
		{
			_symbolAnimation.OnPlay += OnPlay;
			_symbolAnimation.OnPause += OnPause;
		}
	}

	void OnPlay(SymbolAnimation anim, ReelSymbol symbol, PaylineController.PaylineAnimationState state)
	{
		PlayAnimation();		
	}

	void OnPause(SymbolAnimation anim)
	{
		StopAnimation();
	}

	void PlayAnimation()
	{
		if(_symbolAnimation == null || _symbolAnimation._staticAnimationSR == null)
		{
			return;
		}

		if(_tweener != null)
		{
			_tweener.Restart(true);
			_tweener.Play();

			return;
		}

		// Six yoyo legs of time/6 each span the whole payline time. For example, 3 s gives six 0.5
		// s legs, ending back at the original colour.
		float time = SlotMachine._paylineAnimTime;
		var sr = _symbolAnimation._staticAnimationSR;
		_tweener = DOTween.To(()=> sr.color, x=> sr.color = x, new Color(0.4f, 0.4f, 0.4f, 0.2f), time / 3f * 0.5f).SetLoops(6, LoopType.Yoyo).OnComplete(()=> _tweener = null);
	}

	void StopAnimation()
	{
		if(_tweener != null)
		{
			_tweener.Rewind();
		}
	}
}
