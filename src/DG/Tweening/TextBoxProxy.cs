/*
 * Wraps up to three text renderers found on this object or below it (a TextMeshPro, a
 * TextMeshProUGUI and a SpriteFontTextMesh), plus optional child proxies, so callers set text,
 * colors and font sizes in one place and every present target receives them. Awake runs Init,
 * which resolves the renderers; text set before that is held in _value and replayed when Init
 * ends. Getters read TextMeshPro first, then TextMeshProUGUI, and fall back to white, 0 or false.
 * The DOTween extensions animate through the color property, so a tween also reaches the child
 * proxies.
 */
using System;
using DG.Tweening;
using UnityEngine;
using TMPro;

namespace DG.Tweening
{
	/// <summary>
	/// DOTween shortcuts for TextBoxProxy; both register the proxy as the tween target with
	/// SetTarget, so DOTween calls that kill or query by target find these tweens.
	/// </summary>
	public static class FCShortcutExtensions{

		/// <summary>
		/// Tweens only the alpha of color toward endValue, leaving RGB as it is at each step.
		/// </summary>
		public static Tweener DOFade(this global::TextBoxProxy target, float endValue, float duration)
		{
			return DOTween.ToAlpha(() => target.color, x => target.color = x, endValue, duration).SetTarget(target);
		}

		public static Tweener DOColor(this global::TextBoxProxy target, Color endValue, float duration)
		{
			return DOTween.To(()=> target.color, x => target.color = x, endValue, duration).SetTarget(target);
		}
	}
}

/// <summary>
/// ExecuteInEditMode makes Awake and Start run in the editor too, so renderers get resolved while a
/// scene is being edited.
/// </summary>
[ExecuteInEditMode]
public class TextBoxProxy : MonoBehaviour
{
	public bool _useChildTexts = false;
	/// <summary>
	/// Only consulted when _useChildTexts is true; if left empty, Init fills it with every
	/// TextBoxProxy below this object.
	/// </summary>
	public TextBoxProxy[] _childTexts;
	
	public TextMeshPro _tmpro;
	public TextMeshProUGUI _tmProUGUI;
	public SpriteFontTextMesh _sf;
	/// <summary>
	/// Put in front of every text set on this proxy; child proxies get the text without it and add
	/// their own.
	/// </summary>
	public string _prefix;

	/// <summary>
	/// Holds the prefixed text even before Init, so the getter returns what will be shown.
	/// </summary>
	protected string _value = string.Empty;
	protected bool _initialized;
	protected bool _waitingForTextSet;

	private void Awake()
	{
		Init();
	}

	private void Init()
	{
		if (_useChildTexts)
		{
			if (_childTexts == null || _childTexts.Length == 0)
			{
				// This search also returns this object itself, which is left out of the list.
				_childTexts = Array.FindAll(GetComponentsInChildren<TextBoxProxy>(), t => t != this);
			}
		}

		// Each renderer is looked up on this object first, then on the first matching descendant;
		// one assigned in the inspector is kept.
		if (_tmpro == null)
		{
			_tmpro = GetComponent<TextMeshPro>();
			if (_tmpro == null)
			{
				_tmpro = GetComponentInChildren<TextMeshPro>();
			}
		}
		
		if (_tmProUGUI == null)
		{
			_tmProUGUI = GetComponent<TextMeshProUGUI>();
			if (_tmProUGUI == null)
			{
				_tmProUGUI = GetComponentInChildren<TextMeshProUGUI>();
			}
		}

		if (_sf == null)
		{
			_sf = GetComponent<SpriteFontTextMesh>();
			if (_sf == null)
			{
				_sf = GetComponentInChildren<SpriteFontTextMesh>();
			}
		}

		_initialized = true;
		// Text set before Init was stored with the prefix already added; stripping that many
		// leading characters recovers the raw value so the setter adds the prefix only once. With
		// prefix "x" and text "5", _value was "x5" and Substring(1) gives "5".
		if (_waitingForTextSet)
		{
			_waitingForTextSet = false;
			text = _value.Substring((_prefix ?? string.Empty).Length);
		}
	}

	void Start()
	{
		if (_waitingForTextSet)
		{
			_waitingForTextSet = false;
			text = _value;
		}
	}

	/// <summary>
	/// Calls cb on each non-null child proxy, and only when _useChildTexts is on; an empty array
	/// means no calls.
	/// </summary>
	public void UpdateChildTexts(Action<TextBoxProxy> cb)
	{
		if (_useChildTexts && _childTexts != null)
		{
			for (int i = 0, cnt = _childTexts.Length; i < cnt; i++)
			{
				if (_childTexts[i] != null)
				{
					cb.Invoke(_childTexts[i]);
				}
			}
		}
	}

	public virtual string text 
	{
		get
		{
			return _value;
		}
		set
		{
			_value = _prefix + value;

			// Before Init the renderers may not be found yet, so the value is only recorded and
			// flagged for Init to apply.
			if (!_initialized)
			{
				_waitingForTextSet = true;
				return;
			}
			
			// Children get the raw value, not _value, so this proxy's prefix is not repeated in
			// them.
			UpdateChildTexts((tbp) =>
			{
				tbp.text = value;
			});

			if (_tmpro != null)
			{
				_tmpro.text = _value;
			}
			
			if (_tmProUGUI != null)
			{
				_tmProUGUI.text = _value;	
			}

			if (_sf != null)
			{
				// The sprite font mesh only takes text; the color and size setters skip it.
				_sf._text = _value;
			}
		}
	}

	/// <summary>
	/// Setting also reaches the children, but getting reads only this proxy's renderers.
	/// </summary>
	public Color color
	{
		get
		{
			if (_tmpro != null)
			{
				return _tmpro.color;
			}

			if (_tmProUGUI != null)
			{
				return _tmProUGUI.color;
			}

			return Color.white;
		}

		set
		{
			if (_tmpro != null)
			{
				_tmpro.color = value;
			}

			if (_tmProUGUI != null)
			{
				_tmProUGUI.color = value;
			}
			
			UpdateChildTexts((tbp) =>
			{
				tbp.color = value;
			});
		}
	}
	
	/// <summary>
	/// Maps to the TextMeshPro outline color.
	/// </summary>
	public Color color2
	{
		get
		{
			if (_tmpro != null)
			{
				return _tmpro.outlineColor;
			}

			if (_tmProUGUI != null)
			{
				return _tmProUGUI.outlineColor;
			}

			return Color.white;
		}

		set
		{
			if (_tmpro != null)
			{
				_tmpro.outlineColor = value;
			}

			if (_tmProUGUI != null)
			{
				_tmProUGUI.outlineColor = value;
			}
			
			UpdateChildTexts((tbp) =>
			{
				tbp.color2 = value;
			});
		}
	}
	
	public float Size
	{
		get
		{
			if (_tmpro != null)
			{
				return _tmpro.fontSize;
			}

			if (_tmProUGUI != null)
			{
				return _tmProUGUI.fontSize;
			}

			return 0;
		}

		set
		{
			if (_tmpro != null)
			{
				_tmpro.fontSize = value;
			}

			if (_tmProUGUI != null)
			{
				_tmProUGUI.fontSize = value;
			}
			
			UpdateChildTexts((tbp) =>
			{
				tbp.Size = value;
			});
		}
	}
	
	public bool AutoSizing
	{
		get
		{
			if (_tmpro != null)
			{
				return _tmpro.enableAutoSizing;
			}

			if (_tmProUGUI != null)
			{
				return _tmProUGUI.enableAutoSizing;
			}

			return false;
		}

		set
		{
			if (_tmpro != null)
			{
				_tmpro.enableAutoSizing = value;
			}

			if (_tmProUGUI != null)
			{
				_tmProUGUI.enableAutoSizing = value;
			}
			
			UpdateChildTexts((tbp) =>
			{
				tbp.AutoSizing = value;
			});
		}
	}

	public float MaxSize
	{
		get
		{
			if (_tmpro != null)
			{
				return _tmpro.fontSizeMax;
			}

			if (_tmProUGUI != null)
			{
				return _tmProUGUI.fontSizeMax;
			}

			return 0;
		}

		set
		{
			if (_tmpro != null)
			{
				_tmpro.fontSizeMax = value;
			}

			if (_tmProUGUI != null)
			{
				_tmProUGUI.fontSizeMax = value;
			}
			
			UpdateChildTexts((tbp) =>
			{
				tbp.MaxSize = value;
			});
		}
	}

	public float LineSpacing
	{
		get
		{
			if (_tmpro != null)
			{
				return _tmpro.lineSpacing;
			}

			if (_tmProUGUI != null)
			{
				return _tmProUGUI.lineSpacing;
			}

			return 0;
		}

		set
		{
			if (_tmpro != null)
			{
				_tmpro.lineSpacing = value;
			}

			if (_tmProUGUI != null)
			{
				_tmProUGUI.lineSpacing = value;
			}

			if (_useChildTexts && _childTexts != null)
			{
				for (int i = 0; i < _childTexts.Length; i++)
				{
					_childTexts[i].LineSpacing = value;
				}
			}
		}
	}

	/// <summary>
	/// With a duration near zero the alpha is set at once; otherwise a tween runs toward fadeValue
	/// or, with from set, starts at fadeValue and returns to the current alpha. The same call is
	/// then repeated on each child.
	/// </summary>
	public void FadeColor(float fadeValue, float duration, bool from = false)
	{
		if (Mathf.Approximately(0, duration))
		{
			color = new Color(color.r, color.g, color.b, fadeValue);
		}
		else if (from)
		{
			DOTween.ToAlpha(() => color, x => color = x, fadeValue, duration).From();
		}
		else
		{
			DOTween.ToAlpha(() => color, x => color = x, fadeValue, duration);
		}

		UpdateChildTexts((tbp) =>
		{
			tbp.FadeColor(fadeValue, duration, from);
		});
	}
	
	/// <summary>
	/// Returns false and does nothing when textbox is null or a destroyed Unity object, since
	/// Unity's != treats both as null.
	/// </summary>
	public static bool SafeSetText(TextBoxProxy textbox, string text)
	{
		if (textbox != null)
		{
			textbox.text = text;
			return true;
		}

		return false;
	}
}
