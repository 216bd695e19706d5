/*
 * A chest in a progressive pick game. Show chooses which child view to display, by the game's
 * current round or else at random, and starts an optional hover that Update drives. SetForPicking
 * and UnsetForPicking control whether clicks count. OnClickEvent passes a click through the game
 * delay, the global block and the ready flag to the OnClick handler, which decides acceptance.
 * Show and Hide hand off to their event listeners when any are attached.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;
using DG.Tweening;
using DG.Tweening.Core;
using System;
using UnityEngine.UI;

public class ProgressivePickChest : MonoBehaviour
{
	[System.Serializable]
	public class RoundView
	{
		public int _round;
		public GameObject _view;
	}

	public Button _uGUIButton;

	[HideInInspector] public int _index;
	
	public GameObject[] _randomViews;

	public List<RoundView> _roundViews;

	public ParticleSystem _clickFxPrefab;
	
	public ParticleSystem _highlightFx;

	public Transform _art;

	[HideInInspector] public Transform _t;

	[HideInInspector]public Vector3 _finalPos;

	[HideInInspector]public ProgressivePickGame _game;

	bool _animateHover = false;

	Vector3 _hoveringSpeed;
	float _time;

	public event Func<ProgressivePickChest, bool> OnClick;

	public event Action<ProgressivePickChest> OnStartAnimate;

	public event Action<ProgressivePickChest> OnHideAnimate;

	[HideInInspector]public bool _readyForPicking {get; private set;}

	[HideInInspector]public bool _clickedByUser = false;

	[HideInInspector]
	public int _prizeIndex;

	public bool _idleAnimate = true;

	public bool _playShowAnimation = true;

	public float _amplitudeMultiplier = 1.0f;

	void Awake()
	{
		_t = transform;
		_readyForPicking = false;
		// Falls back to a Button on the same object, which stays non-interactive until
		// SetForPicking.
		if(_uGUIButton == null)
		{
			_uGUIButton = GetComponent<Button>();
		}

		if (_uGUIButton != null)
		{
			_uGUIButton.interactable = false;
		}
	}

	public void Show()
	{
		bool anyEnabled = false;
		// Every round view for the current round is enabled and every other one disabled; several
		// may match.
		if (_roundViews != null && _game != null)
		{
			foreach (var rv in _roundViews)
			{
				if (rv._round == _game.currentRound)
				{
					if (rv._view != null)
					{
						rv._view.SetActive(true);
						anyEnabled = true;
					}
				}
				else
				{
					if (rv._view != null)
					{
						rv._view.SetActive(false);
					}
				}
			}
		}

		// Random views are used only when no round view was enabled. One index from 0 to Length-1
		// is shown and all others hidden.
		if (!anyEnabled && _randomViews.Length > 0)
		{
			int index = UnityEngine.Random.Range(0, _randomViews.Length);
			for (int i = 0; i < _randomViews.Length; i++)
			{
				var ob = _randomViews[i];
				ob.SetActive(index == i);
			}
		}

		if (_idleAnimate)
		{
			_finalPos = _t.localPosition;	
			_hoveringSpeed = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));
			_time = UnityEngine.Random.Range(0f, 5f);
			_animateHover = true;
			// amplitude is set to its target first because HOTween.From animates it from 0 back to
			// this value over half a second, so the hover grows in.
			amplitude = 10f * _amplitudeMultiplier;
			HOTween.From(this, .5f, new TweenParms().Prop("amplitude", 0));
		}

		// Listeners replace the built-in scale-in entirely.
		if (OnStartAnimate != null)
		{
			OnStartAnimate(this);
		}
		else
		{
			if(_playShowAnimation)
				PlayStartShowAnimation();
		}

	}

    void PlayStartShowAnimation()
    {
	    HOTween.From(_t, .5f, new TweenParms().Prop("localScale", new Vector3(0f, 0f, 0f)).Ease(EaseType.EaseOutCirc));
    }

	public float amplitude { get; set; }

	void Update()
	{
		if (_idleAnimate)
		{
			if (_animateHover)
			{
				if (_t != null)
				{
					_time+= Time.deltaTime;
					Vector3 finalPos = _finalPos;
					finalPos.x += amplitude * Mathf.Cos(_hoveringSpeed.x * _time);
					finalPos.y += amplitude * Mathf.Sin(_hoveringSpeed.y * _time);
						
					// The scale pulse follows amplitude: at amplitude 10 it is 0.06, so scale
					// swings between 0.94 and 1.06.
					float acceleration = amplitude * 0.006f;
					var scale = 1 + acceleration * Mathf.Sin(_hoveringSpeed.z * _time);
					_t.localScale = new Vector3(scale, scale, 1);
					_t.localPosition = finalPos;
				}
			}
		}
	}

	public void Hide()
	{
		if (OnHideAnimate != null)
		{
			OnHideAnimate(this);
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	public void SetForPicking()
	{
		if (_uGUIButton != null)
		{
			_uGUIButton.interactable = true;
		}
		_readyForPicking = true;
		_clickedByUser = false;
	}

	public void UnsetForPicking()
	{
		if (_uGUIButton != null)
		{
			_uGUIButton.interactable = false;
		}
		_readyForPicking = false;
	}


	public void OnClickEvent()
	{
		if(_game != null)
		{
			if(_game._pickChestDelay > 0)
			{
				return;
			}
		}

		if(MiniGameBase._blockMinigame)
		{
			return;
		}

		if (!_readyForPicking)
		{
			return;
		}

		if (OnClick != null)
		{
			// Only an accepted pick clears the ready flag and sets the 0.2 s game delay, which the
			// first check uses to reject clicks while it is positive.
			bool accepted = OnClick(this);
			if (accepted)
			{
				_readyForPicking = false;
				if(_game != null)
				{
					_game._pickChestDelay = 0.2f;
				}

				PlayPickFx();
			}
		}
	}

	void PlayPickFx()
	{
		if(_clickFxPrefab != null)
		{
			ParticleSystem pfx = Instantiate(_clickFxPrefab);
			if(pfx != null)
			{
				pfx.transform.parent = _t.parent;
				// The effect goes under the chest's parent at the chest's position offset by -50
				// on z, and is moved to the UI layer.
				pfx.transform.position = _t.position + new Vector3(0,0,-50);
				HelperMethods.ChangeLayer(pfx.gameObject, Layers.uiLayerMask, false);
			}
		}
	}
}
