/*
 * Displays the blocks found by CustomSizedSymbols on the reels. When the reels stop, it waits
 * _delay, then turns each detection that has a matching PatternView into one animated symbol.
 * Blocks of 3×3 or larger get sounds. Before payline results show, it waits out the big block's
 * animation, turns its cells back into plain copies of the symbol and stops its off-screen
 * animation. The reel-stop hook is registered only when no SlotMachineFlow exists.
 */
using System;
using FC;

using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using DG.Tweening;

public class CustomSizedSymbolsView : CustomMechanicsView {
    [Serializable]
    public class SymbolToSoundPair
    {
        public SymbolValue _symbolValue;
        public FCSoundClip _sound;
    }

    [Serializable]
	public class PatternView {
		public string _name;
		public SymbolAnimation _animation;
    }

	public float _delay = 0.5f;	
	public FCSoundClip _expandSound;
	public FCSoundClip _expandSoundFS;
	/// <summary>
	/// Init copies these into _expandSoundForSymbol; a repeated _symbolValue makes Dictionary.Add
	/// throw.
	/// </summary>
	public SymbolToSoundPair[] _perSymbolExpandSound;
	/// <summary>
	/// Seconds HideSymbols waits before restoring a big block; the Low time applies when
	/// Symbol.IsLowSymbol holds for its symbol.
	/// </summary>
	public float _bigSymbolAnimTime;
	public float _bigLowSymbolAnimTime;

	public CustomSizedSymbols _model {
		get;
		private set;
	}

	private SlotMachine _slotMachine;
	private Dictionary<SymbolValue, FCSoundClip> _expandSoundForSymbol;

	[SerializeField]
	private List<PatternView> _views = new List<PatternView>();
	List<CustomSizedSymbols.DetectionResult> _activeSymbols;
	bool _useNewFlow;

	protected override void Init() {
		_slotMachine = SlotMachine.instance;
		_model = GetComponent<CustomSizedSymbols>();
		// Init returns before registering any hook when the model component is missing.
		if(_model == null) {
			FC.Debug.LogError("CustomSizedSymbols not found.");
			return;
        }
		if (Core.Exists<SlotMachineFlow>()) {
			_useNewFlow = true;
        }
		if (!_useNewFlow) {
			_slotMachine.OnReelsStopBlocking.Add(OnReelsStopBlocking);
		}
		
		_slotMachine.OnBeforeShowPaylineResultsBlocking.Add(OnBeforeShowPaylineResultsBlocking);

		// The map stays null when no pairs are set, and the sound lookups then return nothing.
		if(_perSymbolExpandSound.Length > 0) {
			_expandSoundForSymbol = new Dictionary<SymbolValue, FCSoundClip>();
			for (int i = 0, c = _perSymbolExpandSound.Length; i < c; ++i) {
				_expandSoundForSymbol.Add(_perSymbolExpandSound[i]._symbolValue, _perSymbolExpandSound[i]._sound);
			}
		}

		_activeSymbols = new List<CustomSizedSymbols.DetectionResult>();
	}

	protected override void Unload() {
		if (!_useNewFlow) {
			_slotMachine.OnReelsStopBlocking.Remove(OnReelsStopBlocking);
		}
		_slotMachine.OnBeforeShowPaylineResultsBlocking.Remove(OnBeforeShowPaylineResultsBlocking);
	}

	/// <summary>
	/// Clears the shown list before reporting whether the last spin had any detection.
	/// </summary>
	public bool ShouldRunView() {
		_activeSymbols.Clear();
		return _model._triggered;
    }

	public IEnumerator OnReelsStopBlocking() {
		yield return new UnityEngine.WaitForSeconds(_delay);
		// Detections without a same-named PatternView are skipped and keep their normal symbols.
		foreach(var dr in _model._detected) {
			var view = GetViewByName(dr._pattern._name);
			if (view == null) {
				continue;
            }
			var sym = CreateView(dr, view);
			if (dr._pattern._height >= 3 && dr._pattern._width >= 3) {
				OffScreenCameras.instance.PlayAnimation(sym, OffScreenCameras.AnimationSource.Normal);
				PlayExpandSoundForSymbol(dr._pattern._symbol);
			}
			_activeSymbols.Add(dr);
		}

		// The general expand sound plays once after all views are built, using the free-spin clip
		// while free spins run or were just won.
		if (!_model._triggered) {
			yield break;
		}
		if (_slotMachine._isFreeSpinningOrWonFreeSpins) {
			AudioPlayer.instance.PlaySoundEffect(_expandSoundFS);
		} else {
			AudioPlayer.instance.PlaySoundEffect(_expandSound);
        }
	}

	IEnumerator OnBeforeShowPaylineResultsBlocking() {
		yield return StartCoroutine(HideSymbols());
    }

	/// <summary>
	/// Only the last 3×3-or-larger detection is restored, since the loop overwrites bigSymbol; the
	/// 0.2 s pause runs whenever any detection exists.
	/// </summary>
	public IEnumerator HideSymbols() {
		if(!_model._triggered) {
			yield break;
        }
		CustomSizedSymbols.DetectionResult bigSymbol = null;
		foreach (var dr in _model._detected) {
			if (dr._pattern._height >= 3 && dr._pattern._width >= 3) {
				bigSymbol = dr;
			}
		}
		if (bigSymbol != null) {
			yield return new WaitForSeconds(Symbol.IsLowSymbol(bigSymbol._pattern._symbol) ? _bigLowSymbolAnimTime : _bigSymbolAnimTime);
			RestoreView(bigSymbol, false);
			OffScreenCameras.instance.PauseAnimation(new SymbolPosition(bigSymbol._x, bigSymbol._y), true);
			OffScreenCameras.instance.DisableSpecificAnimation(bigSymbol._pattern._symbol);
		}
		yield return new WaitForSeconds(0.2f);
	}

	/// <summary>
	/// Silent when there is no map or no entry for the symbol.
	/// </summary>
	public void PlayExpandSoundForSymbol(SymbolValue symbol, float delay = 0, Action<AudioSource> almostFinishCb = null) {
		if(_expandSoundForSymbol != null && _expandSoundForSymbol.TryGetValue(symbol, out FCSoundClip clip)) {
			AudioPlayer.instance.PlaySoundEffect(clip, delay, 1,null,null,0,1,0, almostFinishCb);
		}
    }

	public FCSoundClip GetSymbolSound(SymbolValue symbol) {
		FCSoundClip clip = null;
		if (_expandSoundForSymbol != null) {
			_expandSoundForSymbol.TryGetValue(symbol, out clip);
		}
		return clip;
    }

	/// <summary>
	/// Returns the first view with an equal _name, or null.
	/// </summary>
	public PatternView GetViewByName(string name) {
		var ret = _views.Find(a => a._name == name);
		return ret;
    }

	/// <summary>
	/// The anchor cell comes first in the loop, so owner is set before the other cells are cleared
	/// and linked to it. The anchor gets a copy of its sprite data with the pattern animation and
	/// no static or expanding prefab. Returns null if the anchor isn't a ReelSymbol2D.
	/// </summary>
	public ReelSymbol2D CreateView(CustomSizedSymbols.DetectionResult dr, PatternView view) {
		ReelSymbol2D owner = null;
		ReelSymbol2D sym = null;
		for(int i = dr._x;i< dr._x+dr._pattern._width; ++i) {
			for (int j = dr._y; j < dr._y + dr._pattern._height; ++j) {
				var s = ReelManagerView.instance.GetSymbols(i)[j] as ReelSymbol2D;
                if (s == null) {
					continue;
                }
				if (i == dr._x && j == dr._y) {
					owner = s;
					var sd = new SymbolSpriteData(s._SpriteData);
					s.ClearData();
					sd._symbolAnimationPrefab = view._animation;
					sd._expandingSymbolAnimation = null;
					sd._symbolStaticPrefab = null;
					var name = dr._pattern._name;
					s.SetSpriteData(sd, false, null, name);
					s._symbolAnimation.name = name;
					s._symbolAnimation.SetMaskIdToReel(i);
					sym = s;
				} else {
					s.ClearData();
					s.SetTallSymbolOwner(owner);
				}
			}
		}
		return sym;
	}

	/// <summary>
	/// Gives each covered cell the plain sprite of the pattern symbol. With animate, each one
	/// starts at its reel's row 0 position and tweens back over 0.2 s.
	/// </summary>
	public List<ReelSymbol2D> RestoreView(CustomSizedSymbols.DetectionResult dr, bool animate) {
		var ret = new List<ReelSymbol2D>();
		for (int i = dr._x; i < dr._x + dr._pattern._width; ++i) {
			for (int j = dr._y; j < dr._y + dr._pattern._height; ++j) {
				var s = ReelManagerView.instance.GetSymbols(i)[j] as ReelSymbol2D;
                if (s == null) {
					continue;
                }
				s.ClearData();
				var d = _slotMachine._model._symbolCollectionManagerModel.GetSpriteIdForSymbolId(dr._pattern._symbol);
				s.SetSpriteData(d);
				ret.Add(s);
				if (animate) {
					var src = ReelManagerView.instance.GetSymbols(i)[0] as ReelSymbol2D;
					var tgtPos = s._SymbolRoot.localPosition;
					s._SymbolRoot.position = src._SymbolRoot.position;
					s._SymbolRoot.DOLocalMove(tgtPos, 0.2f);
                }
			}
		}
		return ret;
	}
}
