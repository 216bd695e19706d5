/*
 * Picks a named skin for this symbol from the shared SymbolAnimationSkinOverrides registry, keyed
 * by _symbol and _tag, and applies it: Spine skeletons switch skin, the matching part is shown and
 * its sprite, animated object and mask are handed to the SymbolAnimation, and every other part is
 * hidden. It runs on attach, on play, and on the next Update after SetDirty. It also answers the
 * normal sprite request with the matching part's sprite.
 */
using UnityEngine;

public class SymbolAnimationSkin : MonoBehaviour
{
	public SymbolValue _symbol;
	public string _tag = string.Empty;
	public SkeletonAnimation[] _skeletonAnimations;
	public NamedColoredPart[] _parts;

	private SymbolAnimation _symbolAnimation;

	private bool _dirty;

	[System.Serializable]
	public class NamedColoredPart
	{
		public string _color;
		public GameObject _gameObject;
		public Sprite _sprite;
		public GameObject _animatedGameObject;
		public FCSymbolMask _mask;
	}

	/// <summary>
	/// Deferred, so several changes in one frame lead to a single ApplySkin in the next Update.
	/// </summary>
	public void SetDirty()
	{
		_dirty = true;
	}

	void Awake()
	{
		_symbolAnimation = GetComponent<SymbolAnimation>();

		if (_symbolAnimation != null)
		{
			_symbolAnimation.OnAttach += OnAttach;
			_symbolAnimation.OnPlay += OnPlay;
			_symbolAnimation.OnGetNormalSprite += OnGetNormalSprite;
		}
	}

	void Update()
	{
		if (_dirty)
		{
			_dirty = false;
			ApplySkin(_symbolAnimation);
		}
	}

	void OnAttach(SymbolAnimation anim, ReelSymbol symbol)
	{
        ApplySkin(anim);
    }

	void OnPlay(SymbolAnimation anim, ReelSymbol symbol, PaylineController.PaylineAnimationState state)
	{
		// Passing playing swaps the live animated object: the one currently on the SymbolAnimation
		// is hidden and the matching part's is shown.
		ApplySkin(anim, null, true);
	}

	void ApplySkin(SymbolAnimation anim, SpriteRenderer sr = null, bool playing = false)
	{
		if (SymbolAnimationSkinOverrides.instance == null)
		{
			return;
		}

		SymbolAnimationSkinOverrides.SkinSettings settings = SymbolAnimationSkinOverrides.instance.GetSkin(_symbol, _tag);

		if (settings == null)
		{
			return;
		}

		foreach (var ska in _skeletonAnimations)
		{
			if (ska != null && ska.skeleton != null)
			{
				ska.skeleton.SetSkin(settings._name);
			}
		}

		foreach (var part in _parts)
		{
			// A part matches when its _color string equals the skin name; for example, skin "gold"
			// shows only parts whose _color is "gold".
			if (part._color == settings._name)
			{
				if (part._gameObject != null)
				{
					part._gameObject.SetActive(true);
				}

				if (sr != null)
				{
					sr.sprite = part._sprite;
				}

				if (anim != null)
				{
					if (anim._staticAnimationSR != null)
					{
						anim._staticAnimationSR.sprite = part._sprite;
					}

					if (playing)
					{
						anim._animatedGameObject.SetActive(false);
						part._animatedGameObject.SetActive(true);
					}

					// Handed over even when not playing, so later SymbolAnimation code sees this
					// part's animated object and mask.
					anim._animatedGameObject = part._animatedGameObject;
					anim._mask = part._mask;
				}
			}
			else
			{
				if (part._gameObject != null)
				{
					part._gameObject.SetActive(false);
				}
			}
		}
	}

	Sprite OnGetNormalSprite(SymbolAnimation anim)
	{
        if (SymbolAnimationSkinOverrides.instance == null)
        {
            return null;
        }

        var settings = SymbolAnimationSkinOverrides.instance.GetSkin(_symbol, _tag);

        if (settings == null)
        {
            return null;
        }

        for (int i = 0, iMax = _parts.Length; i < iMax; ++i)
        {
            var part = _parts[i];

            if (part._color == settings._name && part._sprite != null)
            {
                return part._sprite;
            }
        }

        return null;
	}
};
