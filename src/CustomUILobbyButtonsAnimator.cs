/*
 * Plays one lobby button's CustomUIAnimation at a time in rotation. Awake collects animations from
 * the options, VIP and buy buttons. For a buy button without its own animation, it takes one from
 * the controller's current button and tracks later replacements through OnBuyButtonUpdated. Update
 * moves to the next animation every ROTATION_TIME seconds, stopping the previous one. Entering the
 * lobby restarts from a random index, and entering a slot machine stops the timer.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using UnityEngine;

public class CustomUILobbyButtonsAnimator : MonoBehaviour
{
	/// <summary>
	/// Seconds each animation plays before the rotation advances.
	/// </summary>
	private const float ROTATION_TIME = 5;

	private tk2dFcButtonWrapper _vipButton;
	private tk2dFcButtonWrapper _buyButton;
	private RectTransform _optionsButton;
	private tk2dFcButtonWrapper _backButton;
	private CustomUIAnimation _currentBuyButton;
	private RectTransform _expManager;
	private CreditBalance _balance;

	private bool _prevFullLoaded;
	private int _currAnimIndex;
	private float _timePlayed;

	private List<CustomUIAnimation> _animations = new List<CustomUIAnimation>();
	/// <summary>
	/// -1 means nothing has played yet, so the first Update starts the animation at _currAnimIndex.
	/// </summary>
	private int _prevAnimIndex = -1;

	private bool _doAnimations = true;

	private void Awake()
	{
		SlotMachine.instance.OnEarlyLoad += OnEnterSlotMachine;
		UiManager.instance._onLobbyShow += OnEnterLobby;

		_optionsButton = (LobbyTopBar.instance._optionsButton.transform as RectTransform);
		if (_optionsButton != null) {
			CustomUIAnimation animation = _optionsButton.GetComponent<CustomUIAnimation>();
			if (animation != null) {
				_animations.Add(animation);
			}
		}

		_vipButton = LobbyBottomBar.instance._vipButton;
		if (_vipButton != null) {
			CustomUIAnimation animation = _vipButton.GetComponent<CustomUIAnimation>();
			if (animation != null) {
				_animations.Add(animation);
			}
		}

		_buyButton = LobbyBottomBar.instance._buyButton;
		if (_buyButton != null) {
			CustomUIAnimation animation = _buyButton.GetComponent<CustomUIAnimation>();
			if (animation != null) {
				_animations.Add(animation);
			}
			else {
				LobbyBuyButtonController button = _buyButton.GetComponent<LobbyBuyButtonController>();
				if (button != null) {
					if (button._currentBuyButton != null) {
						animation = button._currentBuyButton.GetComponent<CustomUIAnimation>();
						if (animation != null) {
							_animations.Add(animation);
						}
					}
					button._onBuyButtonUpdated += OnBuyButtonUpdated;
				}
			}
		}
	}
	
	private void Update()
	{
		if (!_prevFullLoaded && Brain._fullyLoaded) {
			OnEnterLobby();
		}
		_prevFullLoaded = Brain._fullyLoaded;

		if (_doAnimations) {
			// Time only accumulates in the lobby, so the rotation pauses inside a slot machine.
			_timePlayed += Time.deltaTime;
		}
		if (_timePlayed >= ROTATION_TIME) {
			_prevAnimIndex = _currAnimIndex;
			_currAnimIndex++;
			// Example: with 3 animations, index 2 advances and wraps to 0.
			if (_currAnimIndex >= _animations.Count) {
				_currAnimIndex = 0;
			}
		}

		// Any index change, from rotation or from OnEnterLobby's random pick, stops the old
		// animation and plays the new one. The timer and _prevAnimIndex reset only when an
		// animation actually starts.
		if (_currAnimIndex != _prevAnimIndex) {
			if (_prevAnimIndex >= 0 && _prevAnimIndex < _animations.Count && _animations[_prevAnimIndex] != null) {
				_animations[_prevAnimIndex].Stop();
			}
			if (_currAnimIndex < _animations.Count && _animations[_currAnimIndex] != null) {
				_animations[_currAnimIndex].Play();
				_prevAnimIndex = _currAnimIndex;
				_timePlayed = 0;
			}
		}
	}

	private void OnEnterLobby()
	{
		_doAnimations = true;
		_currAnimIndex = UnityEngine.Random.Range(0, _animations.Count);
	}

	private void OnEnterSlotMachine()
	{
		_doAnimations = false;
	}

	/// <summary>
	/// Swaps the previous buy-button animation for the new one, which joins the end of the rotation
	/// order.
	/// </summary>
	private void OnBuyButtonUpdated(GameObject buyButton)
	{
		if (_currentBuyButton != null) {
			_animations.Remove(_currentBuyButton);
		}
		_currentBuyButton = buyButton.GetComponent<CustomUIAnimation>();
		if (_currentBuyButton != null) {
			_animations.Add(_currentBuyButton);
		}
	}
}
