/*
 * Runs a reel that temporarily stands in for one symbol of another reel and spins through its own
 * reel strip to a chosen stop. Show copies the viewed symbol's sprite onto the reel and hides the
 * original; SaveAndHide copies the landed symbol back and hides the reel again. DoSpin tweens
 * progress through a curve, and SpinTo turns each absolute progress value into a delta for Spin.
 * GetNextSprite feeds strip entries from a wrapped index. With oversized symbols, symbol roots are
 * shown while spinning and all but visible id 0 are hidden after the stop.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class ReelControllerSingleSymbol : ReelController
{
	public ReelSymbol2D _viewSymbol;
	public RectTransform _rectTransform;
	private float _lastSpinDistance;
	private int _reelStripPosition;
	private int _finalStripPosition;
	private SymbolValue[] _reelStripSymbols;

	public bool _usingOversizedSymbols { get; set; }

	public void SetReelStrip(SymbolValue[] strip)
	{
		_reelStripSymbols = strip;
	}

	public void SetSymbolSize(Vector2 size)
	{
		_rectTransform.sizeDelta = size;
	}

	protected override SymbolSpriteData GetNextSprite()
	{
		// Advances, then wraps into range in both directions, since DoSpin can leave the index
		// negative: with a strip of 10, an index of -2 becomes -1 and then 9.
		_reelStripPosition++;
		
		while (_reelStripPosition < 0)
			_reelStripPosition += _reelStripSymbols.Length;

		while (_reelStripPosition >= _reelStripSymbols.Length)
			_reelStripPosition -= _reelStripSymbols.Length;

		SymbolValue id = _reelStripSymbols[_reelStripPosition];
		SymbolSpriteData spriteData = SlotMachine.instance._model._symbolCollectionManagerModel.GetSpriteIdForSymbolId(id);
		spriteData.SetStripPosition(_reelStripPosition);
		
		if (_viewSymbol != null)
		{
			spriteData._reelId = _viewSymbol._ReelId;
			// Records where the result belongs, offsetting the viewed symbol's visible slot by the
			// final strip position.
			spriteData._reelStripOffset = _viewSymbol._SymbolVisibleId + _finalStripPosition;
		}

		return spriteData;
	}

	protected override void UpdateSymbolPosition(ReelSymbol symbol, float posMod)
	{
		base.UpdateSymbolPosition(symbol, posMod);
		// Vertical offset of the symbol; posMod also sets a small depth step of -0.01 per slot.
		float ypos = -ReelPosition + (posMod * _symbolDistance) + _symbolDistanceHalf;
		symbol.UpdatePosition(ypos, posMod * -0.01f);
	}

	void SpinTo(float numSymbols)
	{
		// Progress values 1.3 then 2.0 spin 1.3 and then 0.7 symbols; ResetSpin must run before
		// each new spin so the first delta starts from zero.
		Spin(numSymbols - _lastSpinDistance, 0);
		_lastSpinDistance = numSymbols;
	}

	void ResetSpin()
	{
		_lastSpinDistance = 0;
	}

	public void Show(ReelSymbol2D reelSymbol)
	{
		_viewSymbol = reelSymbol;

		// the view symbol needs the sprite
		_symbols[0].ClearData();
		_symbols[0].SetSpriteData(_viewSymbol._SpriteData, false, null, string.Empty);

		_viewSymbol._SymbolRoot.gameObject.SetActive(false);
		gameObject.SetActive(true);
		
		Spin(1, 0);

		if (_usingOversizedSymbols)
		{
			HideNonVisibleSymbols();
		}
	}

	public void ShowNoClear()
	{
		gameObject.SetActive(true);
		_viewSymbol._SymbolRoot.gameObject.SetActive(false);
	}

	public void SaveAndHide()
	{
		if (_usingOversizedSymbols)
		{
			for (int i = 0, len = _symbols.Length; i < len; i++)
				_symbols[i]._SymbolRoot.gameObject.SetActive(true);
		}

		// Copies the landed visible symbol back onto the viewed symbol, re-registers any jackpot
		// component at its position, and reverses the visibility swap done by Show.
		_viewSymbol.ClearData();
		_viewSymbol.SetSpriteData(_symbolsVisible[0]._SpriteData, false, null, string.Empty);
		var jackpot = _viewSymbol._symbolAnimation.GetComponent<JackpotSymbolBase>();
		if (jackpot != null)
		{
			jackpot.SetupData(new SymbolPosition(_viewSymbol._ReelId, _viewSymbol._SymbolVisibleId ));
		}
		
		_viewSymbol._SymbolRoot.gameObject.SetActive(true);
		_viewSymbol._symbolAnimation.SetBlurredStatic(false);
		gameObject.SetActive(false);
	}

	public void DoSpin(int numSymbols, float spinTime, AnimationCurve spinCurve, SymbolValue targetSymbol, bool targetIsGood = true, Action<ReelControllerSingleSymbol, SymbolValue> onSpinComplete = null)
	{
		// Stops on a random strip index holding the target symbol, or when targetIsGood is false,
		// on one that does not.
		DoSpin(numSymbols, spinTime, spinCurve, FindSymbolOnStrip(targetSymbol, targetIsGood), onSpinComplete);
	}

	public void DoSpin(int numSymbols, float spinTime, AnimationCurve spinCurve, int finalReelStripPos, Action<ReelControllerSingleSymbol, SymbolValue> onSpinComplete = null)
	{
		ResetSpin();

		_finalStripPosition = finalReelStripPos;
		// Starts numSymbols - 1 entries before the target; the value can be negative and is
		// wrapped in GetNextSprite.
		_reelStripPosition = finalReelStripPos - numSymbols + 1;

		if (_usingOversizedSymbols)
		{
			for (int i = 0, len = _symbols.Length; i < len; i++)
			{
				if (_symbols[i]._SymbolVisibleId == 1)
				{
					Transform symbol = _symbols[i]._SymbolRoot;
					// The symbol with visible id 1 is shown after a 0.1 second delay while the
					// others are shown at once.
					HelperMethods.CallAfterDelay(() => symbol.gameObject.SetActive(true), 0.1f, false);
				}
				else
					_symbols[i]._SymbolRoot.gameObject.SetActive(true);
			}
		}

		// t runs linearly from 0 to 1 over spinTime; the curve reshapes it and scales it to a
		// symbol count, so a curve ending at 1 spins numSymbols in total.
		DOTween.To(() => 0f, t =>
		{
			SpinTo(spinCurve.Evaluate(t) * numSymbols);
		}, 1f, spinTime).SetEase(Ease.Linear).OnComplete(() =>
		{
			// After the stop, the callback receives this reel and the strip symbol at the final
			// position.
			ReelHasStopped();
			if (onSpinComplete != null)
				onSpinComplete(this, _reelStripSymbols[_finalStripPosition]);
		});
	}

	public override void ReelHasStopped()
	{
		base.ReelHasStopped();

		if (_usingOversizedSymbols)
		{
			HideNonVisibleSymbols();
		}
	}

	public int FindSymbolOnStrip(SymbolValue targetSymbol, bool targetIsGood)
	{
		// Draws random indices until one matches the wanted condition; once the counter drops
		// below zero it logs and returns the last index drawn.
		int testIndex = -1;
		int safteyCount = 200;
		do
		{
			testIndex = UnityEngine.Random.Range(0, _reelStripSymbols.Length);

			if (safteyCount-- < 0)
			{
				FC.Debug.LogError("ReelControllerSingleSymbol: error cutting, target symbol not found: " + targetSymbol);
				break;
			}
		} while (targetIsGood != (_reelStripSymbols[testIndex] == targetSymbol));
		
		return testIndex;
	}

	void HideNonVisibleSymbols()
	{
		for (int i = 0, len = _symbols.Length; i < len; i++)
		{
			// Only the symbol at visible id 0 keeps its root active.
			if (_symbols[i]._SymbolVisibleId != 0)
				_symbols[i]._SymbolRoot.gameObject.SetActive(false);
		}
	}
}
