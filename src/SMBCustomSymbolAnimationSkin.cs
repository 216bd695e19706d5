/*
 * Swaps a symbol's visuals by enabling the matching animation group and pointing the sibling
 * SymbolAnimation's fields at that group's objects. Awake subscribes to the SymbolAnimation's
 * attach, play, special play and paytable events, and OnDestroy removes the same handlers. Each
 * handler calls ApplySkin, which asks SymbolAnimationSkinOverrides for skin settings by symbol
 * value and _tag, activates the groups whose names appear in the skin name and deactivates the
 * rest. SetDirty defers a reapply to the next Update, reusing the last symbol and special flag.
 */
using System;
using UnityEngine;

public class SMBCustomSymbolAnimationSkin : MonoBehaviour
{
	private ReelSymbol _symbol;

	private SymbolAnimation _symbolAnimation;

	public string _tag = string.Empty;

	/// <summary>
	/// SetDirty sets this and Update clears it, so several SetDirty calls in one frame cause a
	/// single reapply.
	/// </summary>
	private bool _dirty;

	public AnimationsGroup[] _animationGroups;

	/// <summary>
	/// This fallback value's skin is used for paytable entries when the requested value has no
	/// skin.
	/// </summary>
	public SymbolValue _paytableSymbolValue = SymbolValue.Mid7;

	/// <summary>
	/// This holds the special flag of the last ApplySkin call, so a dirty reapply keeps the same
	/// mode.
	/// </summary>
	private bool _isSpecial;
	
	public void SetDirty()
	{
		_dirty = true;
	}

	private void Awake()
	{
		_symbolAnimation = GetComponent<SymbolAnimation>();
		if (_symbolAnimation != null)
		{
			_symbolAnimation.OnAttach += OnAttach;
			_symbolAnimation.OnPlay += OnPlay;
			_symbolAnimation.OnPlaySpecial += OnPlaySpecial;
			_symbolAnimation.OnPaytableCreate += OnPaytableCreate;
		}
	}

	private void OnDestroy()
	{
		if (_symbolAnimation != null)
		{
			_symbolAnimation.OnAttach -= OnAttach;
			_symbolAnimation.OnPlay -= OnPlay;
			_symbolAnimation.OnPlaySpecial -= OnPlaySpecial;
			_symbolAnimation.OnPaytableCreate -= OnPaytableCreate;
		}
	}

	private void Update()
	{
		if (_dirty)
		{
			_dirty = false;
			if (_symbol != null)
			{
				// The reapply takes the non-playing path, which activates the static sprite.
				ApplySkin(_symbolAnimation, _symbol._SymbolValue, false, false, _isSpecial);
			}
		}
	}

	private void OnAttach(SymbolAnimation anim, ReelSymbol symbol)
	{
		_symbol = symbol;
		ApplySkin(anim, symbol._SymbolValue, false, false, false);
	}

	private void OnPlay(SymbolAnimation anim, ReelSymbol symbol, PaylineController.PaylineAnimationState state)
	{
		_symbol = symbol;
		ApplySkin(anim, symbol._SymbolValue, true, false, false);
	}

	private void OnPlaySpecial(SymbolAnimation anim, ReelSymbol symbol, PaylineController.PaylineAnimationState state)
	{
		_symbol = symbol;
		ApplySkin(anim, symbol._SymbolValue, true, false, true);
	}

	/// <summary>
	/// Paytable entries have no ReelSymbol, so _symbol is left unchanged, and the paytable flag
	/// enables the fallback skin lookup.
	/// </summary>
	public void OnPaytableCreate(SymbolAnimation anim, SymbolValue sv)
	{
		ApplySkin(anim, sv, false, true, false);
	}

	private void ApplySkin(SymbolAnimation anim, SymbolValue symbolValue, bool playing, bool paytable, bool special = false)
	{
		this._isSpecial = special;
		SymbolAnimationSkinOverrides.SkinSettings skin = GetSkin(symbolValue, _tag);
		// A missing skin falls back to _paytableSymbolValue only for paytable requests; otherwise
		// the error is logged and nothing changes.
		if (skin == null)
		{
			if (paytable)
			{
				skin = GetSkin(_paytableSymbolValue, _tag);
				if (skin == null)
				{
					FC.Debug.LogErrorFormat("Skin is null for {0}", _paytableSymbolValue);
					return;
				}
			}
			else
			{
				FC.Debug.LogErrorFormat("Skin is null for {0}", symbolValue);
				return;
			}
		}
		bool groupMatched = false;
		int i = 0;
		for (int count = _animationGroups.Length; i < count; i++)
		{
			AnimationsGroup animationsGroup = _animationGroups[i];
			// Matching is by substring, so one skin can match several groups. For example, groups
			// "A" and "AB" both match skin "AB": both roots are activated, and anim keeps the
			// fields of whichever group comes later in the array.
			if (skin._name.Contains(animationsGroup._name))
			{
				animationsGroup._root.SetActive(true);
				SpriteRenderer spriteRenderer = null;
				GameObject gameObject = null;
				FCSymbolMask animationMask = null;
				GameObject heroLandingAnimation = null;
				FCSymbolMask heroLandingMask = null;
				GameObject blurredStatic = null;
				// A skin name ending in "r" selects the hero variants and hides the normal static
				// and animation. Any other name selects the normal variants and hides the hero
				// objects and the special animation.
				if (skin._name.EndsWith("r"))
				{
					spriteRenderer = animationsGroup._heroStatic;
					gameObject = animationsGroup._heroAnimation;
					animationMask = animationsGroup._heroAnimationMask;
					heroLandingAnimation = animationsGroup._heroLandingAnimation;
					heroLandingMask = animationsGroup._heroLandingMask;
					blurredStatic = animationsGroup._blurredStaticHero;
					if (animationsGroup._static != null)
					{
						animationsGroup._static.gameObject.SetActive(false);
					}
					if (animationsGroup._animation != null)
					{
						animationsGroup._animation.gameObject.SetActive(false);
					}
				}
				else
				{
					spriteRenderer = animationsGroup._static;
					gameObject = animationsGroup._animation;
					animationMask = animationsGroup._animationMask;
					// The hero landing locals stay null here, so anim's second special slots are
					// set to null below and its second child list is not rebuilt.
					blurredStatic = animationsGroup._blurredStatic;
					if (animationsGroup._heroStatic != null)
					{
						animationsGroup._heroStatic.gameObject.SetActive(false);
					}
					if (animationsGroup._heroAnimation != null)
					{
						animationsGroup._heroAnimation.gameObject.SetActive(false);
					}
					if (animationsGroup._heroAnimationMask != null)
					{
						animationsGroup._heroAnimationMask.gameObject.SetActive(false);
					}
					if (animationsGroup._heroLandingAnimation != null)
					{
						animationsGroup._heroLandingAnimation.gameObject.SetActive(false);
					}
					if (animationsGroup._specialAnimation != null)
					{
						animationsGroup._specialAnimation.gameObject.SetActive(false);
					}
				}
				anim._staticAnimationSR = spriteRenderer;
				if (gameObject != null)
				{
					anim._animatedGameObject = gameObject;
				}
				else
				{
					// Without an animated object, the sprite's own GameObject becomes the animated
					// target. On the playing path below, that sprite is then deactivated and at
					// once reactivated as the animated object.
					anim._animatedGameObject = spriteRenderer.gameObject;
				}
				// The child list is reused when present and cleared before Init, so children from
				// a group applied earlier do not remain.
				if (anim._animatedChildren == null)
				{
					anim._animatedChildren = new SymbolAnimation.AnimChildren();
				}
				else
				{
					anim._animatedChildren.Clear();
				}
				anim._animatedChildren.Init(anim._animatedGameObject);
				anim._mask = animationMask;
				anim._specialAnimatedGameObject = animationsGroup._specialAnimation;
				anim._specialAnimationMask = animationsGroup._specialAnimationMask;
				anim._specialAnimatedGameObject2 = heroLandingAnimation;
				anim._specialAnimationMask2 = heroLandingMask;
				anim._blurredStatic = blurredStatic;
				if (heroLandingAnimation != null)
				{
					if (anim._special2AnimatedChildren == null)
					{
						anim._special2AnimatedChildren = new SymbolAnimation.AnimChildren();
					}
					else
					{
						anim._special2AnimatedChildren.Clear();
					}
					anim._special2AnimatedChildren.Init(heroLandingAnimation);
				}
				if (playing)
				{
					if (special)
					{
						animationsGroup._specialAnimation.SetActive(true);
						spriteRenderer.gameObject.SetActive(false);
						gameObject.SetActive(false);
					}
					else
					{
						spriteRenderer.gameObject.SetActive(false);
						anim._animatedGameObject.SetActive(true);
					}
				}
				else
				{
					// When not playing, only the static sprite is enabled; the animated object's
					// active state is left as it was.
					spriteRenderer.gameObject.SetActive(true);
				}
				groupMatched = true;
			}
			else
			{
				animationsGroup._root.SetActive(false);
			}
		}
		// This is logged when no group name is contained in the skin name, which leaves every
		// group root deactivated.
		if (!groupMatched)
		{
			FC.Debug.LogErrorFormat("Skin not set {0}", skin._name);
		}
	}

	private SymbolAnimationSkinOverrides.SkinSettings GetSkin(SymbolValue val, string tag)
	{
		// Without an overrides instance every lookup yields null, which ApplySkin treats as a
		// missing skin.
		if (SymbolAnimationSkinOverrides.instance == null)
		{
			return null;
		}
		return SymbolAnimationSkinOverrides.instance.GetSkin(val, tag);
	}

	[Serializable]
	public class AnimationsGroup
	{
		public string _name;

		public GameObject _root;

		public SpriteRenderer _static;

		public GameObject _animation;

		public FCSymbolMask _animationMask;

		public SpriteRenderer _heroStatic;

		public GameObject _heroAnimation;

		public FCSymbolMask _heroAnimationMask;

		public GameObject _heroLandingAnimation;

		public FCSymbolMask _heroLandingMask;

		public GameObject _specialAnimation;

		public FCSymbolMask _specialAnimationMask;

		public GameObject _blurredStatic;
		
		public GameObject _blurredStaticHero;
	}
}
