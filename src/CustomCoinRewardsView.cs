/*
 * Animates the coin symbols after the reels stop, whenever CustomCoinRewards triggered. Awake
 * registers a coroutine in the slot machine's reels-stop list. The coroutine moves each recorded
 * symbol to the overlay layer and flies it toward the reels holder at 1.4 times its scale. The
 * last coin's arrival pays out. After a hold, every symbol returns to its start and gets its layer
 * back.
 */
using System;
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using System.Collections.Generic;

public class CustomCoinRewardsView : MonoBehaviour
{
	private SlotMachine _slotMachine;
	private CustomCoinRewards _customCoinRewards;

	void Awake()
	{
		_slotMachine = SlotMachine.instance;
		_customCoinRewards = _slotMachine._model.GetCustomMechanics<CustomCoinRewards>();
        _slotMachine.OnReelsStopBlocking.Add(OnReelsStopBlocking);
	}

	void OnDestroy()
	{
        _slotMachine.OnReelsStopBlocking.Remove(OnReelsStopBlocking);
	}

	IEnumerator OnReelsStopBlocking()
	{
		if (_customCoinRewards != null && _customCoinRewards._triggered)
		{
			List<Vector3> initialPositions = new List<Vector3>();

            for (int i = 0; i < _customCoinRewards._symbolPositions.Count; i++)
            {
                CustomCoinRewards.SymbolPosition pos = _customCoinRewards._symbolPositions[i];
				ReelSymbol symbol = ReelManagerView.instance.GetSymbols(pos._col)[pos._row];

				// The target is the reels holder's position with z lowered by 1000.
				Vector3 finalPos = _slotMachine._reelsHolder.position + new Vector3(0f, 0f, -1000f);
				// Declared inside the loop so each callback captures its own flag; only the final
				// coin's callback pays out.
				bool isLastCoin = i == _customCoinRewards._symbolPositions.Count- 1;

				initialPositions.Add(symbol._SymbolRoot.position);

				HelperMethods.ChangeLayer(symbol.gameObject, Layers.reelsOverlayLayerMask);
				Animate(symbol, finalPos, 0.5f, new Vector3(1.4f, 1.4f, 1f), () =>
				{																		 
					if (isLastCoin)
					{
						double payout = 0d;
						// During free spins the spew carries a payout of zero, but the win amount
						// is still shown. The free-spin balance is targeted when it exists.
						if (!SlotMachine.instance._model._isFreeSpinningOrWonFreeSpins)
						{
							payout = _customCoinRewards._winAmount;
						}

						CreditBalance creditBalance= CreditBalance.instanceTotalCredits;
						if (_slotMachine._model._isFreeSpinningOrWonFreeSpins && CreditBalance.instanceFreeSpin != null)
						{
							creditBalance = CreditBalance.instanceFreeSpin;
						}

						SpewManager.instance.SpewFakeCoins(payout, 0.1f, symbol._SymbolRoot, Vector3.zero, creditBalance, 1f, false, null, CoinSpewType.Normal, null, true);
						_slotMachine._regularWinMessages.ShowWinAmount(_customCoinRewards._winAmount, symbol._SymbolRoot.position + new Vector3(0f, 0f, -20f), new Vector3(0f, 50f, 0f), 1.6f, 1f, 1f);
					}
				});
            }

              // The 1.5 seconds cover the 0.5 second flight plus a one-second hold.
              yield return new WaitForSeconds(1.5f);

              for (int i = 0; i < _customCoinRewards._symbolPositions.Count; i++)
              {
				  CustomCoinRewards.SymbolPosition pos = _customCoinRewards._symbolPositions[i];
				ReelSymbol symbol = ReelManagerView.instance.GetSymbols(pos._col)[pos._row];

                      // initialPositions uses the same indices as _symbolPositions, so each symbol
                      // goes back to where it started.
                      Animate(symbol, initialPositions[i], 0.5f, Vector3.one, () =>
                      {
					HelperMethods.ChangeLayer(symbol.gameObject, Layers.symbolsLayerMask);
                      });
              }

              // Waits for the 0.5 second return tweens to finish.
              yield return new WaitForSeconds(0.5f);
		}
	}

	public void Animate(ReelSymbol symbol, Vector3 finalPos, float duration, Vector3 scale, Action callback)
	{
		// Position and scale tween over the same duration, but only the position tween eases and
		// runs the callback.
		HOTween.To(symbol._SymbolRoot, duration, new TweenParms().Prop("position", finalPos).Ease(EaseType.EaseOutQuad).OnComplete(() =>
		{
			if (callback != null)
			{
				callback();
			}
		}));

		HOTween.To(symbol._SymbolRoot, duration, new TweenParms().Prop("localScale", scale));
	}
}
