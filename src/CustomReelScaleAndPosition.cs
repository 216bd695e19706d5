/*
 * Repositions and rescales the slot machine's reel holder when the component starts, choosing
 * among inspector-set layouts by tournament state, widescreen flag and aspect ratio, and puts the
 * saved original transform back on destroy. Awake starts a coroutine that can wait a frame, then
 * reads the shared SlotMachine, decides the tournament layout and records the old position and
 * scale. It applies the new values, shifts each reel by a per-index offset, and optionally
 * subscribes to free-spin events. Those handlers tween the holder to free-spin values and back to
 * the base layout. OnDestroy writes back the values the coroutine saved.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class CustomReelScaleAndPosition : MonoBehaviour {
	/// <summary>
	/// Both ratios are matched against Brain._aspectRatio with Mathf.Approximately, so only a value
	/// within float tolerance of 1.5 or 1.6 picks the custom layout.
	/// </summary>
	private const float ASPECT_RATIO_3_TO_2 = 1.5f;

	private const float ASPECT_RATIO_16_TO_10 = 1.6f;

	public Vector3 _reelScaleAdjustment = Vector3.one;

	public Vector3 _reelScaleAdjustmentTablet = Vector3.one;

	public Vector3 _reelScaleAdjustmentTournament = Vector3.one;

	public Vector3 _reelScaleAdjustmentTabletTournament = Vector3.one;

	/// <summary>
	/// When set, the coroutine waits until the end of the first frame before reading
	/// SlotMachine.instance and changing anything.
	/// </summary>
	public bool _delayOneFrame;

	[Header("Default")]
	public Vector3 _reelPos;

	public Vector3 _reelPosTablet;

	[Header("Tournament")]
	public Vector3 _reelPosTournament;

	public Vector3 _reelPosTabletTournament;

	/// <summary>
	/// Reel i is moved by i times this vector, added to its current position; with (0.1, 0, 0),
	/// reel 0 stays put and reel 2 moves 0.2 along x.
	/// </summary>
	[SerializeField]
	private Vector3 _reelLeftToRightOffset;

	[SerializeField]
	[Header("FS")]
	private bool _useCustomPositionForFreeSpins;

	[SerializeField]
	private Vector3 _reelPosFS;

	[SerializeField]
	private Vector3 _reelPosFSTablet;
	
	[SerializeField]
	private Vector3 _reelPosFSTournament;
	
	[SerializeField]
	private Vector3 _reelPosFSTabletTournament;

	[SerializeField]
	private Vector3 _reelScaleFS = Vector3.one;

	[SerializeField]
	private Vector3 _reelScaleFSTablet = Vector3.one;
	
	[SerializeField]
	private Vector3 _reelScaleFSTournament = Vector3.one;
	
	[SerializeField]
	private Vector3 _reelScaleFSTabletTournament = Vector3.one;

	[SerializeField]
	[Header("3 To 2")]
	private bool _useCustomPosAndScale3To2;

	[SerializeField]
	private Vector3 _reelPos3To2;

	[SerializeField]
	private Vector3 _reelScale3To2;
	
	[SerializeField]
	private Vector3 _reelPosTournament3To2;
	
	[SerializeField]
	private Vector3 _reelScaleTournament3To2;

	[SerializeField]
	[Header("16 To 10")]
	private bool _useCustomPosAndScale16To10;

	[SerializeField]
	private Vector3 _reelPos16To10;

	[SerializeField]
	private Vector3 _reelScale16To10;
	
	[SerializeField]
	private Vector3 _reelPosTournament16To10;
	
	[SerializeField]
	private Vector3 _reelScaleTournament16To10;

	private SlotMachine _slotMachine;

	private Vector3 _oldPos;

	private Vector3 _oldScale;

	/// <summary>
	/// Decided once in the coroutine and reused by both free-spin handlers, so a later tournament
	/// change is not picked up.
	/// </summary>
	private bool _useTournamentLayout;

	private void Awake() {
		StartCoroutine(SetReelScaleAndPositionCor());
	}

	private void OnDestroy() {
		_slotMachine._reelsHolder.localPosition = _oldPos;
		_slotMachine._reelsHolder.localScale = _oldScale;
		// Unsubscribes under the same flag that governed subscription.
		if (_useCustomPositionForFreeSpins) {
			_slotMachine.OnStartFreeSpins -= OnStartFreeSpins;
			_slotMachine.OnAfterFreeSpinsSummary -= OnAfterFreeSpinsSummary;
		}
	}

	/// <summary>
	/// Free spins use only the widescreen and tournament choices; the 3:2 and 16:10 overrides play
	/// no part here.
	/// </summary>
	private void OnStartFreeSpins(int fs) {
		Vector3 pos = Vector3.zero;
		Vector3 scale = Vector3.zero;
		if (_useTournamentLayout) {
			pos = Brain._widescreen ? _reelPosFSTournament : _reelPosFSTabletTournament;
			scale = Brain._widescreen ? _reelScaleFSTournament :  _reelScaleFSTabletTournament;
		} else {
			pos = Brain._widescreen ? _reelPosFS : _reelPosFSTablet;
			scale = Brain._widescreen ? _reelScaleFS : _reelScaleFSTablet;
		}
		ChangePosition(pos);
		ChangeScale(scale);
	}

	/// <summary>
	/// Returns to the base layout with the same priority the coroutine uses, written as an if/else
	/// chain: 3:2, then 16:10, then widescreen, then tablet.
	/// </summary>
	private void OnAfterFreeSpinsSummary(double fsWin) {
		Vector3 pos = Vector3.zero;
		Vector3 scale = Vector3.zero;
		if (_useCustomPosAndScale3To2 && Mathf.Approximately(Brain._aspectRatio, ASPECT_RATIO_3_TO_2)) {
			pos = _useTournamentLayout ? _reelPosTournament3To2 : _reelPos3To2;
			scale = _useTournamentLayout ? _reelScaleTournament3To2 : _reelScale3To2;
		}
		else if (_useCustomPosAndScale16To10 && Mathf.Approximately(Brain._aspectRatio, ASPECT_RATIO_16_TO_10)) {
			pos = _useTournamentLayout ? _reelPosTournament16To10 : _reelPos16To10;
			scale = _useTournamentLayout ? _reelScaleTournament16To10 : _reelScale16To10;
		} else if (Brain._widescreen) {
			pos = _useTournamentLayout ? _reelPosTournament : _reelPos;
			scale = _useTournamentLayout ? _reelScaleAdjustmentTournament : _reelScaleAdjustment;
		} else {
			pos = _useTournamentLayout ? _reelPosTabletTournament : _reelPosTablet;
			scale = _useTournamentLayout ? _reelScaleAdjustmentTabletTournament : _reelScaleAdjustmentTablet;
		}
		ChangePosition(pos);
		ChangeScale(scale);
	}

	private void ChangePosition(Vector3 pos) {
		// Kills a running move with this ID before starting a 0.3 s tween, so two moves never
		// fight; scale uses ID + 1 so the two tweens don't cancel each other.
		DOTween.Kill(GetInstanceID());
		_slotMachine._reelsHolder.DOLocalMove(pos, 0.3f).SetId(GetInstanceID());
	}

	private void ChangeScale(Vector3 scale) {
		DOTween.Kill(GetInstanceID() + 1);
		_slotMachine._reelsHolder.DOScale(scale, 0.3f).SetId(GetInstanceID() + 1);
	}

	private IEnumerator SetReelScaleAndPositionCor() {
		if (_delayOneFrame) {
			yield return new WaitForEndOfFrame();
		}
		_slotMachine = SlotMachine.instance;
		// Since && binds tighter than ||, the layout is used either when the theme has a
		// tournament that is not progressive and the player entered it, or when timed-event quests
		// are active.
		_useTournamentLayout = TournamentDataManager.instance.TryGetProgressiveTournament(_slotMachine._themeConfig._id) == null 
			                       && TournamentDataManager.instance.TournamentForThemeExists(_slotMachine._themeConfig._id)
			                       && UiManager.instance._enterTournament
			                       || TimedEventQuestsManager.instance != null && TimedEventQuestsManager.instance.HasActiveQuests();
		_oldPos = _slotMachine._reelsHolder.localPosition;
		// Later assignments win: tablet is the default, widescreen replaces it, and a matching
		// aspect-ratio override replaces both.
		Vector3 newPos = _useTournamentLayout ? _reelPosTabletTournament : _reelPosTablet;
		if (Brain._widescreen) {
			newPos = _useTournamentLayout ? _reelPosTournament : _reelPos;
		}
		if (_useCustomPosAndScale3To2 && Mathf.Approximately(Brain._aspectRatio, ASPECT_RATIO_3_TO_2)) {
			newPos = _useTournamentLayout ? _reelPosTournament3To2 : _reelPos3To2;
		}
		if (_useCustomPosAndScale16To10 && Mathf.Approximately(Brain._aspectRatio, ASPECT_RATIO_16_TO_10)) {
			newPos = _useTournamentLayout ? _reelPosTournament16To10 : _reelPos16To10;
		}
		_slotMachine._reelsHolder.localPosition = newPos;
		// The original scale is captured before being replaced, so OnDestroy can put it back.
		_oldScale = _slotMachine._reelsHolder.localScale;
		Vector3 newScale = _useTournamentLayout ? _reelScaleAdjustmentTabletTournament : _reelScaleAdjustmentTablet;
		if (Brain._widescreen) {
			newScale = _useTournamentLayout ? _reelScaleAdjustmentTournament : _reelScaleAdjustment;
		}
		if (_useCustomPosAndScale3To2 && Mathf.Approximately(Brain._aspectRatio, ASPECT_RATIO_3_TO_2)) {
			newScale = _useTournamentLayout ? _reelScaleTournament3To2 : _reelScale3To2;
		}
		if (_useCustomPosAndScale16To10 && Mathf.Approximately(Brain._aspectRatio, ASPECT_RATIO_16_TO_10)) {
			newScale = _useTournamentLayout ? _reelScaleTournament16To10 : _reelScale16To10;
		}
		_slotMachine._reelsHolder.localScale = newScale;
		// Every reel is shifted, including reel 0 by a zero offset.
		for (int i = 0; i < ReelManagerView.instance._NumReels; i++) {
			ReelController reel = ReelManagerView.instance.GetReel(i);
			reel.transform.localPosition += i * _reelLeftToRightOffset;
		}

		// Handlers are hooked only after the base layout is in place.
		if (_useCustomPositionForFreeSpins) {
			_slotMachine.OnStartFreeSpins += OnStartFreeSpins;
			_slotMachine.OnAfterFreeSpinsSummary += OnAfterFreeSpinsSummary;
		}
	}
}
