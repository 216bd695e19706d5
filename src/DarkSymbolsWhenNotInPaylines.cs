/*
 * Darkens every symbol on the reels when payline results are shown and restores them when the next
 * spin resets, raising OnDarken and OnRestore after each pass. A 2D symbol is dimmed by turning on
 * its reel tint and, when it has no tint or _useReelTintAndMaterial is set, by swapping in
 * _darkMaterial; Spine child animations can be vertex-tinted as well. Symbol animations returned
 * to the pool while still darkened are restored there, so a reused animation does not come back
 * dim.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DarkSymbolsWhenNotInPaylines : MonoBehaviour
{
	public Material _darkMaterial;

	public Material _defaultMaterial;

	public bool _useReelTintAndMaterial;

	[HeaderAttribute("Other Darkened Animations")]
	public bool _darkenSpecial2;

	public Color _special2TintColor;

	private SlotMachine _slotMachine;

	public List<DarkSymbolsWhenNotInPaylines.ExtraSymbolData> _extraData = new List<DarkSymbolsWhenNotInPaylines.ExtraSymbolData>();

	public event Action OnDarken;

	public event Action OnRestore;

	private void Awake()
	{
		this._slotMachine = SlotMachine.instance;
		this._slotMachine.OnShowPaylineResults += new Action(this.OnShowPaylineResults);
		this._slotMachine.OnResetForSpin += new Action(this.OnResetForSpin);
		SymbolPoolManager.OnReturnToPool += new Action<SymbolAnimation>(this.OnReturnToPool);
	}

	private void OnDestroy()
	{
		this._slotMachine.OnShowPaylineResults -= new Action(this.OnShowPaylineResults);
		this._slotMachine.OnResetForSpin -= new Action(this.OnResetForSpin);
		SymbolPoolManager.OnReturnToPool -= new Action<SymbolAnimation>(this.OnReturnToPool);
	}

	private void OnShowPaylineResults()
	{
		// With no payline results nothing is darkened and OnDarken is not raised.
		if (this._slotMachine._model._currentPaylineResults.Count == 0)
		{
			return;
		}
		this.ForEachSymbol(new Action<ReelSymbol>(this.DarkenSymbol));
		if (this.OnDarken != null)
		{
			this.OnDarken();
		}
	}

	private void OnResetForSpin()
	{
		this.ForEachSymbol(new Action<ReelSymbol>(this.ResetSymbol));
		if (this.OnRestore != null)
		{
			this.OnRestore();
		}
	}

	private void ForEachSymbol(Action<ReelSymbol> action)
	{
		for (int i = 0; i < ReelManagerView.instance._NumReels; i++)
		{
			ReelSymbol[] symbols = ReelManagerView.instance.GetSymbols(i, true);
			if (symbols != null)
			{
				int j = 0;
				int symbolCount = symbols.Length;
				while (j < symbolCount)
				{
					if (action != null)
					{
						action(symbols[j]);
					}
					j++;
				}
			}
		}
	}

	public void DarkenSymbol(ReelSymbol sym)
	{
		ReelSymbol2D reelSymbol2D = sym as ReelSymbol2D;
		if (reelSymbol2D != null)
		{
			this.DarkenSymbol2D(reelSymbol2D);
		}
		else
		{
			ReelSymbol3D reelSymbol3D = sym as ReelSymbol3D;
			if (reelSymbol3D != null)
			{
				// 3D symbols are turned off instead of tinted, and ResetSymbol takes no step for
				// them.
				reelSymbol3D.TurnOff(false);
			}
		}
	}

	private void DarkenSymbol2D(ReelSymbol2D sym2d)
	{
		// Symbols marked _ignoreDarken keep their look and are not flagged _darkened;
		// ResetSymbol2D does not check this flag and restores them anyway.
		if (sym2d._ignoreDarken)
		{
			return;
		}
		sym2d._darkened = true;
		this.DarkenSymbolAnimation(sym2d._SymbolValue, sym2d._symbolAnimation);
		// Both the normal and the expanding animation are darkened; either may be null and is then
		// skipped.
		this.DarkenSymbolAnimation(sym2d._SymbolValue, sym2d._expandingSymbolAnimation);
	}

	private void DarkenSymbolAnimation(SymbolValue symbol, SymbolAnimation anim)
	{
		if (anim == null)
		{
			return;
		}
		anim._darkened = true;
		FCUtils.SafeSetStatus(anim._reelTint, true);
		// With a reel tint, the tint alone does the dimming unless _useReelTintAndMaterial asks
		// for the material as well.
		if (anim._reelTint == null || this._useReelTintAndMaterial)
		{
			anim.SetStaticMaterial(this._darkMaterial);
		}
		if (this._darkenSpecial2)
		{
			this.DarkenAnimatedChildren(anim._special2AnimatedChildren, this._special2TintColor);
		}
		// Special-1 tinting is per symbol: only _extraData entries whose _symbol matches apply,
		// and duplicate matching entries each apply in list order, so the last color wins.
		foreach (DarkSymbolsWhenNotInPaylines.ExtraSymbolData extraSymbolData in this._extraData)
		{
			if (extraSymbolData._symbol != symbol)
			{
				continue;
			}
			if (extraSymbolData._darkenSpecial1)
			{
				this.DarkenAnimatedChildren(anim._special1AnimatedChildren, extraSymbolData._special1TintColor);
			}
		}
	}

	public void ResetSymbol(ReelSymbol sym)
	{
		ReelSymbol2D reelSymbol2D = sym as ReelSymbol2D;
		if (reelSymbol2D != null)
		{
			this.ResetSymbol2D(reelSymbol2D);
		}
		else
		{
			ReelSymbol3D reelSymbol3D = sym as ReelSymbol3D;
			if (reelSymbol3D != null)
			{
			}
		}
	}

	private void ResetSymbol2D(ReelSymbol2D sym2d)
	{
		sym2d._darkened = false;
		this.ResetSymbolAnimation(sym2d._SymbolValue, sym2d._symbolAnimation, false);
		this.ResetSymbolAnimation(sym2d._SymbolValue, sym2d._expandingSymbolAnimation, false);
	}

	private void ResetSymbolAnimation(SymbolValue symbol, SymbolAnimation anim, bool forceReset)
	{
		if (anim == null)
		{
			return;
		}
		anim._darkened = false;
		FCUtils.SafeSetStatus(anim._reelTint, false);
		if (anim._reelTint == null || this._useReelTintAndMaterial)
		{
			anim.SetStaticMaterial(this._defaultMaterial);
		}
		if (this._darkenSpecial2)
		{
			this.ResetAnimatedChildren(anim._special2AnimatedChildren);
		}
		foreach (DarkSymbolsWhenNotInPaylines.ExtraSymbolData extraSymbolData in this._extraData)
		{
			// With forceReset the symbol match is skipped, since pool returns pass
			// SymbolValue.None; every entry with _darkenSpecial1 then resets the special-1
			// children.
			if (!forceReset)
			{
				if (extraSymbolData._symbol != symbol)
				{
					continue;
				}
			}
			if (extraSymbolData._darkenSpecial1)
			{
				this.ResetAnimatedChildren(anim._special1AnimatedChildren);
			}
		}
	}

	public void DarkenAnimatedChildren(SymbolAnimation.AnimChildren animChildren, Color color)
	{
		if (animChildren == null)
		{
			return;
		}
		foreach (SkeletonAnimation skeletonAnimation in animChildren._animations)
		{
			// The override flag is set together with the color, and ResetAnimatedChildren clears
			// it again and sets white.
			skeletonAnimation.overrideVertexColor = true;
			skeletonAnimation.vertexColor = color;
		}
	}

	public void ResetAnimatedChildren(SymbolAnimation.AnimChildren animChildren)
	{
		if (animChildren == null)
		{
			return;
		}
		foreach (SkeletonAnimation skeletonAnimation in animChildren._animations)
		{
			skeletonAnimation.overrideVertexColor = false;
			skeletonAnimation.vertexColor = Color.white;
		}
	}

	public void OnReturnToPool(SymbolAnimation animation)
	{
		// Only animations still flagged _darkened are reset, so clean ones returned to the pool
		// are left untouched.
		if (animation._darkened)
		{
			this.ResetSymbolAnimation(SymbolValue.None, animation, true);
		}
	}

	[Serializable]
	public class ExtraSymbolData
	{
		public SymbolValue _symbol;

		public bool _darkenSpecial1;

		public Color _special1TintColor;
	}
}
