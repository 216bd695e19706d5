/*
 * Presents the win-streak effects on special spins: a start sound plus a spine animation or flying
 * text before the reels spin, then a laugh or an exclamation when the spin starts. Without a
 * SlotMachineFlow, Awake hooks the reset, spin-start and pre-spin blocking events itself. The
 * blocking hook waits until _blockSlotMachine clears, which Flow or the flying text's end callback
 * does. A reset only sets a flag, which the next blocking call applies. OnReelsHaveStopped records
 * each reel's last position and lock state.
 */
using System.Collections;
using UnityEngine;

public class CustomWildStreakView : MonoBehaviour
{
    #region Variables

    public FCSoundClip _startSound;
	public FCSoundClip _animHold;
	public FCSoundClip _laughingHead;

	public FlyingText _winStreakText;
	public InIdleOutSpineAnimation _anim;

    /// <summary>
    /// Tells OnSpinStart and the flying text whether the streak's start sound already played since
    /// the last reset.
    /// </summary>
    private bool _playedFirstSound;
    private bool _markReset;
    /// <summary>
    /// Held true while a start animation runs; OnBeforeSpinReelsBlocking yields until it is false.
    /// </summary>
    private bool _blockSlotMachine;

    private bool _useNewFlow;
    
    private CustomWinStreak _mechanics;
    private SlotMachine _slotMachine;

    /// <summary>
    /// Both lists hold one entry per reel, indexed by reel id and seeded in Awake.
    /// </summary>
    private System.Collections.Generic.List<int> _lastPositions = new System.Collections.Generic.List<int>();
    private System.Collections.Generic.List<bool> _lastLocked = new System.Collections.Generic.List<bool>();
    private int _prevCurrentReel = -1;
    #endregion

    #region Built-in methods

    private void Awake()
    {
        _slotMachine = SlotMachine.instance;
        _mechanics = _slotMachine._model.GetCustomMechanics<CustomWinStreak>();

        // OnDestroy tests the same flag, so it removes only handlers that were added here.
        if (Core.Exists<SlotMachineFlow>())
        {
            _useNewFlow = true;
        }
        else
        {
            _mechanics.OnReset += OnReset;
            _slotMachine.OnSpinStart += OnSpinStart;
            _slotMachine.OnBeforeSpinReelsBlocking.Add(OnBeforeSpinReelsBlocking);
        }
        for (int i = 0; i < _slotMachine._model._reelsConfig._NumReels; i++)
        {
            _lastPositions.Add(-1);
            _lastLocked.Add(false);
        }
    }

    private void OnDestroy()
    {
        if (!_useNewFlow)
        {
            _mechanics.OnReset -= OnReset;
            _slotMachine.OnSpinStart -= OnSpinStart;
            _slotMachine.OnBeforeSpinReelsBlocking.Remove(OnBeforeSpinReelsBlocking);
        }
    }

    public IEnumerator OnReelsHaveStopped()
    {
        SymbolCollectionManagerModel scmm = _slotMachine._model._symbolCollectionManagerModel;

        Debug.LogError("view: curr " + _mechanics._currentReel);
        
        for (int reelId = 0; reelId < _slotMachine._model._reelsConfig._NumReels; reelId++)
        {
            // True only on the stop where a reel changes from unlocked to locked.
            if(scmm._lockedReels[reelId] && !_lastLocked[reelId])
            {
                Debug.LogError("view: locked" + reelId + "  " + _mechanics._currentReel);
            }
            _lastPositions[reelId] = scmm._lastFinalBoardPositions[reelId];
            _lastLocked[reelId] = scmm._lockedReels[reelId];

        }

        yield return null;
    }

    public IEnumerator OnBeforeSpinReelsBlocking()
    {
        // The reset is applied here, so it takes effect before this spin's sound choices.
        if (_markReset)
        {
            _markReset = false;
            _playedFirstSound = false;
        }

        if (_slotMachine.IsSpecialSpinning())
        {
            TryPlaySound(_startSound);
            PlayStartAnimation();

            // Set after PlayStartAnimation, so the flying text picks its first callback from the
            // earlier value; a first special spin gets _animHold.
            _playedFirstSound = true;

            while (_blockSlotMachine)
            {
                yield return 1;
            }
        }
    }

    private void OnSpinStart()
    {
        if (_slotMachine.IsSpecialSpinning())
        {
            if (_playedFirstSound)
            {
                TryPlaySound(_laughingHead);
            }
            else
            {
                ReelSpinManager.instance._audio.PlayRandomExclamation();
            }

            UiManagerLights.instance.PlayLaughingHeadAnimation();
        }
    }

    private void OnReset()
    {
        _markReset = true;
    }
    #endregion

    #region Private methods
    private void PlayStartAnimation()
    {
        if (_anim != null)
        {
            // The copy sits at the reels holder's origin, and Flow holds the spin for as long as
            // it exists.
            InIdleOutSpineAnimation instance = Instantiate(_anim);
            instance.transform.parent = SlotMachine.instance._reelsHolder;
            instance.transform.localPosition = Vector3.zero;

            StartCoroutine(Flow(instance.gameObject));
        }
        else
        {
            // With neither prefab assigned, nothing plays and the spin is not held.
            if (_winStreakText == null)
            {
                return;
            }

            _blockSlotMachine = true;
            FlyingText instance = Instantiate(_winStreakText);

            // The spin stays held until the second callback runs.
            instance.PlayAnimation(_playedFirstSound ? () => { ReelSpinManager.instance._audio.PlayRandomExclamation(); } : () => { TryPlaySound(_animHold); },
                () => { _blockSlotMachine = false; });
        }
    }

    private IEnumerator Flow(GameObject go)
    {
        _blockSlotMachine = true;

        // Unity's null check on a destroyed object ends this loop.
        while (go != null)
        {
            yield return null;
        }

        _blockSlotMachine = false;
    }

    private void TryPlaySound(FCSoundClip clip, float delay = 0)
    {
        // Invalid clips are skipped without playing.
        if (FCSoundClip.IsValid(clip))
        {
            AudioPlayer.instance.PlaySoundEffect(clip, delay);
        }
    }
    #endregion
}
