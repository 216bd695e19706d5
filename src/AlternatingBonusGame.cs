/*
 * Post-processes each spin for a mechanic where bonus wilds unlock one of three rewards: the
 * scatter gives free spins and two bonus symbols each give a mini game. After every spin
 * OnPostProcessSpinResults clears its per-spin state and counts bonus wilds. With two or more
 * wilds, CheckForReward tests each reward symbol on its own configured reel and records the
 * winning symbol with its board positions. When something fires, CreatePaylineResult merges wild
 * and reward positions into one scatter payline, and the summary is set up for free spins or a
 * mini game. Init and Unload must be paired so no handler stays attached.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public sealed partial class AlternatingBonusGame : CustomMechanics {
    public GameObject _bonus1Prefab;
    public SlotMachineBonusGameType _bonus1Type;

    public GameObject _bonus2Prefab;
    public SlotMachineBonusGameType _bonus2Type;

    public int _scatterReel;
    public int _bonus1Reel;
    public int _bonus2Reel;
    public int _lastWildBonusReel;

    public SymbolValue _wildBonusSymbol = SymbolValue.Hi_Bonus;
    public SymbolValue _scatterSymbol = SymbolValue.Hi_Special1;
    public SymbolValue _bonus1Symbol = SymbolValue.Hi_Special2;
    public SymbolValue _bonus2Symbol = SymbolValue.Hi_Special3;

    public List<SymbolPosition> _wildBonusPositions = new List<SymbolPosition>();
    public List<SymbolPosition> _triggeredSymbolPositions = new List<SymbolPosition>();
	
	public SymbolValue _triggeredSymbol { get; private set; }
    public SlotMachineBonusGameType _bonusType { get; private set; }

    /// <summary>
    /// Each handler added here is removed in Unload; without Unload this object stays attached to
    /// the model and to the static debug hook.
    /// </summary>
    protected override void Init() {
        _model.OnPostProcessSpinResults += OnPostProcessSpinResults;
        OptionsScreenDebugButtons._debugButtonsFirstPageOverride += AddDebugButtons;
    }

    public override void Unload() {
        _model.OnPostProcessSpinResults -= OnPostProcessSpinResults;
        OptionsScreenDebugButtons._debugButtonsFirstPageOverride -= AddDebugButtons;
    }

    /// <summary>
    /// Runs after each spin resolves. The reset comes first so a trigger, symbol or position list
    /// from the previous spin cannot leak into this spin's payline or summary.
    /// </summary>
    private void OnPostProcessSpinResults(List<PaylineResult> results, SpinResultSummary summary, SymbolSpriteData[][] board) {
        _triggered = false;
        _triggeredSymbol = SymbolValue.None;
        _bonusType = SlotMachineBonusGameType.END_ENUM;
        _wildBonusPositions.Clear();
        _triggeredSymbolPositions.Clear();

        // first check if we have wilds on reel 0 and bonus gets triggered at least on one more reel
        _wildBonusPositions = SlotMachineSpinResolverModel.GetSymbolPositions(_wildBonusSymbol, board);

        // Two or more bonus wilds anywhere on the board arm the reward checks. Reels 0 through
        // _lastWildBonusReel inclusive are marked as important landings, for example 0, 1 and 2
        // when it is 2.
        if (_wildBonusPositions.Count >= 2) {
            int bonusTriggers = 0;
            // visible reels can be molded with wild or bonus
            for (int i = 0; i <= _lastWildBonusReel; i++) {
                _model.AddImportantLandingSymbol(i, SymbolValue.Hi_Bonus);
            }

            // we need to add all different symbols to the important landing positions 
            // so we can show appropriate bonus anim
            if (CheckForReward(_bonus1Symbol, _bonus1Reel, board)) {
                bonusTriggers++;
                _model.AddImportantLandingSymbol(_bonus1Reel, SymbolValue.Hi_Bonus);
            }
            if (CheckForReward(_bonus2Symbol, _bonus2Reel, board)) {
                bonusTriggers++;
                _model.AddImportantLandingSymbol(_bonus2Reel, SymbolValue.Hi_Bonus);
            }
            if (CheckForReward(_scatterSymbol, _scatterReel, board)) {
                bonusTriggers++;
                _model.AddImportantLandingSymbol(_scatterReel, SymbolValue.Hi_Bonus);
            }

            // makred situation when multiple mystery boards have been triggered (more than should - they are not exclusive for Cats of Oz)
            summary.SetMechanicData<int>("BonusTriggers", bonusTriggers);
        }
        else if (_wildBonusPositions.Count == 1 && _wildBonusPositions[0]._reel == 0) {
            // special situation when all wilds are on reel 0 but bonus has not been triggered due to bad reels
            // it makes impossible to trigger two bonuses at the same time
            _model.AddImportantLandingSymbol(0, SymbolValue.Hi_Bonus);
        }

        // Simulator-only statistic: it counts scatter and bonus symbols over the whole board, not
        // just their configured reels, and flags the spin once the count passes 1, for example one
        // scatter plus one bonus 2 symbol.
        if (SlotMachine.instance._simulatorAnyRunning) {
            int multipleSymbolsCount = 0;
            // specific check for multiple mystery boards situations
            for (int i = 0; i < board.Length; i++) {
                var reel = board[i];
                for (int j = 0; j < reel.Length; j++) {
                    var symbolValue = reel[j]._symbolValue;

                    if (symbolValue == _scatterSymbol || 
                        symbolValue == _bonus1Symbol ||
                        symbolValue == _bonus2Symbol) {
                        multipleSymbolsCount++;
                    }

                    if (multipleSymbolsCount > 1) {
                        summary.SetMechanicData<bool>("MultipleSymbols", true);
                    }
                }
            }
        }

        // The payline goes in at index 0 so it comes before the regular line wins. The scatter
        // grants 7 free spins. Any other triggered symbol gives one mini-game play: bonus 1 picks
        // the first prefab and type, and anything else picks the second.
        if (_triggered) {
            var paylineResult = CreatePaylineResult(_wildBonusPositions, _triggeredSymbolPositions, _triggeredSymbol);
            results.Insert(0, paylineResult);

            if (_triggeredSymbol == _scatterSymbol) {
                summary._freeSpins = 7;
                summary._freeSpinsPaylines.Add(paylineResult);
            }
            else {
                summary._minigamePaylines.Add(paylineResult);
                summary._minigamePlays = 1;

                GameObject usedPrefab = _triggeredSymbol == _bonus1Symbol ? _bonus1Prefab : _bonus2Prefab;
                _model._themeConfig._genericMiniGamePrefab = usedPrefab;

                _bonusType = _triggeredSymbol == _bonus1Symbol ? _bonus1Type : _bonus2Type;

                // Tells the simulator's bankroll tracker which bonus ran: index 0 for the first
                // type, 1 otherwise.
                if (SlotMachine.instance._gameplaySimulator && DebugGameplayTracker.instance != null && DebugGameplayTracker.instance._bankrollStats != null) {
                    if (_bonusType == _bonus1Type) {
                        DebugGameplayTracker.instance._bankrollStats.SetCurrentBonusGame(0);
                    }
                    else {
                        DebugGameplayTracker.instance._bankrollStats.SetCurrentBonusGame(1);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each button passes ForceCustom a predicate that reads _triggeredSymbol, the value
    /// OnPostProcessSpinResults leaves after a spin. The last button also sets
    /// ProgressivePickGameModel._fullGameTrigger at the moment it is pressed.
    /// </summary>
    private void AddDebugButtons(OptionsScreenDebugButtons debug, DebugButtonsHandler h, List<DebugButton> buttons) {
        buttons.Add(debug.AddButton("Force Free Spins", () => { h.ForceCustom(() => CheckForcedSymbol(_scatterSymbol)); }));
        buttons.Add(debug.AddButton("Force Bonus: Pachinko", () => { h.ForceCustom(() => CheckForcedSymbol(_bonus1Symbol)); }));
        buttons.Add(debug.AddButton("Force Bonus: Pick", () => { h.ForceCustom(() => CheckForcedSymbol(_bonus2Symbol)); }));
        buttons.Add(debug.AddButton("Force Bonus: Pick full", () => { h.ForceCustom(() => CheckForcedSymbol(_bonus2Symbol)); ProgressivePickGameModel._fullGameTrigger = true; }));
    }

    bool CheckForcedSymbol(SymbolValue symbol) {
        return _triggeredSymbol == symbol;
    }

    /// <summary>
    /// The symbol only needs to appear on reelId to count, but the kept positions come from the
    /// whole board, so a bonus 1 symbol on its reel plus another on reel 1 records both. With none
    /// on that reel it returns false and changes nothing.
    /// </summary>
    bool CheckForReward(SymbolValue sv, int reelId, SymbolSpriteData[][] board) {
        var matchingSymbols = SlotMachineSpinResolverModel.GetSymbolPositionsOnReel(sv, board, reelId);
        if (matchingSymbols.Count > 0) {
            _triggered = true;
            _triggeredSymbol = sv;
            _triggeredSymbolPositions = SlotMachineSpinResolverModel.GetSymbolPositions(sv, board);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Wild positions come first, then the reward symbol's, in parallel reel and row arrays; two
    /// wilds and one reward give a payline of length 3. When both lists are empty, the arrays stay
    /// as the constructor left them.
    /// </summary>
    private PaylineResult CreatePaylineResult(List<SymbolPosition> wild, List<SymbolPosition> specific, SymbolValue sv) {
        var reels = new List<int>();
        var positions = new List<int>();

        foreach (var wildSymbol in wild) {
            reels.Add(wildSymbol._reel);
            positions.Add(wildSymbol._position);
        }

        foreach (var specificSymbol in specific) {
            reels.Add(specificSymbol._reel);
            positions.Add(specificSymbol._position);
        }

        var paylineResult = new PaylineResult(_model, PaylineResultMatchType.Scatter, sv, reels.Count, false);
        if (reels.Count > 0 && positions.Count > 0) {
            paylineResult._reelPositions = reels.ToArray();
            paylineResult._symbolPositions = positions.ToArray();
        }

        return paylineResult;
    }
}
