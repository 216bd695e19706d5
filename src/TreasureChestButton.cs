/*
 * A chest button that can be armed for picking and plays effects when clicked. Awake caches the
 * transform, the starting local position and the Button. SetForPicking re-enables the chest and
 * tweens amplitude from 0 to 5 over 0.9 seconds. OnClickEvent always forwards the click to
 * OnClick, then plays the pick effect on the first click after SetForPicking. That effect stays
 * until OnAnimationStart destroys it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Holoville.HOTween;

public class TreasureChestButton : MonoBehaviour
{
	// hidden
	[HideInInspector] public bool	_wasPicked;
	[HideInInspector]	public Vector3	_finalPos;
	[HideInInspector]	public Transform _t;

	// the chest's button and sprite
	public	Button	_button = null;
	public	SpriteRenderer _sprite;

	// visuals
	public		ParticleSystem _clickFxPrefab;
	public		ParticleSystem _highlightFx;
	public		GameObject	  _highlightFxGO;
	bool				_readyForPicking;

	// events
	public		Action<TreasureChestButton>	OnClick = null;

	// private
	private ParticleSystem _clickFx;

	public float amplitude {
		get;
		set;
	}

	void Awake()
	{
		_t = transform;
		_finalPos = _t.localPosition;
		
		if (_button == null)
		{
			_button = GetComponent<Button>();
		}
	}
	
	void Update()
	{
	}

	public void OnAnimationStart()
	{
		if (_clickFx != null)
		{
			Destroy(_clickFx.gameObject);
		}
	}

	public void SetForPicking()
	{
		if (_button != null)
		{
			_button.interactable = true;
		}
		if (_sprite != null)
		{
			_sprite.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		}

		_wasPicked = false;
		_readyForPicking = true;

		amplitude = 0.0f;
		// HOTween finds the amplitude property by this name string, so the string must match the
		// property name.
		HOTween.To(this, 0.9f, new TweenParms().Prop("amplitude", 5.0f));
	}

	public void MakeDisabled()
	{
		if (_button != null)
		{
			_button.interactable = false;
		}

		enabled = false;
	}
	
	public void OnClickEvent()
	{
		if (OnClick != null)
		{
			OnClick(this);
		}

		// This flag makes the pick effect play only once per SetForPicking call, while OnClick
		// still fires on every click.
		if (_readyForPicking)
		{
			_readyForPicking = false;
			PlayPickFx();
		}
	}

	public void Highlight()
	{
		if(_highlightFxGO != null)
		{
			_highlightFxGO.SetActive(true);
		}

		if(_highlightFx != null)
		{
			_highlightFx.enableEmission = true;
			_highlightFx.Play();
		}
	}

	public void StopHighlight()
	{
		if(_highlightFx != null)
		{
			_highlightFx.Stop();
		}

		if(_highlightFxGO != null)
		{
			_highlightFxGO.SetActive(false);
		}

	}
	
	void PlayPickFx()
	{
		if(_highlightFx != null)
		{
			_highlightFx.Stop();
		}

		if (_clickFxPrefab != null)
		{
			_clickFx = Instantiate(_clickFxPrefab);

			if(_clickFx != null)
			{
				_clickFx.transform.parent = transform.parent;
				_clickFx.transform.position = transform.position + new Vector3(0.0f, 0.0f, -50.0f);
				
				HelperMethods.ChangeLayer(_clickFx.gameObject, LayerMask.NameToLayer("Treasure"), false);
			}
		}
	}
}
