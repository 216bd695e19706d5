/*
 * Runs the on-screen part of a slot respin feature on top of the main reel grid. When machine
 * setup completes, InitReels builds a hidden single-symbol reel and a hidden jackpot-landing
 * effect for every grid cell, plus the message bar effects; DoRespins depends on those arrays.
 * DoRespins is a coroutine that moves the chosen symbols onto those per-cell reels and spins them
 * in rounds read from the mechanic's respin results. It then optionally plays a grand jackpot
 * banner, spins multiplier reels over jackpot symbols that carry a multiplier, and flies each
 * jackpot prize to the win counter. The reel-stop callbacks share _oversizedSymbolReels and
 * _doMessageBarVfx with the running coroutine.
 */
using DG.Tweening;
using Spine;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DragonsPearlMechanicView : MonoBehaviour {

	/// <summary>
	/// Value the respin counter shows at the start, and the value it returns to after any round
	/// that lands at least one jackpot.
	/// </summary>
	private const int RESPIN_START_COUNT = 3;

	public FCSoundClip _respinStartSound;
	public FCSoundClip _jpSymbolLand;
	public FCSoundClip _multiplierRespinStart;
	public FCSoundClip _multiplierRespinSpin;
	public FCSoundClip _multiplierRespinEnd;
	public FCSoundClip _jpTrail;
	public FCSoundClip _respinRecharge;
	public float _afterRespinStartSoundDelay;

	public ReelsConfigAsset _reelConfig;
	public ReelSymbol _symbolPrefab;
	/// <summary>
	/// Base symbol count for a respin; _spinTime divided by this gives the time per symbol, which
	/// keeps later, longer spins at the same speed.
	/// </summary>
	public int _numSymbolsToSpin;
	public float _spinTime;
	public float _spinDelay;
	public AnimationCurve _spinCurve;
	/// <summary>
	/// Extra symbols added per reel already started in the same round, so reels stop one after
	/// another rather than together.
	/// </summary>
	public int _spinAddSymbols;
	public float _timeBetweenJpCollects;
	public int _numMultiplierSymbolsToSpin;
	public bool _reparentJackpot = true;

	public RespinJpLandVfx _jackpotSymbolVfx;
	public DragonsPearlJpMultiplierVfx _multiplierVfx;
	public GameObject _trailStartVfx;
	public GameObject _trailVfx;
	/// <summary>
	/// Indexed by reel index in TrailToCoinBox, so it needs an entry for every reel that can hold a
	/// jackpot symbol.
	/// </summary>
	public FloatRange[] _trailPowerRange;
	public GameObject _messageBarVfxPrefab;
	public Image _messageBarImage;
	public CustomSingleSymbolReelJackpotBanner _grandJackpot;

	public Action OnRespinsStart;
	public Action OnRespinsEnd;
	public Action<int> OnRespinsUpdated;
	[HideInInspector]
	public bool _jackpotWaitsForInput;
	[HideInInspector]
	public bool _useFreespinEffects;
	[HideInInspector]
	public SymbolValue[] _oversizedSymbols;
	/// <summary>
	/// Reels hidden for oversized symbols in one round, shown and undarkened again at the start of
	/// the next round.
	/// </summary>
	private List<ReelControllerSingleSymbol> _oversizedSymbolReels;

	private DarkSymbolsWhenNotInPaylines _dark;
	private OrderedReels _respinBase;
	private OrderedReels _respinBonus;
	private SlotMachine _sm;
	private DragonsPearlMechanic _mechanic;
	/// <summary>
	/// Indexed [reel][visible row] and filled in InitReels with one reel per symbol returned by
	/// GetSymbols; _vfx uses the same layout.
	/// </summary>
	private ReelControllerSingleSymbol[][] _reels;
	private RespinJpLandVfx[][] _vfx;
	private SkeletonAnimation _messageBarSpineVfx;
	private GameObject _messageBarVfxParticle;
	private FCSoundClip _reelStart;
	private FCSoundClip _reelStop;
	private float _reelSoundVolume;
	private bool _doMessageBarVfx;
	private Image _leftMessageBar;
	private Image _rightMessageBar;
	private FreeSpinsStartFlow _fsStart;

	private void Awake() {
		_sm = SlotMachine.instance;
		// Looks up the respin mechanic model and the two named reel sets: special_reel_2 supplies
		// the base respin strip and special_reel_3 the strip used when the mechanic reports bonus
		// reels.
		_mechanic = _sm._model.GetCustomMechanics<DragonsPearlMechanic>();
		_respinBase = _sm._model._symbolCollectionManagerModel.GetNamedReels(SlotMachineSpinResolverModel.NamedReelsType.special_reel_2);
		_respinBonus = _sm._model._symbolCollectionManagerModel.GetNamedReels(SlotMachineSpinResolverModel.NamedReelsType.special_reel_3);
		// Reels and effects can only be built once the main reels exist, so InitReels is deferred
		// to the setup-complete event.
		ReelManagerView.instance.OnMachineSetupComplete += InitReels;
		_sm._model._symbolCollectionManagerModel._usingBlankSymbols = false;
		if (_sm._themeConfig._reelStart != null && _sm._themeConfig._reelStart._audioClip != null) {
			_reelStart = _sm._themeConfig._reelStart;
		} else {
			_reelStart = AudioPlayer.instance._globalAudio._defaultReelStart;
		}

		SlotMachineThemeConfig.AudioOverride[] sfxOverrides = _sm._themeConfig._sfxOverrides;
		if (sfxOverrides != null && sfxOverrides.Length > 0) {
			for (int i = 0, iLen = sfxOverrides.Length; i < iLen; i++) {
				if (sfxOverrides[i].sfx == ReelSpinSFX.NormalReelStop) {
					_reelStop = _sm._themeConfig._reelStart;
				}
			}
		}

		// Falls back to the global normal stop sound when no override assigned a stop clip.
		if (_reelStop == null) {
			_reelStop = AudioPlayer.instance._globalAudio._lights_normal_stop;
		}

		_reelSoundVolume = GameSettings.instance._soundSettings._reelStopVolume;
		_oversizedSymbolReels = new List<ReelControllerSingleSymbol>();
		_dark = GetComponent<DarkSymbolsWhenNotInPaylines>();
	}

	/// <summary>
	/// The message bar clones are parented under the UI manager's bar roots rather than this
	/// object, so they are destroyed explicitly here.
	/// </summary>
	private void OnDestroy() {
		ReelManagerView.instance.OnMachineSetupComplete -= InitReels;
		Destroy(_leftMessageBar.gameObject);
		Destroy(_rightMessageBar.gameObject);
	}

	private void UpdateInfoText(string newText) {
		InformationMessages.instance.ShowCustomMessage(newText);
	}

	/// <summary>
	/// Builds the text with singular or plural wording: 1 gives "1 respin remaining", 0 or 2 give
	/// "respins".
	/// </summary>
	private void UpdateRespinText(int count) {
		var spins = "respin";
		if (count != 1) { spins += "s"; }
		UpdateInfoText(count + " " + spins + " remaining");
		if (OnRespinsUpdated != null) { OnRespinsUpdated(count); }

		// The recharge sound, bar effect and bar flash play once after a round that landed
		// jackpots, because the flag is cleared as soon as it is used.
		if (_doMessageBarVfx) {
			AudioPlayer.instance.PlaySoundEffect(_respinRecharge, 0, _reelSoundVolume);
			if (_messageBarSpineVfx != null) {
				SkeletonAnimation.PlayAnimation(_messageBarSpineVfx, true, null, 0);
			} else {
				_messageBarVfxParticle.gameObject.SetActive(true);
			}

			// Each bar clone fades in over 0.2 s, holds for 0.4 s and fades out over 0.25 s, so
			// the flash lasts 0.85 s.
			DOTween.Sequence().Append(_leftMessageBar.DOFade(1, 0.2f)).AppendInterval(0.4f).Append(_leftMessageBar.DOFade(0, 0.25f));
			DOTween.Sequence().Append(_rightMessageBar.DOFade(1, 0.2f)).AppendInterval(0.4f).Append(_rightMessageBar.DOFade(0, 0.25f));
			_doMessageBarVfx = false;
		}
	}

	/// <summary>
	/// True only when the mechanic produced at least one respin round.
	/// </summary>
	public bool ShouldDoRespin() {
		return _mechanic._respinResults != null && _mechanic._respinResults.Count > 0;
	}

	public IEnumerator DoRespins() {
		if (OnRespinsStart != null) { OnRespinsStart(); }
		if (!_mechanic._usedBonusReels) {
			AudioPlayer.instance.PlaySoundEffect(_respinStartSound);
			yield return new WaitForSeconds(_afterRespinStartSoundDelay);
		}

		var inFreeSpins = _sm._inFreeSpinModeOrWonFreeSpins;
		// Outside real free spins, free-spin visuals are switched on for the feature; the start
		// flow is fetched and initialised only on first use.
		if (_useFreespinEffects && !inFreeSpins) {
			if (_fsStart == null) {
				var flow = Core.Get<SlotMachineFlow>();
				_fsStart = flow.GetMechanics<FreeSpinsStartFlow>();
				_fsStart.Init(flow);
			}
			_sm._inFreeSpinModeVfx = true;
			_sm.EmitOnStartFreeSpins(_sm._model._numFreeSpins);
		}

		_oversizedSymbolReels.Clear();
		var spinningReels = new List<ReelControllerSingleSymbol>();
		// Symbols with an out-of-range visible id are hidden. In bonus mode every symbol, and
		// otherwise every non-jackpot symbol, is taken over by its respin reel and spins. A
		// jackpot symbol in base mode stays in place and only its landing effect is shown.
		ReelManagerView.instance.ForEachSymbol((symbol, r, p) => {
			if (symbol._SymbolVisibleId < 0 || symbol._SymbolVisibleId >= _reels[0].Length) {
				symbol._SymbolRoot.gameObject.SetActive(false);
			} else if (_mechanic._usedBonusReels || symbol._SymbolValue != SymbolValue.Jackpot_Symbol) {
				var reel = _reels[r][p - 1];
				reel.Show(symbol as ReelSymbol2D);
				spinningReels.Add(reel);
				CheckForOversizedSymbols(reel, symbol._SymbolValue);
			} else {
				_vfx[r][p - 1].Show(false);
			}
		}, true);

		// Each result is the number of jackpots landing in that round; _respinPositions is read in
		// sequence across all rounds through posIndex.
		var results = _mechanic._respinResults;
		var resultIndex = 0;
		var posIndex = 0;
		var respinCountVisual = RESPIN_START_COUNT;

		_sm._uiManagerSlotMachine.SetInformationMessagesAlpha(1);
		var spinSpeed = _spinTime / _numSymbolsToSpin;
		// Rounds end when every reel has landed a jackpot or the results run out, whichever comes
		// first.
		while (spinningReels.Count > 0 && resultIndex < results.Count) {
			UpdateRespinText(respinCountVisual);

			var numJpSymbols = results[resultIndex++];
			var landingReels = new HashSet<ReelControllerSingleSymbol>();
			// Collects distinct reels for this round's jackpots; a repeated position is skipped
			// but still consumed, so results of 2 with positions A, A, B advance posIndex by 3. A
			// round with 0 consumes no positions.
			while (landingReels.Count < numJpSymbols) {
				var pos = _mechanic._respinPositions[posIndex++];
				var reel = _reels[pos._reel][pos._position];
				if (!landingReels.Contains(reel)) {
					landingReels.Add(reel);
				}
			}

			// The counter is shown, then drops by one just before the spin starts, for example 3
			// then 2.
			yield return new WaitForSeconds(_spinDelay);
			respinCountVisual--;
			UpdateRespinText(respinCountVisual);
			// Oversized symbols hidden in the previous round are brought back and undarkened
			// before the reels spin again.
			for (int i = 0, iLen = _oversizedSymbolReels.Count; i < iLen; i++) {
				_oversizedSymbolReels[i].ShowNoClear();
				_dark.ResetSymbol(_oversizedSymbolReels[i]._viewSymbol);
			}
			_oversizedSymbolReels.Clear();
			
			var numSpinningReels = 0;
			var lastSpinTime = 0f;
			for (int i = 0; i < spinningReels.Count; i++) {
				var reel = spinningReels[i];
				reel.SetReelStrip((_mechanic._usedBonusReels ? _respinBonus : _respinBase)._symbols[0].ToArray());

				var willLandJp = landingReels.Contains(reel);
				// Worked example: _spinTime 2 and _numSymbolsToSpin 20 give spinSpeed 0.1; with
				// _spinAddSymbols 4 the third reel spins 28 symbols over 2.8 s.
				var extraSymbols = numSpinningReels * _spinAddSymbols;
				var newNumSymbols = _numSymbolsToSpin + extraSymbols;
				var newSpinTime = _spinTime + (spinSpeed * extraSymbols);
				// In the last round, a reel that will not land a jackpot stops on the exact strip
				// position stored for its cell; every other spin is aimed at the jackpot symbol
				// with willLandJp saying whether it lands.
				if (!willLandJp && resultIndex == results.Count) {
					var finalReelStripPos = _mechanic._respinReelStripPositions[new SymbolPosition(reel._viewSymbol._ReelId, reel._viewSymbol._SymbolVisibleId)];
					reel.DoSpin(newNumSymbols, newSpinTime, _spinCurve, finalReelStripPos, RespinOnReelStop);
				} else {
					reel.DoSpin(newNumSymbols, newSpinTime, _spinCurve, SymbolValue.Jackpot_Symbol, willLandJp, RespinOnReelStop);
				}
				numSpinningReels++;
				lastSpinTime = newSpinTime;
			}

			AudioPlayer.instance.PlaySoundEffect(_reelStart, 0, _reelSoundVolume);
			// The last reel started has the longest spin time, so waiting for it covers every reel
			// in the round.
			yield return new WaitForSeconds(lastSpinTime);

			// Any landing resets the counter to 3 and arms the bar effect for the next
			// UpdateRespinText call.
			if (numJpSymbols > 0) {
				respinCountVisual = RESPIN_START_COUNT;
				_doMessageBarVfx = true;
			}

			// Waits one frame, then drops the landed reels so later rounds do not spin them.
			yield return null;
			foreach (var reel in landingReels) {
				spinningReels.Remove(reel);
			}
		}
		// Reels that never landed are saved and hidden; iterating backwards keeps indexes valid
		// while removing.
		for (int i = spinningReels.Count - 1; i >= 0; i--) {
			var reel = spinningReels[i];
			reel.SaveAndHide();
			spinningReels.Remove(reel);
		}
		yield return new WaitForSeconds(1);

		// setup jps for multiplier
		var jpSymbolsWithMultiplier = new List<DragonsPearlJackpotSymbol>();
		var multiplierReels = new List<ReelControllerSingleSymbol>();
		var multiplierSymbols = new List<ReelSymbol2D>();
		// Every jackpot symbol has its own animation and darkening turned off; those whose jackpot
		// component reports a multiplier are queued with their reel and symbol for the multiplier
		// spin.
		ReelManagerView.instance.ForEachSymbol((symbol, r, p) => {
			if (symbol._SymbolValue == SymbolValue.Jackpot_Symbol) {
				symbol.SetIgnoreAnimation(true);
				symbol.SetIgnoreDarken(true);
				var jpSymbol = (symbol as ReelSymbol2D)._symbolAnimation.GetComponent<DragonsPearlJackpotSymbol>();
				if (jpSymbol.HasMultiplier()) {
					jpSymbolsWithMultiplier.Add(jpSymbol);
					multiplierReels.Add(_reels[r][p]);
					multiplierSymbols.Add(symbol as ReelSymbol2D);
				}
			}
		}, false);

		// Resets the last-win display so the collected prizes count up from zero.
		InformationMessages.instance.ForceLastWinCountUp(false);
		CreditBalance.instanceLastWin.Reset();

		// When the spin summary flags DP_JACKPOT, the information messages are hidden while the
		// grand banner plays; with input waiting on, the loop ends only once the banner is
		// destroyed.
		if (_sm._model._currentSpinResultSummary.GetMechanicData<bool>("DP_JACKPOT")) {
			_sm._uiManagerSlotMachine.SetInformationMessagesAlpha(0);
			var jpAnim = Instantiate(_grandJackpot);
			if (_reparentJackpot) {
				jpAnim.transform.SetParent(RespinsUi._jackpotRoot);
				jpAnim.transform.localPosition = Vector3.zero;
			}
			yield return StartCoroutine(jpAnim.PlayAnimationCor());
			if (_jackpotWaitsForInput) {
				while(jpAnim != null) {
					yield return null;
				}
			}
			_sm._uiManagerSlotMachine.SetInformationMessagesAlpha(1);
		}

		if (jpSymbolsWithMultiplier.Count > 0) {
			var multiplierDelay = 0f;
			var multiplierVfxList = new List<DragonsPearlJpMultiplierVfx>();
			for (int i = 0; i < jpSymbolsWithMultiplier.Count; i++) {
				var jpSymbol = jpSymbolsWithMultiplier[i];
				jpSymbol.HideMultiplier();
				var multiplierVfx = Instantiate(_multiplierVfx);
				multiplierVfx.Init(jpSymbol);
				// Every effect starts together; the wait below uses the start-animation length
				// returned by the last one.
				multiplierDelay = multiplierVfx.PlayStartAnim();
				multiplierVfxList.Add(multiplierVfx);
			}
			AudioPlayer.instance.PlaySoundEffect(_multiplierRespinStart, 0, _reelSoundVolume);
			yield return new WaitForSeconds(multiplierDelay);
			yield return new WaitForSeconds(1f);
			// Multipliers are hidden for the spin, and every jackpot symbol is hidden while the
			// reels take over the grid symbols.
			DragonsPearlJackpotSymbol._showMultipliers = false;
			DragonsPearlJackpotSymbol._hideAll = true;
			// A strip made only of jackpot symbols, so every stop the multiplier reels pass
			// through shows a jackpot.
			var jackpotStrip = new[] {
				SymbolValue.Jackpot_Symbol, SymbolValue.Jackpot_Symbol, SymbolValue.Jackpot_Symbol, SymbolValue.Jackpot_Symbol,
				SymbolValue.Jackpot_Symbol, SymbolValue.Jackpot_Symbol, SymbolValue.Jackpot_Symbol, SymbolValue.Jackpot_Symbol,
				SymbolValue.Jackpot_Symbol, SymbolValue.Jackpot_Symbol, SymbolValue.Jackpot_Symbol, SymbolValue.Jackpot_Symbol,
			};
			for (int i = 0; i < multiplierReels.Count; i++) {
				var reel = multiplierReels[i];
				reel.SetReelStrip(jackpotStrip);
				reel.Show(multiplierSymbols[i]);
			}
			DragonsPearlJackpotSymbol._hideAll = false;

			var numSpinningReels = 0;
			var lastSpinTime = 0f;
			spinSpeed = _spinTime / _numMultiplierSymbolsToSpin;
			for (int i = 0; i < multiplierReels.Count; i++) {
				var reel = multiplierReels[i];
				reel.Spin(1, 0);
				// Uses the same stagger as the respin rounds, with _numMultiplierSymbolsToSpin as
				// the base count.
				var extraSymbols = numSpinningReels * _spinAddSymbols;
				var newNumSymbols = _numMultiplierSymbolsToSpin + extraSymbols;
				var newSpinTime = _spinTime + (spinSpeed * extraSymbols);
				reel.DoSpin(newNumSymbols, newSpinTime, _spinCurve, 0, MultiplierOnReelStop);
				lastSpinTime = newSpinTime;
				numSpinningReels++;
			}
			AudioPlayer.instance.PlaySoundEffect(_multiplierRespinSpin, 0, _reelSoundVolume);
			yield return new WaitForSeconds(lastSpinTime);
			yield return new WaitForSeconds(1f);
			AudioPlayer.instance.PlaySoundEffect(_multiplierRespinEnd, 0, _reelSoundVolume);

			// Hides each multiplier reel and plays each end animation; the following wait uses the
			// length returned by the last effect.
			for (int i = 0; i < multiplierVfxList.Count; i++) {
				var multiplierVfx = multiplierVfxList[i];
				var reel = multiplierReels[i];
				reel.SaveAndHide();
				reel._viewSymbol.SetIgnoreAnimation(true);
				reel._viewSymbol.SetIgnoreDarken(true);
				multiplierDelay = multiplierVfx.PlayEndAnim();
			}
			yield return new WaitForSeconds(multiplierDelay);

			// Each grid symbol shows its final value before multipliers are turned back on
			// globally.
			for (int i = 0; i < multiplierReels.Count; i++) {
				var reel = multiplierReels[i];
				var jpSymbol = reel._viewSymbol._symbolAnimation.GetComponent<DragonsPearlJackpotSymbol>();
				jpSymbol.ShowFinalValue();
			}

			DragonsPearlJackpotSymbol._showMultipliers = true;
			yield return new WaitForSeconds(0.5f);
		}

		yield return new WaitForSeconds(1f);

		// Walks every reel's symbols in order; each one carrying a jackpot component sends its
		// prize to the win counter, spaced by _timeBetweenJpCollects.
		for (int i = 0; i < _reels.Length; i++) {
			var symbols = ReelManagerView.instance.GetSymbols(i);
			for (int j = 0; j < symbols.Length; j++) {
				var jpSymbol = (symbols[j] as ReelSymbol2D)._symbolAnimation.GetComponent<DragonsPearlJackpotSymbol>();
				if (jpSymbol != null) {
					TrailToCoinBox(jpSymbol.GetFinalPrize(), jpSymbol.transform.position, i, j);
					yield return new WaitForSeconds(_timeBetweenJpCollects);
				}
			}
		}

		ReelManagerView.instance.ForEachSymbol((i, j) => {
			_vfx[i][j].Hide();
		});

		yield return new WaitForSeconds(1f);

		// Free-spin visuals are turned off only under the same condition that turned them on,
		// using the free-spin state captured at the start.
		if (_useFreespinEffects && !inFreeSpins) {
			_sm.EmitOnEndFreeSpins(0);
			_sm._inFreeSpinModeVfx = false;
			_sm._uiManagerSlotMachine.SetFreeSpinUiEnabled(false, true);
		}

		if (OnRespinsEnd != null) { OnRespinsEnd(); }
	}

	/// <summary>
	/// The start effect appears immediately; after 0.3 s the trail spawns, the cell's landing
	/// effect hides and the trail curves to the pays display over 0.8 s with a power drawn from the
	/// reel's range. The prize is credited on arrival, about 1.1 s after the call, while the
	/// collect loop has already moved on.
	/// </summary>
	private void TrailToCoinBox(double prizeAmount, Vector3 startPos, int reelId, int s) {
		var startVfx = Instantiate(_trailStartVfx);
		startVfx.transform.position = startPos;

		HelperMethods.CallAfterDelay(() => {
			var trail = Instantiate(_trailVfx);
			trail.transform.position = startPos;
			_vfx[reelId][s].Hide();
			AudioPlayer.instance.PlaySoundEffect(_jpTrail, 0, _reelSoundVolume);

			var randomPower = UnityEngine.Random.Range(_trailPowerRange[reelId]._min, _trailPowerRange[reelId]._max);
			trail.transform.DOCurvedMove2D(_sm._uiManagerSlotMachine._xPaysY.transform.position, randomPower, 0.8f).OnComplete(() => {
				CreditBalance.instanceLastWin.AddCredits(prizeAmount, true);
				Destroy(trail.gameObject, 1);
			});
		}, 0.3f);
	}

	/// <summary>
	/// On a jackpot stop the reel is hidden and the cell's landing effect shown; any other value is
	/// checked against the oversized list.
	/// </summary>
	private void RespinOnReelStop(ReelControllerSingleSymbol reel, SymbolValue symbolValue) {
		AudioPlayer.instance.PlaySoundEffect(_reelStop, 0, _reelSoundVolume);
		if (symbolValue == SymbolValue.Jackpot_Symbol) {
			reel.SaveAndHide();
			_vfx[reel._viewSymbol._ReelId][reel._viewSymbol._SymbolVisibleId].Show(true);
			AudioPlayer.instance.PlaySoundEffect(_jpSymbolLand, 0, _reelSoundVolume);
		} else {
			CheckForOversizedSymbols(reel, symbolValue);
		}
	}

	/// <summary>
	/// A matching value hides the reel, darkens the grid symbol underneath and records the reel so
	/// the next round restores it.
	/// </summary>
	private void CheckForOversizedSymbols(ReelControllerSingleSymbol reel, SymbolValue symbolValue) {
		for (int i = 0, iLen = _oversizedSymbols.Length; i < iLen; i++) {
			if (_oversizedSymbols[i] == symbolValue) {
				reel.SaveAndHide();
				_oversizedSymbolReels.Add(reel);
				_dark.DarkenSymbol(reel._viewSymbol);
			}
		}
	}

	/// <summary>
	/// Multiplier reels only play the landing sound when they stop.
	/// </summary>
	private void MultiplierOnReelStop(ReelControllerSingleSymbol reel, SymbolValue symbolValue) {
		AudioPlayer.instance.PlaySoundEffect(_jpSymbolLand, 0, _reelSoundVolume);
	}

	private void InitReels() {
		var uimanager = SlotMachine.instance._uiManagerSlotMachine;
		_messageBarVfxParticle = Instantiate(_messageBarVfxPrefab);
		// At an aspect ratio of exactly 1.6 the effect is reset to unit scale and rescaled as not
		// built for widescreen.
		if (Brain._aspectRatio == 1.6f) {
			var vfxAspect = _messageBarVfxParticle.GetComponent<AspectRatioScaler>();
			if (vfxAspect != null) {
				_messageBarVfxParticle.transform.localScale = Vector3.one;
				vfxAspect._builtForWidescreen = false;
				vfxAspect.Awake();
			}
		}
		_messageBarVfxParticle.gameObject.SetActive(false);
		_messageBarVfxParticle.transform.SetParent(transform);
		_messageBarVfxParticle.transform.position = uimanager._messageBarTopTarget.position;
		// When the prefab has a Spine skeleton, UpdateRespinText plays that animation; otherwise
		// it activates the particle object.
		_messageBarSpineVfx = _messageBarVfxParticle.GetComponent<SkeletonAnimation>();
		_leftMessageBar = SetupMessageBar(uimanager._messageBarLeftBg);
		_rightMessageBar = SetupMessageBar(uimanager._messageBarRightBg);

		_oversizedSymbolReels.Clear();
		var size = _sm._themeConfig._SymbolSize;
		_reels = new ReelControllerSingleSymbol[ReelManagerView.instance._NumReels][];
		_vfx = new RespinJpLandVfx[ReelManagerView.instance._NumReels][];
		for (int i = 0; i < _reels.Length; i++) {
			var symbols = ReelManagerView.instance.GetSymbols(i);
			_reels[i] = new ReelControllerSingleSymbol[symbols.Length];
			_vfx[i] = new RespinJpLandVfx[symbols.Length];
			for (int j = 0; j < symbols.Length; j++) {
				// The config is initialised and given the symbol prefab override for every cell
				// before the reel is created from it.
				ReelsConfig cfg = _reelConfig._reelsConfig;
				cfg.Init();
				cfg.SetOverrideSymbolPrefab(_symbolPrefab);

				var reel = Instantiate(cfg._ReelPrefab) as ReelControllerSingleSymbol;
				reel.Init(0, cfg, SlotMachine.instance._uiManagerSlotMachine._reelCanvas, size.x, cfg._ReelPadding);

				var sourceSymbol = symbols[j];
				reel.SetReelStrip(_respinBase._symbols[0].ToArray());
				reel.SetupReel(cfg, size.x, size.y);
				reel.SetSymbolSize(size);
				reel.transform.localScale = SlotMachine.instance._reelsHolder.localScale;
				// Each reel sits exactly over its grid symbol with the reel holder's scale and
				// stays hidden until DoRespins shows it.
				reel.transform.position = sourceSymbol.GetPosition();
				reel.gameObject.SetActive(false);
				_reels[i][j] = reel;

				var vfx = Instantiate(_jackpotSymbolVfx);
				vfx.transform.SetParent(transform);
				vfx.transform.position = sourceSymbol.GetPosition();
				vfx.gameObject.SetActive(false);
				_vfx[i][j] = vfx;
			}
		}
	}

	/// <summary>
	/// The clone stretches to fill its root and starts fully transparent, so it is seen only during
	/// the fades in UpdateRespinText.
	/// </summary>
	private Image SetupMessageBar(RectTransform root) {
		var messageBarClone = Instantiate(_messageBarImage);
		messageBarClone.transform.SetParent(root);
		var rect = messageBarClone.GetComponent<RectTransform>();
		rect.anchorMin = Vector2.zero;
		rect.anchorMax = Vector2.one;
		rect.anchoredPosition = Vector2.zero;
		rect.localScale = Vector3.one;
		rect.sizeDelta = Vector2.zero;
		messageBarClone.color = new Color(1, 1, 1, 0);
		return messageBarClone;
	}
}
