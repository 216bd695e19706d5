/*
 * Shows whether respin assist is on for the current bet and plays the effects tied to it. Awake
 * finds the CustomInstaPayRespins mechanic and subscribes to slot machine events. Each bet change
 * compares the bet with the mechanic's threshold to grey or light the panel. Free spins disable
 * the panel's button until their summary has been shown. Start hooks the mechanics view so each
 * added assist symbol gets a curved trail flying to it, and OnDestroy removes the handlers added
 * in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using FC;
using Sirenix.OdinInspector;
using Spine;
using UnityEngine;
using UnityEngine.UI;
using AnimationState = Spine.AnimationState;
using Debug = UnityEngine.Debug;

public class CustomInstaPayRespinsAssistUI : MonoBehaviour
{
	public Image _background;
	public TextBoxProxy _text;
	public Color _greyColor;

	public Transform _trailAnim;
	public FCSoundClip _activationSound;
	public SkeletonAnimation _activationAnimation;
	public float _animTime;
	public float _curvePower;
	public Transform _vfxSpawnPos;

	CustomInstaPayRespins _mechanic;
	/// <summary>
	/// Starts true, so a first bet below the threshold greys the panel, while a first bet at or
	/// above it leaves the scene's own look untouched.
	/// </summary>
	bool _active;
	/// <summary>
	/// Stays true only through the first bet update, so the state shown at load plays no sound or
	/// animation.
	/// </summary>
	bool _firstLoad;

	void Awake()
	{
		_mechanic = SlotMachine.instance._model.GetCustomMechanics<CustomInstaPayRespins>();

		if (_mechanic == null)
			FC.Debug.LogError("CustomInstaPayRespinsAssistUI.Awake: Missing CustomInstaPayRespins mechanic.");

		_firstLoad = true;
		_active = true;

		SlotMachine.instance.OnBetAmountChange += OnBetUpdated;
		SlotMachine.instance.OnStartFreeSpins += OnFreespinStart;
		SlotMachine.instance.OnAfterFreeSpinsSummary += AfterFreespinSummary;
	}

	void OnDestroy()
	{
		SlotMachine.instance.OnBetAmountChange -= OnBetUpdated;
		SlotMachine.instance.OnStartFreeSpins -= OnFreespinStart;
		SlotMachine.instance.OnAfterFreeSpinsSummary -= AfterFreespinSummary;
	}

	void OnFreespinStart(int spins)
	{
		EnableRespinAssistUI(false);
	}

	void AfterFreespinSummary(double i)
	{
		EnableRespinAssistUI(true);
	}

	void EnableRespinAssistUI(bool enable)
	{
		_background.GetComponent<Button>().interactable = enable;
	}

	void OnBetUpdated(double betAmount)
	{
		UpdateUi(betAmount);

		_firstLoad = false;
	}

	/// <summary>
	/// Acts only when the state flips: with a threshold of 100, going from 50 to 150 lights the
	/// panel, while going from 150 to 200 does nothing.
	/// </summary>
	void UpdateUi(double betAmount)
	{
		if (betAmount >= _mechanic._respinAssistBetThreshold && !_active)
		{
			_background.color = Color.white;
			_text.color = Color.white;
			_text.text = "RESPIN ASSIST ON";
			_active = true;

			if (!_firstLoad)
			{
				AudioPlayer.instance.PlaySoundEffect(_activationSound);

				// The animation is not restarted while it is still showing; the Complete handler
				// hides it again when it ends.
				if (!_activationAnimation.gameObject.activeSelf)
				{
					_activationAnimation.gameObject.SetActive(true);
					_activationAnimation.Reset();
					_activationAnimation.state.Complete += (state, index, count) =>
					{
						_activationAnimation.gameObject.SetActive(false);
					};
				}
			}
		}
		else if (betAmount < _mechanic._respinAssistBetThreshold && _active)
		{
			_background.color = _greyColor;
			_text.color = _greyColor;
			_text.text = "RESPIN ASSIST OFF";
			_active = false;
		}
	}

	void Start()
	{
		var machineView = SlotMachine.instance.GetMechanicsView<CustomInstaPayRespinsView>();
		machineView.OnRespinAssistSymbolAdded += OnRespinAssistSymbolAdded;
		_activationAnimation.gameObject.SetActive(false);

		// With override on, order -1 draws this canvas behind canvases left at the default order
		// 0.
		var thisCanvas = GetComponent<Canvas>();
		thisCanvas.overrideSorting = true;
		thisCanvas.sortingOrder = -1;
	}

	/// <summary>
	/// Spawns a trail at _vfxSpawnPos, moves it on a curve to the symbol and destroys it on
	/// arrival, returning the flight time.
	/// </summary>
	float OnRespinAssistSymbolAdded(Vector3 newSymbol)
	{
		var anim = FCUtils.InstantiateAsChild(_trailAnim, _vfxSpawnPos);

		var tween = anim.DOCurvedMove2D(newSymbol, _curvePower, _animTime)
			.OnComplete(() =>
			{
				Destroy(anim.gameObject);
			});

		return _animTime;
	}

	public void ShowInfoScreen()
	{
		// If the UI manager takes the click into its cache, nothing else happens now; otherwise
		// the tutorial is queued behind any busy window.
		if (UiManager.instance.CacheSlotMachineButtonClick(ShowInfoScreen))
			return;

		WindowManager.instance.TryShowWindow(
			new WindowRequest(SlotMachine.instance._themeConfig._tutorialWindow.gameObject, "machineTutorial"),
			BusyBehaviour.Queue);
	}
}
