/*
 * Drives a single 2D reel cell: it pulls its static symbol art from a pool, places it and assigns
 * its mask, and hands win animations to the off-screen animation cameras. A symbol spanning
 * several rows or reels is drawn once, by its anchor cell. The other cells point back to that
 * owner and pass their animation requests to it. Clearing a cell returns or destroys its art and
 * passes a shared tall animation on to a remaining cell. Playback runs as a coroutine gated by
 * `_animating`, and `StopPlayingAnimation` shows the static art again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public sealed class ReelSymbol2D : ReelSymbol
{
	/// <summary>
	/// Child of this cell that holds the expanding animation; `PlayExpandableSymbolAnim` squashes
	/// it vertically and tweens it back to full size.
	/// </summary>
	private Transform _animationHolder;

	/// <summary>
	/// When set, `PlaySymbolAnim` forwards the whole request to this symbol instead of playing
	/// anything here.
	/// </summary>
	private ReelSymbol _overrideAnimationSymbol;

	private bool _isExpanded;

	/// <summary>
	/// True when the expand animation was supplied through `SetExpandAnimation`; the normal path
	/// then plays it as a custom animation instead of taking the expanding branch.
	/// </summary>
	private bool _dummyExpand;

	private bool _overlappingMasks;

	private FrameAnimation _frame;

	private CometController _comet;

	/// <summary>
	/// Set while a custom animation coroutine runs; `PlaySymbolAnim` then only re-shows the frame,
	/// so an animation already running is not started again.
	/// </summary>
	private bool _animating;

	/// <summary>
	/// Marks `_symbolAnimation` as instantiated rather than pooled, so `ClearData` destroys it
	/// instead of returning it to the pool.
	/// </summary>
	private bool _tempAnimSet;

	public SymbolAnimation _symbolAnimation
	{
		get;
		private set;
	}

	public SymbolAnimation _expandingSymbolAnimation
	{
		get;
		private set;
	}

	public SymbolAnimation _substituteAnimation
	{
		get;
		private set;
	}

	public bool _darkened
	{
		get;
		set;
	}

	/// <summary>
	/// Cells covered by this anchor's tall symbol; each of them has this cell as its
	/// `_AttachedTallSymbolOwner`.
	/// </summary>
	public List<ReelSymbol2D> _TallSymbolRefs
	{
		get;
		private set;
	}

	/// <summary>
	/// Builds the animation holder and the optional frame; the frame starts hidden and is shown
	/// only during win animations.
	/// </summary>
	public override void Init(int reelId, Transform parent, float width, float height, bool overlappingMasks)
	{
		base.Init(reelId, parent, width, height, overlappingMasks);
		this._overlappingMasks = overlappingMasks;
		GameObject animHolder = new GameObject("Anim Holder");
		this._animationHolder = animHolder.transform;
		this._animationHolder.parent = base.transform;
		this._animationHolder.localPosition = Vector3.zero;
		this._animationHolder.localScale = Vector3.one;
		this._TallSymbolRefs = new List<ReelSymbol2D>();
		this._animating = false;
		this._frame = this.CreateFrame();
		this.HideFrame();
	}

	/// <summary>
	/// Assigns the mask after landing so it matches this reel, fires a waiting comet, and switches
	/// the art back to its sharp state.
	/// </summary>
	public override void OnSymbolStopped(bool visible)
	{
		this.SetMaskIdToReel();
		this.CometExplode();
		this.SetBlurredStatic(false);
	}

	public void SetBlurredStatic(bool blurred)
	{
		if (this._symbolAnimation != null)
		{
			this._symbolAnimation.SetBlurredStatic(blurred);
		}
		if (this._substituteAnimation != null)
		{
			this._substituteAnimation.SetBlurredStatic(blurred);
		}
	}

	/// <summary>
	/// Base data is applied first so that `_ReelId`, sizes and `_SymbolRoot` are ready before the
	/// pooled art is created.
	/// </summary>
	public override void SetSpriteData(SymbolSpriteData data, bool fromCycleSymbol = false, ReelSpinVFXConfiguration vfxConfig = null, string customSizedSymbolId = "")
	{
		base.SetSpriteData(data, fromCycleSymbol, vfxConfig, customSizedSymbolId);
		this.CreateStaticAnimation(data, fromCycleSymbol);
		this.ShowSymbol();
	}

	public bool IsMissingSprite()
	{
		return this._symbolAnimation == null;
	}

	/// <summary>
	/// Adds a second pooled animation alongside the main one; it uses the per-reel static prefab if
	/// there is one, otherwise the animation prefab, and is returned to the pool in `ClearData`.
	/// </summary>
	public void SetSubstituteSymbol(SymbolSpriteData data)
	{
		SymbolAnimation symbolAnimation;
		if (data._symbolStaticPrefab != null)
		{
			symbolAnimation = data.GetCurrentStaticSymbol(this._ReelId);
		}
		else
		{
			symbolAnimation = data._symbolAnimationPrefab;
		}
		SymbolAnimation fromPool = SymbolPoolManager.GetFromPool(symbolAnimation);
		fromPool.SetMaskIdToReel(this._ReelId);
		HelperMethods.ChangeLayer(fromPool.gameObject, Layers.symbolsLayerMask, true);
		fromPool._t.parent = this._SymbolRoot;
		fromPool._t.localPosition = Vector3.zero;
		fromPool._t.localScale = Vector3.one;
		fromPool._t.localEulerAngles = Vector3.zero;
		fromPool.name = "substitute-static-animation";
		this._substituteAnimation = fromPool;
		this._substituteAnimation.Attached(this);
		this.ShowSymbol();
	}

	/// <summary>
	/// Only the anchor cell of a tall symbol receives art: it returns null for any cell whose
	/// `_TallPosX` or `_TallPos` is above 0, and those cells rely on `SetTallSymbolOwner` and their
	/// owner. A stackable short symbol is forced to `_TallPos` -1, and that gives a height of 0.
	/// </summary>
	public SymbolAnimation CreateStaticAnimation(SymbolSpriteData newSprite, bool fromCycleSymbol)
	{
		if (newSprite._symbolAnimationPrefab == null && newSprite._symbolStaticPrefab == null)
		{
			Debug.LogError("Symbol static animation not assigned " + newSprite._symbolValue);
			return null;
		}
		this._TallPos = ((!newSprite._stackableShortSymbol) ? newSprite._tallSymbolPosition : -1);
		this._TallPosX = newSprite._tallSymbolPositionX;
		this._TallSymbolHeight = ((this._TallPos <= -1) ? 0 : newSprite._tallSymbolHeight);
		Vector3 localPosition = Vector3.zero;
		bool isTallAnchor = false;
		if (this._TallPosX > 0)
		{
			return null;
		}
		if (this._TallPos > -1)
		{
			if (this._TallPos > 0)
			{
				return null;
			}
			localPosition = ReelSymbol2D.LocalPositionForTallPosition(this._TallPos, this._TallSymbolHeight, this._SymbolHeight, this._TallPosX, this._SymbolWidth);
			isTallAnchor = true;
		}
		SymbolAnimation symbolAnimation;
		if (newSprite._symbolStaticPrefab != null)
		{
			symbolAnimation = newSprite.GetCurrentStaticSymbol(this._ReelId);
		}
		else
		{
			symbolAnimation = newSprite._symbolAnimationPrefab;
		}
		// Per-height prefabs are indexed from height 1, so a height-3 tall symbol takes element 2;
		// if the height goes beyond the array, an error is logged and the default prefab is used.
		if (this._TallSymbolHeight > 0 && newSprite._dynamicHeightTallSymbols != null && newSprite._dynamicHeightTallSymbols.Length > 0)
		{
			int heightIndex = this._TallSymbolHeight - 1;
			if (heightIndex < newSprite._dynamicHeightTallSymbols.Length)
			{
				symbolAnimation = newSprite._dynamicHeightTallSymbols[heightIndex];
			}
			else
			{
				Debug.LogErrorFormat("Tall symbol height is too big {0} of max {1}", new object[]
				{
					this._TallSymbolHeight,
					newSprite._dynamicHeightTallSymbols.Length
				});
			}
		}
		SymbolAnimation fromPool = SymbolPoolManager.GetFromPool(symbolAnimation);
		this._symbolAnimation = fromPool;
		if (!fromCycleSymbol)
		{
			// Cycle symbols skip mask assignment here; `OnSymbolStopped` assigns it once the reel
			// lands.
			this.SetMaskIdToReel();
		}
		HelperMethods.ChangeLayer(fromPool.gameObject, Layers.symbolsLayerMask, true);
		fromPool._t.parent = this._SymbolRoot;
		fromPool._t.localPosition = localPosition;
		fromPool._t.localEulerAngles = Vector3.zero;
		// A non-zero `_zOffset` moves the art 50 units plus that offset along z; for example an
		// offset of 10 subtracts 60 from local z.
		if (!Mathf.Approximately(newSprite._zOffset, 0f))
		{
			fromPool._t.localPosition -= new Vector3(0f, 0f, 50f + newSprite._zOffset);
		}
		fromPool._t.localScale = Vector3.one;
		if (isTallAnchor)
		{
			fromPool.name = "tall-static-animation";
			this._AttachedTallSymbol = fromPool;
		}
		else
		{
			fromPool.name = "static-animation";
		}
		this._symbolAnimation.Attached(this);
		return this._symbolAnimation;
	}

	/// <summary>
	/// Creates a non-pooled instance and flags it with `_tempAnimSet`, so `ClearData` destroys it
	/// rather than pooling it.
	/// </summary>
	public void SetTemporarySymbol(SymbolAnimation prefab)
	{
		Transform instantiated = FCUtils.InstantiateAsChild(prefab._t, this._SymbolRoot, true);
		SymbolAnimation tempAnimation = instantiated.GetComponent<SymbolAnimation>();
		this._symbolAnimation = tempAnimation;
		HelperMethods.ChangeLayer(tempAnimation.gameObject, Layers.symbolsLayerMask, true);
		tempAnimation._t.parent = this._SymbolRoot;
		tempAnimation._t.localPosition = Vector3.zero;
		tempAnimation._t.localEulerAngles = Vector3.zero;
		tempAnimation._t.localScale = Vector3.one;
		tempAnimation.name = "static-animation";
		this._symbolAnimation.Attached(this);
		this._tempAnimSet = true;
	}

	/// <summary>
	/// Makes this cell a covered part of `owner`'s tall symbol; it no longer holds the tall
	/// animation itself.
	/// </summary>
	public void SetTallSymbolOwner(ReelSymbol2D owner)
	{
		this._AttachedTallSymbol = null;
		this._AttachedTallSymbolOwner = owner;
	}

	/// <summary>
	/// Takes over a tall animation from a cell that is being cleared: the animation is parented to
	/// this cell and placed using this cell's own `_TallPos`, and every remaining cell in the list
	/// is pointed at this one as its owner. A null animation leaves everything unchanged.
	/// </summary>
	public void SetTallSymbol(List<ReelSymbol2D> tallSymbolRefs, SymbolAnimation ts)
	{
		if (ts == null)
		{
			return;
		}
		this._AttachedTallSymbolOwner = null;
		this._AttachedTallSymbol = ts;
		this._symbolAnimation = ts;
		this._symbolAnimation.transform.SetParent(base.transform);
		this._symbolAnimation.transform.localPosition = ReelSymbol2D.LocalPositionForTallPosition(this._TallPos, this._TallSymbolHeight, this._SymbolHeight, this._TallPosX, this._SymbolWidth);
		this._TallSymbolRefs = tallSymbolRefs;
		for (int i = 0; i < tallSymbolRefs.Count; i++)
		{
			tallSymbolRefs[i].SetTallSymbolOwner(this);
		}
	}

	/// <summary>
	/// Gives the offset from a cell to the centre of a tall symbol of `height` rows, with z always
	/// -5 and x = max(xpos, 0) × width (a negative xpos clamps to 0). Example: symbolHeight 100,
	/// height 4, pos 0 gives y = 150; pos 3 gives y = -150. Heights other than 2, 3 or 4, or
	/// positions outside the range, leave y at 0.
	/// </summary>
	private static Vector3 LocalPositionForTallPosition(int pos, int height, float symbolHeight, int xpos, float symbolWidth)
	{
		Vector3 result = Vector3.zero;
		if (height == 3)
		{
			if (pos != 0)
			{
				if (pos != 1)
				{
					if (pos == 2)
					{
						result = new Vector3(0f, -symbolHeight * 1f, -5f);
					}
				}
				else
				{
					result = new Vector3(0f, symbolHeight * 0f, -5f);
				}
			}
			else
			{
				result = new Vector3(0f, symbolHeight * 1f, -5f);
			}
		}
		else if (height == 4)
		{
			if (pos != 0)
			{
				if (pos != 1)
				{
					if (pos != 2)
					{
						if (pos == 3)
						{
							result = new Vector3(0f, -symbolHeight * 1.5f, -5f);
						}
					}
					else
					{
						result = new Vector3(0f, -symbolHeight * 0.5f, -5f);
					}
				}
				else
				{
					result = new Vector3(0f, symbolHeight * 0.5f, -5f);
				}
			}
			else
			{
				result = new Vector3(0f, symbolHeight * 1.5f, -5f);
			}
		}
		else if (height == 2)
		{
			if (pos != 0)
			{
				if (pos == 1)
				{
					result = new Vector3(0f, symbolHeight * -0.5f, -5f);
				}
			}
			else
			{
				result = new Vector3(0f, symbolHeight * 0.5f, -5f);
			}
		}
		result.x = Mathf.Clamp(xpos, 0, xpos) * symbolWidth;
		return result;
	}

	/// <summary>
	/// Installs an expand animation created elsewhere and changes this cell's symbol value to
	/// `newValue`; because `_dummyExpand` is set, `PlaySymbolAnim` plays it through the normal
	/// custom-animation path.
	/// </summary>
	public void SetExpandAnimation(SymbolAnimation expandAnim, SymbolValue newValue)
	{
		this._expandingSymbolAnimation = expandAnim;
		if (this._expandingSymbolAnimation._mask != null)
		{
			this._expandingSymbolAnimation.SetMaskId(this._UniqueMaskId, this._UniqueMaskMask);
		}
		HelperMethods.ChangeLayer(this._expandingSymbolAnimation.gameObject, Layers.symbolsLayerMask, true);
		this._expandingSymbolAnimation._t.parent = this._symbolRoot;
		this._expandingSymbolAnimation._t.localScale = Vector3.one;
		this._isExpanded = true;
		this._dummyExpand = true;
		this._SymbolValue = newValue;
	}

	/// <summary>
	/// Returns the static art to the pool, leaving the expand animation as the only visible art.
	/// </summary>
	public void HideAnimationAfterExpandAnimationSet()
	{
		if (this._symbolAnimation != null)
		{
			SymbolPoolManager.ReturnToPool(this._symbolAnimation);
			this._symbolAnimation = null;
		}
	}

	/// <summary>
	/// The vertical offset is (expSymbolPos − 1) × symbol height, so with height 100 position 0
	/// gives -100 and position 2 gives +100. The holder starts at 10% height and is tweened back to
	/// full scale over `animTime`, while an optional theme effect is placed at z -80 and destroyed
	/// 2 seconds later.
	/// </summary>
	public override void PlayExpandableSymbolAnim(int expSymbolPos, float animTime)
	{
		float yOffset = (expSymbolPos - 1) * this._SymbolHeight;
		if (this._SpriteData._expandingSymbolAnimation != null && this._animationHolder != null)
		{
			this._expandingSymbolAnimation = UnityEngine.Object.Instantiate<SymbolAnimation>(this._SpriteData._expandingSymbolAnimation);
			if (this._expandingSymbolAnimation._mask != null)
			{
				this._expandingSymbolAnimation.SetMaskId(this._UniqueMaskId, this._UniqueMaskMask);
			}
			HelperMethods.ChangeLayer(this._expandingSymbolAnimation.gameObject, Layers.symbolsLayerMask, true);
			this._expandingSymbolAnimation._t.parent = this._animationHolder;
			this._expandingSymbolAnimation._t.localPosition = new Vector3(0f, yOffset, -300f);
			this._isExpanded = true;
		}
		if (this._animationHolder != null)
		{
			this._animationHolder.localScale = new Vector3(1f, 0.1f, 1f);
			Vector3 localPosition = this._animationHolder.localPosition;
			localPosition.y = 0f;
			this._animationHolder.localPosition = localPosition;
			this._animationHolder.DOScale(Vector3.one, animTime);
		}
		GameObject fxExpandPrefab = SlotMachine.instance._themeConfig._fxExpandPrefab;
		if (fxExpandPrefab != null)
		{
			GameObject expandingFx = UnityEngine.Object.Instantiate<GameObject>(fxExpandPrefab);
			if (expandingFx != null)
			{
				Vector3 position = this._animationHolder.transform.position;
				position.z = -80f;
				expandingFx.transform.position = position;
				ExpandController expandController = expandingFx.GetComponent<ExpandController>();
				if (expandController != null)
				{
					expandController.Animate(animTime, yOffset);
				}
			}
			HelperMethods.CallAfterDelay(delegate
			{
				UnityEngine.Object.Destroy(expandingFx);
			}, 2f, false);
		}
	}

	/// <summary>
	/// Destroys the expand animation instead of pooling it, since it came from `Instantiate` or
	/// from outside the pool.
	/// </summary>
	public void HideExpandingAnim()
	{
		if (this._isExpanded)
		{
			if (this._expandingSymbolAnimation != null)
			{
				UnityEngine.Object.Destroy(this._expandingSymbolAnimation.gameObject);
				this._expandingSymbolAnimation = null;
			}
			this._isExpanded = false;
		}
	}

	public void SetOverrideAnimation(ReelSymbol symbol)
	{
		this._overrideAnimationSymbol = symbol;
	}

	/// <summary>
	/// The order matters: the cell is first removed from its owner's list; if it is an anchor that
	/// still has covered cells, the last of them takes over the tall animation and the shared list.
	/// `_symbolAnimation` is then nulled so the handed-over art is not pooled. A fresh list is
	/// created at the end, because the old one now belongs to the new anchor.
	/// </summary>
	public override void ClearData()
	{
		this.HideExpandingAnim();
		if (this._AttachedTallSymbolOwner != null)
		{
			this._AttachedTallSymbolOwner._TallSymbolRefs.Remove(this);
		}
		if (this._TallSymbolRefs.Count > 0)
		{
			ReelSymbol2D reelSymbol2D = this._TallSymbolRefs[this._TallSymbolRefs.Count - 1];
			this._TallSymbolRefs.Remove(reelSymbol2D);
			reelSymbol2D.SetTallSymbol(this._TallSymbolRefs, this._AttachedTallSymbol);
			this._symbolAnimation = null;
		}
		if (this._symbolAnimation != null && !this._tempAnimSet)
		{
			SymbolPoolManager.ReturnToPool(this._symbolAnimation);
			this._symbolAnimation = null;
		}
		else if (this._tempAnimSet)
		{
			UnityEngine.Object.Destroy(this._symbolAnimation.gameObject);
			this._symbolAnimation = null;
			this._tempAnimSet = false;
		}
		if (this._substituteAnimation != null)
		{
			SymbolPoolManager.ReturnToPool(this._substituteAnimation);
			this._substituteAnimation = null;
		}
		base.ClearData();
		this._AttachedTallSymbol = null;
		this._AttachedTallSymbolOwner = null;
		this._overrideAnimationSymbol = null;
		this._dummyExpand = false;
		this._TallSymbolRefs = new List<ReelSymbol2D>();
		this._animating = false;
		this.HideFrame();
		if (this._comet != null)
		{
			// Unity's overloaded null check treats the destroyed comet as null afterward, so
			// `CometExplode` skips it.
			UnityEngine.Object.Destroy(this._comet.gameObject);
		}
	}

	public override void SetVfx(ReelSpinVFXConfiguration vfxConfig)
	{
	}

	/// <summary>
	/// Spawns a comet only when the theme has a bonus-symbol prefab and marks this symbol value as
	/// a fly-by symbol.
	/// </summary>
	public void CreateComet(SymbolSpriteData data)
	{
		if (SlotMachine.instance == null || SlotMachine.instance._themeConfig == null || SlotMachine.instance._themeConfig._fxBonusSymbolPrefab == null || !SlotMachine.instance._themeConfig.IsFlyBySymbol(data._symbolValue))
		{
			return;
		}
		GameObject cometObject = UnityEngine.Object.Instantiate(SlotMachine.instance._themeConfig._fxBonusSymbolPrefab);
		cometObject.transform.SetParent(this._symbolRoot);
		cometObject.transform.localPosition = Vector3.zero;
		this._comet = cometObject.GetComponent<CometController>();
		if (this._comet != null)
		{
			this._comet.Animate(3f);
		}
	}

	private void CometExplode()
	{
		if (this._comet == null)
		{
			return;
		}
		// The comet explodes only when this cell lands on a visible row of its reel; rows outside
		// 0 to `_NumSymbolsVisible`-1 keep it unexploded.
		ReelsConfig.Reel reel = SlotMachine.instance._model._reelsConfig._Reels[this._ReelId];
		if (this._SymbolVisibleId >= 0 && this._SymbolVisibleId < reel._NumSymbolsVisible)
		{
			this._comet.Explode();
		}
	}

	/// <summary>
	/// The branches are checked in order: already animating, override symbol, real expansion, then
	/// the normal path. On the normal path, a covered cell either plays its owner's small animation
	/// itself or lets the owner play with no frame and shows only its own frame. A cell shifted
	/// right along a wide symbol passes the call to the cell `_TallPosX` reels to the left on the
	/// same row.
	/// </summary>
	public override void PlaySymbolAnim(SymbolHighlight symbolHighlight, PaylineController.PaylineAnimationState state, float animTime = 0f, bool showFrame = true)
	{
		if (!base.gameObject.activeInHierarchy)
		{
			return;
		}
		if (this._ignoreAnimation)
		{
			return;
		}
		if (this._animating)
		{
			if (showFrame && this._frame != null && !this._frame.gameObject.activeSelf)
			{
				this._frame.gameObject.SetActive(true);
			}
		}
		else if (this._overrideAnimationSymbol != null)
		{
			this._overrideAnimationSymbol.PlaySymbolAnim(symbolHighlight, state, 0f, true);
		}
		else if (this._isExpanded && !this._dummyExpand)
		{
			if (this._SpriteData._expandingSymbolAnimation != null)
			{
				this.StopCoroutines();
				base.StartCoroutine(this.PlayCustomAnimationCor(OffScreenCameras.AnimationSource.Expanding, state, null, animTime, true, true));
			}
		}
		else
		{
			OffScreenCameras.AnimationSource source = OffScreenCameras.AnimationSource.Normal;
			if (this._AttachedTallSymbolOwner != null)
			{
				if (this._AttachedTallSymbolOwner._symbolAnimation != null && this._AttachedTallSymbolOwner._symbolAnimation._smallAnimForTallSymbol != null)
				{
					source = OffScreenCameras.AnimationSource.Small;
				}
				else
				{
					this._AttachedTallSymbolOwner.PlaySymbolAnim(symbolHighlight, state, animTime, false);
					bool symbolFrameOnWinningPosOnly = SlotMachine.instance._themeConfig._symbolFrameOnWinningPosOnly;
					if (symbolFrameOnWinningPosOnly)
					{
						this.StopCoroutines();
						base.StartCoroutine(this.ShowFrameCor(state, animTime));
					}
					return;
				}
			}
			else if (this._TallPosX > 0)
			{
				ReelSymbol[] symbols = ReelManagerView.instance.GetSymbols(this._ReelId - this._TallPosX, false);
				ReelSymbol reelSymbol = symbols[this._SymbolVisibleId];
				(reelSymbol._AttachedTallSymbolOwner ?? reelSymbol).PlaySymbolAnim(symbolHighlight, state, animTime, false);
			}
			if (this._TallPosX <= 0)
			{
				bool hideSymbol = true;
				// When a small variant exists, the static art stays visible under it rather than
				// being hidden.
				if (this._symbolAnimation != null && this._symbolAnimation._smallAnimForTallSymbol != null)
				{
					source = OffScreenCameras.AnimationSource.Small;
					hideSymbol = false;
				}
				this.StopCoroutines();
				base.StartCoroutine(this.PlayCustomAnimationCor(source, state, (!this._dummyExpand) ? null : this._expandingSymbolAnimation, animTime, showFrame, hideSymbol));
			}
		}
	}

	public void PlaySpecialSymbolAnimation(float animTime, PaylineController.PaylineAnimationState state = null)
	{
		this.StopCoroutines();
		base.StartCoroutine(this.PlayCustomAnimationCor(OffScreenCameras.AnimationSource.Special, state, null, animTime, true, true));
	}

	/// <summary>
	/// With `animTime` at 0 the payline default duration is used. With a payline state, the wait
	/// ends early once the machine is spinning again, unless the phase is `PreReelsStop`. The `this
	/// == null` check catches a cell destroyed during the wait before the art is restored.
	/// </summary>
	private IEnumerator PlayCustomAnimationCor(OffScreenCameras.AnimationSource source, PaylineController.PaylineAnimationState state, SymbolAnimation customAnim = null, float animTime = 0f, bool showFrame = true, bool hideSymbol = true)
	{
		this._animating = true;
		if (hideSymbol)
		{
			this.HideSymbol();
		}
		if (OffScreenCameras.instance != null)
		{
			OffScreenCameras.instance.PlayAnimation(this, source, state, customAnim, true, false);
		}
		if (state != null && showFrame && this._frame != null)
		{
			this._frame.gameObject.SetActive(true);
		}
		float waitTime = (!Mathf.Approximately(animTime, 0f)) ? animTime : SlotMachine._paylineAnimTime;
		float timeStarted = Time.time;
		while (Time.time - timeStarted <= waitTime)
		{
			// Without a payline state the animation simply runs for the full wait time.
			if (state == null)
			{
				yield return 1;
				continue;
			}
			if (SlotMachine.instance._state == SlotMachine.State.Spinning && state._phase != PaylineController.Phase.PreReelsStop)
			{
				break;
			}
			yield return 1;
		}
		if (this == null || base.gameObject == null)
		{
			yield break;
		}
		this.StopPlayingAnimation();
		yield break;
	}

	/// <summary>
	/// Shows only the frame for the same span and stop rules as `PlayCustomAnimationCor`; it is
	/// used when a covered cell's owner plays the animation itself.
	/// </summary>
	private IEnumerator ShowFrameCor(PaylineController.PaylineAnimationState state, float animTime)
	{
		if (state == null)
		{
			yield break;
		}
		if (this._frame != null)
		{
			this._frame.gameObject.SetActive(true);
		}
		float waitTime = (!Mathf.Approximately(animTime, 0f)) ? animTime : SlotMachine._paylineAnimTime;
		float timeStarted = Time.time;
		while (Time.time - timeStarted <= waitTime)
		{
			if (SlotMachine.instance._state == SlotMachine.State.Spinning && state._phase != PaylineController.Phase.PreReelsStop)
			{
				break;
			}
			yield return 1;
		}
		if (this == null || base.gameObject == null)
		{
			yield break;
		}
		this.HideFrame();
		yield break;
	}

	/// <summary>
	/// Pauses the off-screen animation for this cell's visible position, then puts back the static
	/// art and clears the busy flag.
	/// </summary>
	public void StopPlayingAnimation()
	{
		if (OffScreenCameras.instance != null)
		{
			OffScreenCameras.instance.PauseAnimation(this._VisibleSymbolPosition, true);
		}
		this.ShowSymbol();
		this.HideFrame();
		this._animating = false;
	}

	/// <summary>
	/// Returns null unless the theme sets `_handleFrameOnSymbol` and supplies a frame prefab; the
	/// payline colour override is used only when the theme enables it.
	/// </summary>
	private FrameAnimation CreateFrame()
	{
		SlotMachine instance = SlotMachine.instance;
		if (instance == null || !instance._themeConfig._handleFrameOnSymbol)
		{
			return null;
		}
		FrameAnimation result = null;
		FrameAnimation fxSymbolFramePrefab = instance._themeConfig._fxSymbolFramePrefab;
		if (fxSymbolFramePrefab != null)
		{
			result = UnityEngine.Object.Instantiate<FrameAnimation>(fxSymbolFramePrefab);
			result.transform.parent = base.transform;
			result.transform.localPosition = new Vector3(0f, 0f, 0f);
			result.transform.localScale = Vector3.one;
			ColorableObject colorable = result.GetComponent<ColorableObject>();
			if (colorable != null && instance._themeConfig._useCustomPaylinesColor)
			{
				colorable._color = instance._themeConfig._customPaylinesColor;
			}
		}
		return result;
	}

	private void HideFrame()
	{
		if (this._frame != null)
		{
			this._frame.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Resets `_animating` as well, since a stopped coroutine never reaches `StopPlayingAnimation`.
	/// </summary>
	private void StopCoroutines()
	{
		base.StopAllCoroutines();
		this._animating = false;
	}

	public void SetMaskIdToReel()
	{
		// The mask comparison value is 255 without overlapping masks and the mask id itself with
		// them; the animation's `_useReelIdAsMaskMod` flag is passed along only when an animation
		// exists.
		this._UniqueMaskId = FCSymbolMask.GetMaskIdForReel(this._ReelId, this._overlappingMasks, base.gameObject, (!(this._symbolAnimation != null)) ? false : this._symbolAnimation._useReelIdAsMaskMod);
		this._UniqueMaskMask = ((!this._overlappingMasks) ? 255 : this._UniqueMaskId);
		if (this._symbolAnimation != null && this._symbolAnimation._mask != null)
		{
			this._symbolAnimation.SetMaskId(this._UniqueMaskId, this._UniqueMaskMask);
		}
	}
}
