/*
 * Filters and adjusts symbol landing animations, but only when this object carries a
 * SymbolLandAnimationContainer. Through the shared SymbolLandAnimation instance, it blocks
 * animations for the CustomSymbolFreeSpins symbol unless that mechanic triggered and holds the
 * cell, and it points effect masks at attached tall symbols.
 */
using UnityEngine;

public class CustomLandAnimations : MonoBehaviour
{
	private SlotMachine _slotMachine;
	private bool _hasSymbolLandAnimations;

	private void Awake()
	{
		_slotMachine = SlotMachine.instance;
		// Cached so OnDestroy unsubscribes only when Awake actually subscribed.
		_hasSymbolLandAnimations = GetComponent<SymbolLandAnimationContainer>() != null;
		if (_hasSymbolLandAnimations)
		{
			SymbolLandAnimation.instance.ShouldPlayAnimationForSymbol += ShouldPlayAnimationForSymbol;
			SymbolLandAnimation.instance.OnAnimationCreated += OnAnimationCreated;
		}
	}

	private void OnDestroy()
	{
		if (_hasSymbolLandAnimations)
		{
			SymbolLandAnimation.instance.ShouldPlayAnimationForSymbol -= ShouldPlayAnimationForSymbol;
			SymbolLandAnimation.instance.OnAnimationCreated -= OnAnimationCreated;
		}
	}

	private bool ShouldPlayAnimationForSymbol(int reelId, int col)
	{
		//If Custom Scatter Free Spins exists, legacy scatters will not play if the animation is for it.
		CustomSymbolFreeSpins cfs = _slotMachine._model.GetCustomMechanics<CustomSymbolFreeSpins>();
		if (cfs == null)
		{
			return true;
		}
		// For the mechanic's symbol, the animation plays only when the mechanic triggered, the
		// cell is one of its positions and _TallPos is 0; for example, a matching symbol on a spin
		// that did not trigger returns false. Other symbols always play.
		ReelSymbol sym = ReelManagerView.instance.GetSymbols(reelId)[col];
		if (sym._SymbolValue == cfs._symbol)
		{
			if (cfs._triggered && cfs.ContainsSymbol(reelId, col) && sym._TallPos == 0)
			{
				return true;
			}
			return false;
		}
		return true;
	}

	private void OnAnimationCreated(SymbolLandAnimator anim, ReelSymbol sym)
	{
		//Custom code to make effects animate on tall symbols.
		MaskedAnimation effect = anim.GetComponent<MaskedAnimation>();
		if (effect != null && sym._AttachedTallSymbol != null)
		{
			// The effect takes the mask settings of the tall symbol's animation so it animates on
			// that tall symbol.
			SymbolAnimation symAnimBase = sym._AttachedTallSymbol.GetComponentInChildren<SymbolAnimation>();
			if (symAnimBase != null)
			{
				effect.SetMaskId(symAnimBase._maskId, symAnimBase._maskMask);
			}
		}
	}
}
