/*
 * Plays the visual and sound side of expanding symbols once the model has marked, per reel and
 * visible row, which symbol expands. With the older flow it hooks reel-stop events. Either each
 * reel expands as it stops, or all reels expand together in a blocking coroutine that holds the
 * flow during the animation plus a delay. Expand handles the first marked row on a reel, animates
 * it, and picks at most one sound per spin depending on whether that reel takes part in a payline
 * win.
 */
#pragma warning disable 618, 1591

using System.Collections;
using UnityEngine;

public class ExpandingSymbolsView : MonoBehaviour
{
	/// <summary>
	/// Static, so all instances share it. Expand sets it, and only the blocking wait clears it,
	/// which tells OnReelsStopBlocking whether any reel expanded this spin.
	/// </summary>
	private static bool _expanded = false;

	private const float EXPAND_TIME = 0.25f;
	
	/// <summary>
	/// If true, symbols will expand automatically when reel stops.
	/// Otherwise they should be expanded by calling manually the "Expand" function.
	/// </summary>
	public bool _expandOnReelsStop = true;

	/// <summary>
	/// Time for the expand to be completed.
	/// </summary>
	public float _expandTime = EXPAND_TIME;

	/// <summary>
	/// Delay before game flow continues after symbols are expanded.
	/// </summary>
	public float _flowDelay = 0.75f;

	public ExpandingSymbols _model { get; private set; }

	public bool _triggered { get; private set; }

	public IExpandingSymbolsAnimator _animator { get; private set; }

	private SlotMachine _slotMachine;

	public FCSoundClip _sound;
	public FCSoundClip _soundNoWin;
	public FCSoundClip _noExpandSound;
	private bool _ignoreSoundsThisSpin;

	private bool _useNewFlow = false;

	private void Awake()
	{
		_slotMachine = SlotMachine.instance;
		_model = _slotMachine._model.GetCustomMechanics<ExpandingSymbols>();
		_animator = GetComponent<IExpandingSymbolsAnimator>();

		if (_model == null)
		{
			ZENLANIX.Debug.LogError("Expanding symbols mechanics not found.");
		}

		// When a SlotMachineFlow exists, no reel events are subscribed here and nothing in this
		// component calls Expand. OnDestroy checks the same flag so it removes only what was
		// added.
		if (Core.Exists<SlotMachineFlow>())
		{
			_useNewFlow = true;
		}
		else
		{
			_slotMachine.OnReelsStopBlocking.Add(OnReelsStopBlocking);
			_slotMachine.OnReelStop += OnReelStop;
		}
	}

	private void OnDestroy()
	{
		if (!_useNewFlow)
		{
			_slotMachine.OnReelsStopBlocking.Remove(OnReelsStopBlocking);
			_slotMachine.OnReelStop -= OnReelStop;
		}
	}

	private void OnReelStop(int reelId)
	{
		// The per-spin sound and trigger flags reset when reel 0 stops.
		if (reelId == 0)
		{
			_ignoreSoundsThisSpin = false;
			_triggered = false;
		}

		// Per-reel expansion runs only when _expandOnReelsStop is off; otherwise
		// OnReelsStopBlocking expands every reel at once.
		if (!_expandOnReelsStop)
		{
			Expand(reelId);
		}
	}

	public IEnumerator OnReelsStopBlocking()
	{
		_ignoreSoundsThisSpin = false;
		if (_expandOnReelsStop)
		{
			for (int i = 0; i < _slotMachine._model._reelsConfig._NumReels; ++i)
			{
				Expand(i);
			}
		}

		if (_expanded)
		{
			_triggered = true;
			// The wait covers the expand animation plus the flow delay, e.g. 0.25 + 0.75 = 1
			// second with the default values.
			yield return new WaitForSeconds(_flowDelay + _expandTime);
			_expanded = false;
		}
	}

	private void Expand(int reelId)
	{
		ReelSymbol[] reelController = ReelManagerView.instance.GetSymbols(reelId, false);

		int count = reelController.Length;

		bool expanded = false;

		// Only the first row holding a non-empty entry is handled. The break below runs whether or
		// not that row expands, so any later marked rows on the same reel are ignored.
		for (int i = 0; i < count; i++)
		{
			var symbolToExpand = _model._symbolsToExpand[reelId][i];
			if (symbolToExpand == null || symbolToExpand._symbolValue == SymbolValue.None)
			{
				continue;
			}

			if (symbolToExpand._willExpand)
			{
				expanded = true;

				ReelSymbol2D symbol = reelController[i] as ReelSymbol2D;
				if (symbol == null)
				{
					ZENLANIX.Debug.LogError("Only Symbol2D is supported for expanding symbols");
					// A symbol that is not 2D ends the method here, before any sound is chosen.
					return;
				}
				
				if(symbol._SpriteData._expandingSymbolAnimation != null)
				{
					// A symbol with its own expand animation plays it itself, and the other rows
					// override their animation with this symbol instead of spawning copies.
					symbol.PlayExpandableSymbolAnim(i, _expandTime);
					for (int j = 0; j < count; j++)
					{
						if (j == i) continue;
						(reelController[j] as ReelSymbol2D).SetOverrideAnimation(symbol);
					}
				}
				else
				{
					ReelManagerView.instance.AnimateExpandSymbols(reelId, symbol, symbol.transform.position,
						symbol._SpriteData.GetAnimationPrefab(), _expandTime, _animator, i);
				}

				_expanded = true;
			}
			break;
		}

		FCSoundClip clipToUse = null;
		int type = -1;

		// Sound type 0 means nothing expanded, 1 means an expansion with at least one row of this
		// reel in a current payline win, and 2 means an expansion with no win on this reel.
		if(!expanded)
		{
			type = 0;
		}
		else if(expanded)
		{
			type = 2;
			for (int i = 0; i < count; i++)
			{
				if (IsInvolvedInAWin(reelId, i))
				{
					type = 1;
					break;
				}
			}
		}

		switch(type)
		{
			case 0 :
				clipToUse = _noExpandSound;
				break;
			case 1 :
				clipToUse = _sound;
				if (!FCSoundClip.IsValid(clipToUse))
				{
					clipToUse = AudioPlayer.instance._globalAudio._defaultExpandingWildSound;
				}
				break;
			case 2 :
				clipToUse = _sound;
				if (FCSoundClip.IsValid(_soundNoWin))
				{
					clipToUse = _soundNoWin;
				}

				if(!FCSoundClip.IsValid(clipToUse))
				{
					clipToUse = AudioPlayer.instance._globalAudio._defaultExpandingWildSound;
				}
				break;
			default :
				clipToUse = null;
				break;
		}
		// Only the first valid clip of a spin plays, so several expanding reels don't stack the
		// effect.
		if(!_ignoreSoundsThisSpin && FCSoundClip.IsValid(clipToUse))
		{
			AudioPlayer.instance.PlaySoundEffect(clipToUse);
			_ignoreSoundsThisSpin = true;
		}
		
	}

	/// <summary>
	/// Scans the current payline results for the given reel and row; with no results it returns
	/// false.
	/// </summary>
	private bool IsInvolvedInAWin(int reelId, int pos)
	{
		var results = _slotMachine._model._currentPaylineResults;
		for (int j = 0, count2 = results.Count; j < count2; j++)
		{
			var result = results[j];
			if (result.ContainsPosition(new SymbolPosition(reelId, pos), true))
			{
				return true;
			}
		}

		return false;
	}
}
