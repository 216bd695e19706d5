/*
 * Gives the free-spins symbol mechanic its feedback: a land sound as configured reels stop, then,
 * if the mechanic triggered, a blocking pulse that lifts and scales each matching symbol row by
 * row. Lifted symbols and their original positions are kept until the payout event restores them;
 * Awake subscribes to the machine events and OnDestroy unsubscribes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FC;
using Holoville.HOTween;



public class CustomSymbolFreeSpinsPulse : MonoBehaviour
{
    public FCSoundClip _landSound;
    public FCSoundClip _pulseSound;





    private CustomSymbolFreeSpins _symbolFreeSpins;

    private SlotMachine _slotMachine;

    private SymbolValue _symbol;

    /// <summary>
    /// Duration in seconds of each scale half and of the wait per row; the full pulse lasts this
    /// long times the visible rows of every triggered reel.
    /// </summary>
    private float _animationLength = 0.15f;


    private List<int> _winningReels = new List<int>();


    private List<KeyValuePair<ReelSymbol, Vector3>> _animatedSymbols = new List<KeyValuePair<ReelSymbol, Vector3>>();



    private void Awake()
    {
        _slotMachine = SlotMachine.instance;

        _symbolFreeSpins = _slotMachine._model.GetCustomMechanics<CustomSymbolFreeSpins>();


        // Logs and returns before any subscription, so without the mechanic the component does
        // nothing further.
        if (_symbolFreeSpins == null) {
            FC.Debug.LogError("Custom symbol free spin mechanic not found.");
            return;
        }

        _symbol = _symbolFreeSpins._symbol;


        _slotMachine.OnReelStop += OnReelStop;

        _slotMachine.OnReelsStopBlocking.Add(OnReelsStopBlocking);


        _slotMachine.OnPayout += OnPayout;
    }



    private void OnReelStop(int reelId)
    {
        if (_symbolFreeSpins._reelPositions.Contains(reelId) && _landSound._audioClip != null) {
            AudioPlayer.instance.PlaySoundEffect(_landSound);
        }
    }



    private IEnumerator OnReelsStopBlocking()
    {
        // Cleared on each stop so reels from an earlier trigger are not pulsed again; duplicate
        // reel ids in the mechanic's list are dropped below.
        _winningReels.Clear();


        if (_symbolFreeSpins._triggered) {
            for (int i = 0; i < _symbolFreeSpins._reelPositions.Count; ++i) {
                if (!_winningReels.Contains(_symbolFreeSpins._reelPositions[i])) {
                    _winningReels.Add(_symbolFreeSpins._reelPositions[i]);
                }
            }

            if (_pulseSound._audioClip != null) {
                AudioPlayer.instance.PlaySoundEffect(_pulseSound);
            }


            for (int i = 0; i < _winningReels.Count; ++i) {
                int reelId = _winningReels[i];
                int numSymbolsPerReel = _slotMachine._model._reelsConfig._Reels[reelId]._NumSymbolsVisible;

                for (int row = 0; row < numSymbolsPerReel; ++row) {
                    ReelSymbol symbol = ReelManagerView.instance.GetSymbols(reelId)[row];
                    if (symbol._SymbolValue == _symbol) {
                        HelperMethods.ChangeLayer(symbol.gameObject, Layers.reelsOverlay);

                        Vector3 originalPos = symbol._SymbolRoot.localPosition;

                        // Moves the symbol 170 units toward negative z on its own axis so it draws
                        // in front; ResetSymbol later restores the saved local position.
                        symbol._SymbolRoot.Translate(0, 0, -170.0f);

                        // Two tweens make one pulse: scale up to 1.5 over 0.15 s, then the second,
                        // delayed by 0.15 s, scales back to 1.0, ending at 0.3 s.
                        HOTween.To(symbol._SymbolRoot, _animationLength, new TweenParms().Prop("localScale", new Vector3(1.5f, 1.5f, 1.5f)).Ease(EaseType.EaseOutQuint));
                        HOTween.To(symbol._SymbolRoot, _animationLength, new TweenParms().Prop("localScale", new Vector3(1.0f, 1.0f, 1.0f)).Ease(EaseType.EaseInQuint).Delay(_animationLength));


                        _animatedSymbols.Add(new KeyValuePair<ReelSymbol, Vector3>(symbol, originalPos));
                    }


                    // Waits on every visible row, matching or not, so two triggered reels of three
                    // rows block the machine for 6 × 0.15 = 0.9 s.
                    yield return new WaitForSeconds(_animationLength);
                }
            }
        }
    }


    private void ResetSymbol(ReelSymbol symbol, Vector3 originalPosition)
    {
        HelperMethods.ChangeLayer(symbol.gameObject, Layers.symbols);

        symbol._SymbolRoot.localPosition = originalPosition;
    }


    private void OnPayout()
    {
        if (_animatedSymbols.Count > 0) {
            for (int i = 0; i < _animatedSymbols.Count; ++i) {
                ResetSymbol(_animatedSymbols[i].Key, _animatedSymbols[i].Value);
            }


            _animatedSymbols.Clear();
        }
    }



    private void OnDestroy()
    {
        _slotMachine.OnReelStop -= OnReelStop;

        _slotMachine.OnReelsStopBlocking.Remove(OnReelsStopBlocking);


        _slotMachine.OnPayout -= OnPayout;
    }
}
