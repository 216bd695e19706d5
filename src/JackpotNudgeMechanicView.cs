/*
 * Before reels spin, this counts jackpot symbols on the final board. If at least _minToTrigger are
 * present, it draws a target count from the weight table row for that total. The difference is
 * spread as single-step nudges over reels holding jackpots, and each reel's final cut is offset by
 * its nudges times its direction. RunView then applies those nudges one step at a time with sound
 * and events, and the bar reads _totalJackpots and _remainingNudges after each nudge. Quick stop
 * reapplies the same offsets. The per-reel arrays hold five reels.
 */
using UnityEngine;
using System.Collections;
using System;

public class JackpotNudgeMechanicView : CustomMechanicsView {

    private SlotMachine _slotMachine;
    /// <summary>
    /// Row i is for a total of i + _minToTrigger jackpots; item j is a target count of j +
    /// _minInitialShow.
    /// </summary>
    private WeightedItems<int>[] _nudgeWeights;
    private int[] _nudgesPerReel = new int[5];
    private int[] _nudgeDir = new int[5];  // To keep track of where the bottom reel will go

    [TextArea]
    public string _weightTableText;

    public event Action OnBeforeNudge;
    public event Action OnDidNudge;

    public int _totalJackpots {
        get;
        private set;
    }

    /// <summary>
    /// Set to the surplus when nudges are planned and counted down by RunView before each
    /// OnDidNudge.
    /// </summary>
    public int _remainingNudges {
        get;
        private set;
    }

    // _needsNudge is true if any of the nudges per reel are > 0
    private bool _needsNudge;

    public AnimationCurve _nudgeCurve;
    public float _nudgeAnimTime;

    public float _nudgeInterval;
    public int _minToTrigger = 6;
    public int _minInitialShow = 5;
    public FCSoundClip _nudgeSfx;
      
    protected override void Init() {
        base.Init();
        _slotMachine = SlotMachine.instance;
        ParseTable();
        _slotMachine.OnBeforeSpinReels += OnBeforeSpinReels;
        ReelSpinManager.instance.OnQuickStop += OnQuickStop;
        _totalJackpots = 0;
        _remainingNudges = 0;
    }

    protected override void Unload() {
        base.Unload();

        _slotMachine.OnBeforeSpinReels -= OnBeforeSpinReels;
        ReelSpinManager.instance.OnQuickStop -= OnQuickStop;
    }

    private void ParseTable() {

        string[] rows = _weightTableText.Split(HelperMethods.SPLIT_NEWLINES, System.StringSplitOptions.RemoveEmptyEntries);
        _nudgeWeights = new WeightedItems<int>[rows.Length];
        
        for(int i = 0; i < rows.Length; i++) {
            string[] values = rows[i].Split(HelperMethods.SPLIT_TAB, StringSplitOptions.RemoveEmptyEntries);
            _nudgeWeights[i] = new WeightedItems<int>("Final Value " + (i + _minToTrigger));

            for(int j = 0; j < values.Length; j++) {
                _nudgeWeights[i].Add(j + _minInitialShow, float.Parse(values[j], System.Globalization.CultureInfo.InvariantCulture));
            }
        }
    }

    public override bool ShouldRun() {
        return _needsNudge;
    }

    private void OnBeforeSpinReels() {
        _needsNudge = false;
        // Fresh arrays each spin, so no nudge plan carries over.
        _nudgesPerReel = new int[5];  // All nudges per reel start at 0

        // Set every reel to go UP by default, then we'll see if it needs to go DOWN
        _nudgeDir = new int[] { 1, 1, 1, 1, 1 };  

        _totalJackpots = 0;

        int[] reelCount = new int[5];

        SymbolSpriteData[][] board = _slotMachine._model._symbolCollectionManagerModel._finalBoard;

        // First count the Jackpots and see where they are
        for(int i = 0; i < _slotMachine._model._reelsConfig._NumReels; i++) {
            for(int j = 0; j < board[i].Length; j++) {
                if(board[i][j]._symbolValue == SymbolValue.Jackpot_Symbol) {
                    _totalJackpots++;
                    reelCount[i]++;
                    
                    // Set up to go down if any symbols are on the bottom row
                    if(j == 2) {
                        _nudgeDir[i] = -1;
                    }
                }
            }
        }

        FC.Debug.Log("JackpotNudgeMechanic found " + _totalJackpots + " Jackpots");

        if( _totalJackpots < _minToTrigger) {
            
            return;
        }
        
        // If a reel has JPs on all symbols, it can randomly go up or down
        for(int i = 0; i < reelCount.Length; i++) {
            // Three jackpots on one reel can go either way with equal chance.
            if (reelCount[i] == 3) {
                _nudgeDir[i] = UnityEngine.Random.value > 0.5f ? 1 : -1;
            }
        }

        // Row for this total: 8 jackpots with _minToTrigger 6 uses row 2.
        int index = _totalJackpots - _minToTrigger;

        int final = _nudgeWeights[index].GetRandomItem();        
        if(final == _totalJackpots) { 
            return;
        }
        // Surplus equals the number of nudges: total 8 with a drawn target of 6 gives 2.
        int surplus = _totalJackpots - final;
        _remainingNudges = surplus;
        
        while(surplus > 0) {
            
            int index2 = UnityEngine.Random.Range(0, 5);
            
            // If a reel still has Jackpots available...
            if(reelCount[index2] - _nudgesPerReel[index2] > 0) {
                _nudgesPerReel[index2] += 1;
                surplus--;
            }
            
        }

        for(int i = 0; i < _nudgesPerReel.Length; i++) {
            if( _nudgesPerReel[i] > 0) {
                // Offset is nudges times direction: 2 nudges on a downward reel gives -2.
                ReelSpinManager.instance.OffsetFinalReelCut(i, _nudgesPerReel[i] * _nudgeDir[i]);
            }
        }

        _needsNudge = true;
    }

    public override IEnumerator RunView() {
        while(_remainingNudges > 0) {
            // Random reels are drawn until one still has nudges; draws that hit an empty reel loop
            // again without yielding.
            int random = UnityEngine.Random.Range(0, 5);
            
            if(_nudgesPerReel[random] > 0) {
                if (FCSoundClip.IsValid(_nudgeSfx)) {
                    AudioPlayer.instance.PlaySoundEffect(_nudgeSfx);
                }
                // OnBeforeNudge fires before the animation, and OnDidNudge fires after both
                // counters drop, so listeners see the updated remaining count.
                if(OnBeforeNudge != null) {
                    OnBeforeNudge.Invoke();
                }
                yield return ReelManagerView.instance.NudgeReel(random, 1 * _nudgeDir[random], _nudgeCurve, _nudgeAnimTime);
                _remainingNudges -= 1;
                _nudgesPerReel[random] -= 1;
                if (OnDidNudge != null) {
                    OnDidNudge.Invoke();
                }
                yield return new WaitForSeconds(_nudgeInterval);
            }
        }
        
    }

    private void OnQuickStop() {
        // Reapplies the planned offsets only when a nudge was set up this spin.
        if (_needsNudge) {
            for (int i = 0; i < _nudgesPerReel.Length; i++) {
                if (_nudgesPerReel[i] > 0) {
                    ReelSpinManager.instance.OffsetFinalReelCut(i, _nudgesPerReel[i] * _nudgeDir[i]);
                }
            }
        }
    }

}
