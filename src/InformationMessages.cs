/*
 * Chooses and shows the slot machine's information-bar text in response to machine events. Awake
 * subscribes to the machine's load, spin, result and bet events, and NewDataLoaded files every
 * message from loaded data and defaults under each event bit it carries. When an event fires,
 * TryShowMessage scans that event's ordered list for the first message whose condition holds, and
 * otherwise draws up to 40 times from the weighted shuffle bag. The chosen text has its
 * placeholders filled from the machine's latest results and is written into one of two text boxes
 * while the other is hidden.
 */
using ZENLANIX;
using NPack;
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using URandom;
using Debug = ZENLANIX.Debug;

public class InformationMessages : MonoBehaviour
{
    /// <summary>
    /// Selects which UI text box receives text; GetTextBoxTarget maps each value to the UI
    /// manager's box of the same name and hides the other one.
    /// </summary>
    private enum TargetTextbox
    {
        XPaysY,
        YouWonX,
    }

    //constants
    const string OOC_MSG = "You're out of coins. Get more now!";
    //fields
    List<InformationMessage> _defaultMessages;
    /// <summary>
    /// Keyed by single ShowEvent bits, never combined values, because AddMessageToStateMessages
    /// splits each message's flags; an event with no messages has no entry.
    /// </summary>
    public Dictionary<InformationMessage.ShowEvent, StateMessages> _messages { get; private set; }
    /// <summary>
    /// Invoked for each message in processing order, after it has been added to its event tables,
    /// with this component and the message.
    /// </summary>
    public Action<InformationMessages, InformationMessage> OnMessageProcess;
    SlotMachine _slotMachine;
    /// <summary>
    /// Set in Awake; InformationMessagesData reads it to hand over its messages, so this component
    /// must wake before any data component.
    /// </summary>
    public static InformationMessages instance = null;
    /// <summary>
    /// Stored by OnBigWinStart so that OnBigWinEnd, which receives no message, knows which banner
    /// source just closed.
    /// </summary>
    BigWinText.CustomBigWin.Message _lastBigWinType = null;

    /// <summary>
    /// Per-event storage: ordered-list messages are checked first in insertion order, and bag
    /// messages are drawn at random only when none of those match.
    /// </summary>
    public class StateMessages
    {
        public List<InformationMessage> _list;
        public URandom.ShuffleBagCollection<InformationMessage> _bag;

        /// <summary>
        /// All bags are built with the generator passed here, which AddMessageToStateMessages takes
        /// from Brain.instance._rnd._rand.
        /// </summary>
        public StateMessages(MersenneTwister rnd)
        {
            _list = new List<InformationMessage>();
            _bag = new URandom.ShuffleBagCollection<InformationMessage>(rnd);
        }
    }

    #region Init

    /// <summary>
    /// Subscribes to SlotMachine.instance, so the machine must exist first. When the defaults asset
    /// does not load or is not a DefaultInformationMessages, an empty list is used so that later
    /// processing still works.
    /// </summary>
    void Awake()
    {
        instance = this;
        _messages = new Dictionary<InformationMessage.ShowEvent, StateMessages>();

        var defaultMessages = Resources.Load(GameSettings.instance._footprint.defaultInformationMessages) as DefaultInformationMessages;
        if (defaultMessages != null)
        {
            _defaultMessages = defaultMessages._defaultMessages;
        }
        else
        {
            _defaultMessages = new List<InformationMessage>();
        }

        _slotMachine = SlotMachine.instance;
        _slotMachine.OnLoad += OnLoad;
        _slotMachine.OnEarlyLoad += OnEarlyLoad;
        _slotMachine.OnAfterSpinResultCalculation += OnAfterSpinResultCalculation;
        _slotMachine.OnSpinStart += OnSpinStart;
        _slotMachine.OnBetAmountChange += OnBetAmountChange;
        // A credit top-up can lift the balance above the bet, so the out-of-coins text is
        // rechecked then as well as on bet changes.
        CreditBalance.instanceTotalCredits.OnApplyPendingCredits += ResetOocMessage;

        // The big-win hooks exist only under this game-settings flag; they dim the message bar
        // while a banner is on screen.
        if (GameSettings.instance._isSegaOrAtlanta)
        {
            BigWinText bigWinTextObj = Core.Get<BigWinText>();
            if (bigWinTextObj != null)
            {
                bigWinTextObj.OnStart +=  OnBigWinStart;
                bigWinTextObj.OnHide += OnBigWinEnd;
            }
        }
    }

    /// <summary>
    /// Mirrors Awake's subscriptions; unlike Awake, the credit balance is null-checked here so
    /// teardown proceeds when it no longer exists.
    /// </summary>
    void OnDestroy()
    {
        _slotMachine.OnLoad -= OnLoad;
        _slotMachine.OnEarlyLoad -= OnEarlyLoad;
        _slotMachine.OnAfterSpinResultCalculation -= OnAfterSpinResultCalculation;
        _slotMachine.OnSpinStart -= OnSpinStart;
        _slotMachine.OnBetAmountChange -= OnBetAmountChange;
        if (CreditBalance.instanceTotalCredits != null)
        {
            CreditBalance.instanceTotalCredits.OnApplyPendingCredits -= ResetOocMessage;
        }

        if (GameSettings.instance._isSegaOrAtlanta)
        {
            BigWinText bigWinTextObj = Core.Get<BigWinText>();
            if (bigWinTextObj != null)
            {
                bigWinTextObj.OnStart -= OnBigWinStart;
                bigWinTextObj.OnHide -= OnBigWinEnd;
            }
        }
    }
    #endregion

    #region Callbacks

    /// <summary>
    /// Passing null clears every event table and refills it with the default messages alone.
    /// </summary>
    void OnEarlyLoad()
    {
        NewDataLoaded(null);
    }

    void OnLoad(SlotMachineThemeConfig themeConfig)
    {
        TryShowMessage(InformationMessage.ShowEvent.OnLoad, TargetTextbox.YouWonX);
    }

    /// <summary>
    /// Any payout, free-spin award or bonus-game play counts as a win here, so a spin that only
    /// awards free spins still takes the win branch; the free-spin flag picks the FS variant of
    /// each event.
    /// </summary>
    void OnAfterSpinResultCalculation(List<PaylineResult> results, SpinResultSummary summary)
    {
        if (summary._totalPayout > 0 || summary._freeSpins > 0 || summary._minigamePlays > 0)
        {
            if (!_slotMachine._model._isFreeSpinningOrWonFreeSpins)
            {
                TryShowMessage(InformationMessage.ShowEvent.OnStopAndWin, TargetTextbox.YouWonX);
            }
            else
            {
                TryShowMessage(InformationMessage.ShowEvent.OnStopAndWinFS, TargetTextbox.YouWonX);
            }
        }
        else
        {
            if (!_slotMachine._model._isFreeSpinningOrWonFreeSpins)
            {
                TryShowMessage(InformationMessage.ShowEvent.OnNoWin, TargetTextbox.YouWonX);
            }
            else
            {
                TryShowMessage(InformationMessage.ShowEvent.OnNoWinFS, TargetTextbox.YouWonX);
            }
        }

        // The bar is hidden on a big win right after the result message is chosen; OnBigWinEnd
        // restores it.
        if (GameSettings.instance._isSegaOrAtlanta && _slotMachine._model._gotBigWin)
        {
            _slotMachine._uiManagerSlotMachine.SetInformationMessagesAlpha(0);
        }
    }

    /// <summary>
    /// Resets the payline counter that PaylineIndexEquals compares against, before the spin message
    /// is chosen, so a condition checked here sees index 0.
    /// </summary>
    public void OnSpinStart()
    {
        _currentPaylineIndex = 0;
        TryShowMessage(InformationMessage.ShowEvent.OnSpin, TargetTextbox.YouWonX);
    }

    void OnBetAmountChange(double betAmount)
    {
        ResetOocMessage();
    }

    /// <summary>
    /// Acts only while the bar still shows the out-of-coins text and the displayed credits now
    /// exceed the current bet; any other text is left alone. Example: displayed 500, bet 100 and
    /// the OOC text showing, so the text is replaced with null.
    /// </summary>
    void ResetOocMessage()
    {
        //Edge case on show text
        if (UiManager.instance.InSlotMachine && CreditBalance.instanceTotalCredits != null
            && CreditBalance.instanceTotalCredits._displayedCredits > SlotMachine.instance._model._currentBetAmount)
        {
            // setActive is false so that this check does not switch which text box is visible.
            TextBoxProxy tb = GetTextBoxTarget(TargetTextbox.YouWonX, false);
            if (tb != null && tb.text == OOC_MSG)
            {
                ShowCustomMessage(null);
            }
        }
    }

    /// <summary>
    /// Banners from the start of free spins leave the bar visible; a banner from any other source
    /// hides the bar until OnBigWinEnd.
    /// </summary>
    void OnBigWinStart(BigWinText.CustomBigWin.Message msg)
    {
        _lastBigWinType = msg;

        if (msg._source == BigWinText.CustomBigWin.Message.Source.FreeSpinsStart)
        {
            return;
        }

        _slotMachine._uiManagerSlotMachine.SetInformationMessagesAlpha(0);
    }

    /// <summary>
    /// Reads the source stored by OnBigWinStart; when a free-spins-summary banner closes, the
    /// OnFSCountUpEnded messages are also tried once the bar is visible again.
    /// </summary>
    void OnBigWinEnd()
    {
        if (_lastBigWinType._source == BigWinText.CustomBigWin.Message.Source.FreeSpinsStart)
        {
            return;
        }

        _slotMachine._uiManagerSlotMachine.SetInformationMessagesAlpha(1);

        if (_lastBigWinType._source == BigWinText.CustomBigWin.Message.Source.FreeSpinsSummary)
        {
            TryShowMessage(InformationMessage.ShowEvent.OnFSCountUpEnded, TargetTextbox.YouWonX);
        }
    }
    #endregion

    #region Main logic

    /// <summary>
    /// Called once per shown payline result. The counter is incremented after the message is
    /// chosen, so the first payline after a spin matches PaylineIndexEquals 0 and the second
    /// matches 1. The free-spin variant is also used once free spinning has just finished.
    /// </summary>
    public void ShowPayline(PaylineResult result)
    {
        if (!_slotMachine._model._isFreeSpinningOrWonFreeSpins
            && !_slotMachine._doneFreeSpinning)
        {
            TryShowMessage(InformationMessage.ShowEvent.OnWin, TargetTextbox.YouWonX, result);
        }
        else
        {
            TryShowMessage(InformationMessage.ShowEvent.OnWinFS, TargetTextbox.YouWonX, result);
        }
        _currentPaylineIndex++;
    }

    /// <summary>
    /// A _data containing CountUp skips text formatting: the XPaysY box is activated and handed to
    /// the last-win credit display, and the target argument is ignored.
    /// </summary>
    void FormatAndShowMessage(InformationMessage msg, TargetTextbox target, object arg)
    {
        //this message contains a countup, handle things a bit differently
        if (msg._data.Contains("CountUp"))
        {
            TextBoxProxy tb = GetTextBoxTarget(TargetTextbox.XPaysY, true);
            if (tb != null)
            {
                ShowCountUp(tb);
            }
        }
        else
        {
            string input = FormatString(msg, arg);
            DoShowMessage(input, target);
        }
    }

    /// <summary>
    /// Fills tokens by plain string replacement, so a token whose source data is absent (no spin
    /// summary, no payline argument) stays in the text. Square brackets are stripped last, after
    /// tokens such as [%BONUS_GAME%] have been matched with them.
    /// </summary>
    string FormatString(InformationMessage msg, object arg)
    {
        string input = msg._text;

        // Payline tokens are filled only for messages tagged with a win event, and only when the
        // argument is a PaylineResult.
        if ((msg._showEvent & InformationMessage.ShowEvent.OnWin) != 0 || (msg._showEvent & InformationMessage.ShowEvent.OnWinFS) != 0)
        {
            PaylineResult result = arg as PaylineResult;
            if (result != null)
            {
                // Win amount is payout times last bet, for example 5 times 2 gives 10; in free
                // spins under this tournament mode it is also scaled by the tournament points
                // ratio, so a ratio of 0.5 gives 5.
                if (TournamentDataManager.instance.GuamStyleTournamentPoints() && _slotMachine._model._isFreeSpinningOrWonFreeSpins)
                {
                    input = input.Replace("%WIN_AMOUNT%",
                        HelperMethods.FixRounding(result._payOut * (double)_slotMachine._model._lastBetAmount * TournamentDataManager.instance.GetTournamentPointsRatioGuam()));
                }
                else
                {
                    input = input.Replace("%WIN_AMOUNT%", HelperMethods.FixRounding(result._payOut * (double)_slotMachine._model._lastBetAmount));
                }
                
                input = input.Replace("%PAYOUT%", HelperMethods.FixRounding(result._payOut));
                input = input.Replace("%MULTIPLIER%", result._multiplier.ToString());
                input = input.Replace("%SYMBOL_COUNT%", result._count.ToString());

                if (_slotMachine._model._themeConfig._use1024Paylines)
                {
                    int numWays = result._accumulate;
                    // Example: 3 ways gives " on 3 Ways", while 1 way gives an empty suffix so the
                    // sentence does not mention ways.
                    string suffix = numWays > 1 ? " on " + numWays + " Way" + (numWays > 1 ? "s" : string.Empty) : string.Empty;
                    input = input.Replace("%RESULT_NUM_WAYS_SUFFIX%", suffix);
                }
                else
                {
                    input = input.Replace("%RESULT_NUM_WAYS_SUFFIX%", string.Empty);
                }

                if (result._isGroupMatch)
                {
                    input = input.Replace("%SYMBOL_NAME%", "ANY " + GetGroupName(result));
                }
                else
                {
                    input = input.Replace("%SYMBOL_NAME%", GetSymbolName(result._symbol));
                }

                // A multiplier of 3 gives "3x "; a multiplier of 1 or less gives nothing.
                string multiplierPrefix = result._multiplier > 1 ? result._multiplier + "x " : string.Empty;
                input = input.Replace("%MULTIPLIER_PREFIX%", multiplierPrefix);
            }
        }

        if (_slotMachine._lastSpinResultSummary != null)
        {
            // The scatter count comes from the first free-spins payline only.
            if (_slotMachine._lastSpinResultSummary._freeSpinsPaylines != null && _slotMachine._lastSpinResultSummary._freeSpinsPaylines.Count > 0)
            {
                input = input.Replace("%SCATTER_NUM%", _slotMachine._lastSpinResultSummary._freeSpinsPaylines[0]._count.ToString());
            }

            // The total is blanked while a big-win banner has been shown and not yet closed.
            if (_slotMachine._gotBigWin && !_slotMachine._bigWinBannerClosed)
            {
                input = input.Replace("%TOTAL_WIN_AMOUNT%", string.Empty);
            }
            else
            {
                input = input.Replace("%TOTAL_WIN_AMOUNT%", HelperMethods.FixRounding(_slotMachine._lastSpinResultSummary._totalPayout));
            }
            input = input.Replace("%RESULT_FREE_SPINS%", _slotMachine._lastSpinResultSummary._freeSpins.ToString());
            input = input.Replace("%RESULT_MINIGAME_PLAYS%", _slotMachine._lastSpinResultSummary._minigamePlays.ToString());
        }

        if (_slotMachine._lastWinResultSummary != null)
        {
            // The prefix inserts another token, which the next line fills, so these two
            // replacements must stay in this order.
            input = input.Replace("%LAST_WIN_PREFIX%", "Last Win [%LAST_WIN_AMOUNT%]: ");
            input = input.Replace("%LAST_WIN_AMOUNT%", HelperMethods.FixRounding(_slotMachine._lastWinResultSummary._totalPayout));
        }
        else
        {
            // With no previous win the prefix is blanked, but a bare %LAST_WIN_AMOUNT% token would
            // remain.
            input = input.Replace("%LAST_WIN_PREFIX%", string.Empty);
        }

        
        if (_slotMachine._lastPaylineResults != null)
        {
            input = input.Replace("%RESULT_NUM_PAYLINES%", _slotMachine._lastPaylineResults.Count.ToString("N0"));
        }

        // While the reels spin, the current spin's payout is subtracted from the free-spin total.
        // Example: a free-spin payout of 300 while spinning with a current payout of 50 shows 250.
        double freeSpinPayout = _slotMachine._model._freeSpinPayout - (_slotMachine._isSpinning ? _slotMachine._model._currentSpinResultSummary._totalPayout : 0);
        input = input.Replace("%FREE_SPINS_WIN_AMOUNT%", HelperMethods.FixRounding(freeSpinPayout));
        input = input.Replace("%FREE_SPINS_LAST_WIN_AMOUNT%", _slotMachine._lastFreeSpinPayout.ToString("N0"));

        input = input.Replace("%FREE_SPINS%", _slotMachine._prevNumFreeSpins.ToString());
        input = input.Replace("%THEME_NAME%", _slotMachine._themeConfig._name);
        // The symbol's display name, or the fallback word when no name is found, is upper-cased.
        input = input.Replace("%SCATTER%", GetSymbolName(SymbolValue.Hi_Scatter, "SCATTER").ToUpper());
        input = input.Replace("%WILD%", GetSymbolName(SymbolValue.Hi_Wild, "WILD").ToUpper());
        input = input.Replace("%BONUS%", GetSymbolName(SymbolValue.Hi_Bonus, "BONUS").ToUpper());
        input = input.Replace("[%BONUS_GAME%]", Paytable.GetBonusGameName().ToUpper());
        if (_slotMachine._themeConfig._use1024Paylines)
        {
            // Ways count depends only on whether the reel config is 3x5.
            int numLines = _slotMachine._themeConfig._reelConfigId == ReelsConfig.ReelsConfiguration.Config3x5 ? 243 : 1024;
            input = input.Replace("%LINE_TYPE%", "ways");
            input = input.Replace("%MAX_LINES%", numLines.ToString());
        }
        else
        {
            input = input.Replace("%LINE_TYPE%", _slotMachine._spinResolver._numPayLines == 1 ? "line" : "lines");
            input = input.Replace("%MAX_LINES%", _slotMachine._spinResolver._numPayLines.ToString());
        }

        //used for win screen only
        if (input.Contains("%MECH_REWARD%") && msg._data != string.Empty)
        {
            string overwrite = string.Empty;
            var mechanic = _slotMachine._model.GetCustomMechanics(msg._data);
            if (mechanic != null)
            {
                overwrite = mechanic.RewardLiteral();
            }
            input = input.Replace("%MECH_REWARD%", overwrite);
        }

        if (TournamentDataManager._data != null)
        {
            double minBet = TournamentDataManager.instance.GetMinBetAmount();
            // The minimum bet shown includes its ante.
            input = input.Replace("%TOURNEY_MIN_BET%", HelperMethods.FixRounding(minBet + TournamentDataManager.instance.GetBetAnteAmount(minBet,false)));
        }

        input = input.Replace("[", string.Empty);
        input = input.Replace("]", string.Empty);
        
        return input;
    }
  
    public void ShowOutOfCoins()
    {
        DoShowMessage(OOC_MSG, TargetTextbox.YouWonX);
    }

    public void ShowCustomMessage(string msg)
    {
        DoShowMessage(msg, TargetTextbox.YouWonX);
    }

    #endregion

    #region Processing Messages

    /// <summary>
    /// Rebuilds every event table from scratch, including new bags. Theme messages are filed before
    /// defaults, so for the same event a theme's ordered-list messages are checked before the
    /// default ones.
    /// </summary>
    public void NewDataLoaded(InformationMessagesData data, bool includeDefaultMessages = true)
    {
        _messages.Clear();

        if (data != null)
        {
            ProcessMessages(data._messages);
        }

        if (includeDefaultMessages)
        {
            ProcessMessages(_defaultMessages);
        }
    }

    void ProcessMessages(List<InformationMessage> messages)
    {
        for (int i = 0; i < messages.Count; i++)
        {
            var message = messages[i];
            AddMessageToStateMessages(message);

            if (OnMessageProcess != null)
            {
                OnMessageProcess(this, message);
            }
        }
    }

    /// <summary>
    /// Iterates every declared ShowEvent bit and files the message once per bit it carries.
    /// Example: OnWin | OnWinFS lands in both events' tables, while a message with no bits set is
    /// filed nowhere.
    /// </summary>
    void AddMessageToStateMessages(InformationMessage msg)
    {
        foreach (InformationMessage.ShowEvent showEv in Enum.GetValues(typeof(InformationMessage.ShowEvent)))
        {
            if ((msg._showEvent & showEv) != 0)
            {
                StateMessages stateMessages;
                if (_messages.ContainsKey(showEv))
                {
                    stateMessages = _messages[showEv];
                }
                else
                {
                    stateMessages = new StateMessages(Brain.instance._rnd._rand);
                    _messages.Add(showEv, stateMessages);
                }

                switch (msg._storage)
                {
                    case InformationMessage.Storage.OrderedList:
                        stateMessages._list.Add(msg);
                        break;
                    case InformationMessage.Storage.ShuffleBag:
                        stateMessages._bag.Add(msg, msg._weight);
                        break;
                }
            }
        }
    }

    #endregion

    /// <summary>
    /// Returns the message shown, or null when the event has no table or nothing passed.
    /// </summary>
    private InformationMessage TryShowMessage(InformationMessage.ShowEvent ev, TargetTextbox target, object arg = null)
    {
        StateMessages stateMessages = null;
            
        if (_messages.ContainsKey(ev))
        {
            stateMessages = _messages[ev];
        }
        
        if (stateMessages == null)
        {
            return null;
        }

        foreach (var msgOrList in stateMessages._list)
        {
            if (CheckCondition(msgOrList, arg))
            {
                FormatAndShowMessage(msgOrList, target, arg);
                return msgOrList;
            }
        }

        // The bag is drawn at most 40 times. A draw whose condition fails counts as a try, and a
        // null draw stops early. If nothing passes, an error is logged and the previous text
        // stays.
        const int MAX_TRIES = 40;
        int tryNum = 0;

        if (stateMessages._bag.Size != 0)
        {
            while (tryNum < MAX_TRIES)
            {
                var message = stateMessages._bag.Next();

                if (message == null)
                {
                    break;
                }

                if (CheckCondition(message, arg))
                {
                    FormatAndShowMessage(message, target, arg);
                    return message;
                }

                tryNum++;
            }

            Debug.LogError("Tried to show random message but failed.");
        }

        return null;
    }

    /// <summary>
    /// Counts paylines shown since the last spin start; PaylineIndexEquals compares against it.
    /// </summary>
    int _currentPaylineIndex = 0;

    /// <summary>
    /// A delegate on the message overrides the enum condition entirely. Count conditions cast the
    /// float arguments to int, which truncates, so an _arg1 of 2.9 compares as 2. A condition not
    /// handled by the switch logs an error and fails.
    /// </summary>
    bool CheckCondition(InformationMessage msg, object arg)
    {
        if (msg.CheckCondition != null)
        {
            return msg.CheckCondition(arg);
        }

        switch (msg._condition)
        {
            case InformationMessage.Condition.None:
                return true;
            case InformationMessage.Condition.NotBettingMax:
                return !_slotMachine._model.IsMaxBetIndex();
            case InformationMessage.Condition.BettingMax:
                return _slotMachine._model.IsMaxBetIndex();
            case InformationMessage.Condition.FinalFreeSpin:
                return _slotMachine._model._isFreeSpinningOrWonFreeSpins && _slotMachine._prevNumFreeSpins == 1;
            case InformationMessage.Condition.NumberOfFreeSpinsRemainingEqualTo:
                return _slotMachine._prevNumFreeSpins == (int)msg._arg1;
            case InformationMessage.Condition.NumberOfFreeSpinsRemainingGreaterThan:
                return _slotMachine._prevNumFreeSpins > (int)msg._arg1;
            case InformationMessage.Condition.ShowProgressiveDetails:
                TournamentDataManager tournMan = TournamentDataManager.instance;
                // Holds only on the tablet machine, while a progressive tournament runs and the
                // player is not betting in it.
                if (GameLoadingManager._tabletSlotMachine && tournMan.ProgressiveTournamentActive() && !tournMan.IsBettingInTournament(true))
                {
                    return true;
                }
                return false;
            case InformationMessage.Condition.NumberOfSymbolsEqualTo:
                {
                    var symbols = _slotMachine._model._symbolCollectionManagerModel;
                    // A symbol absent from the board-count dictionary fails all three count
                    // checks, LessThan included. Example: no scatters on the board with LessThan 3
                    // gives false.
                    if (symbols._boardSymbols.ContainsKey(msg._arg2) && symbols._boardSymbols[msg._arg2] == (int)msg._arg1)
                    {
                        return true;
                    }
                    return false;
                }
            case InformationMessage.Condition.NumberOfSymbolsLessThan:
                {
                    var symbols = _slotMachine._model._symbolCollectionManagerModel;
                    if (symbols._boardSymbols.ContainsKey(msg._arg2) && symbols._boardSymbols[msg._arg2] < (int)msg._arg1)
                    {
                        return true;
                    }
                    return false;
                }
            case InformationMessage.Condition.NumberOfSymbolsGreaterThan:
                {
                    var symbols = _slotMachine._model._symbolCollectionManagerModel;
                    if (symbols._boardSymbols.ContainsKey(msg._arg2) && symbols._boardSymbols[msg._arg2] > (int)msg._arg1)
                    {
                        return true;
                    }
                    return false;
                }
            case InformationMessage.Condition.WinInARowNoMultipliers:
                {
                    PaylineResult result = arg as PaylineResult;
                    if (result == null)
                        return false;

                    if (result._match != PaylineResultMatchType.InARow)
                        return false;

                    if (result._multiplier != 1)
                        return false;

                    // A symbol argument of None accepts any symbol; otherwise it must equal the
                    // payline's symbol. Only in-a-row wins with a multiplier of exactly 1 reach
                    // this point.
                    if ((int)msg._arg2 == (int)SymbolValue.None)
                        return true;

                    return msg._arg2 == result._symbol;
                }
            case InformationMessage.Condition.WinInARowWithMultipliers:
                {
                    PaylineResult result = arg as PaylineResult;
                    if (result == null)
                        return false;

                    if (result._match != PaylineResultMatchType.InARow)
                        return false;

                    // This variant passes for any multiplier other than 1.
                    if (result._multiplier == 1)
                        return false;

                    if ((int)msg._arg2 == (int)SymbolValue.None)
                        return true;

                    return msg._arg2 == result._symbol;
                }
            case InformationMessage.Condition.WinAny:
                {
                    PaylineResult result = arg as PaylineResult;
                    if (result == null)
                        return false;

                    // Only scatter matches pass; a None symbol argument accepts any scattered
                    // symbol.
                    if (result._match != PaylineResultMatchType.Scatter)
                        return false;

                    if ((int)msg._arg2 == (int)SymbolValue.None)
                        return true;

                    return msg._arg2 == result._symbol;
                }
            case InformationMessage.Condition.EndFreeSpins:
                // True when free spinning with none remaining, or once the machine reports that
                // free spinning is done.
                if (_slotMachine._model._isFreeSpinningOrWonFreeSpins && _slotMachine._model._numFreeSpins <= 0)
                    return true;
                return _slotMachine._doneFreeSpinning;
            case InformationMessage.Condition.PayoutGreaterThan:
                return _slotMachine._lastSpinResultSummary._totalPayout > msg._arg1;
            case InformationMessage.Condition.FreeSpinsWonGreaterThan:
                return _slotMachine._lastSpinResultSummary._freeSpins > msg._arg1;
            case InformationMessage.Condition.RetriggerFreeSpinsGreaterThan:
                // These two conditions split free-spin awards on whether the model has recorded
                // any retrigger.
                return _slotMachine._model._freeSpinReTriggers > 0 && _slotMachine._lastSpinResultSummary._freeSpins > msg._arg1;
            case InformationMessage.Condition.NoRetriggerFreeSpinsGreaterThan:
                return _slotMachine._model._freeSpinReTriggers == 0 && _slotMachine._lastSpinResultSummary._freeSpins > msg._arg1;
            case InformationMessage.Condition.SpecialSpinsGreaterThan:
                return _slotMachine._lastSpinResultSummary != null && _slotMachine._lastSpinResultSummary._specialSpins > msg._arg1;
            case InformationMessage.Condition.BonusGamePlaysGreaterThan:
                return _slotMachine._lastSpinResultSummary._minigamePlays > msg._arg1;
            case InformationMessage.Condition.LevelUpPercentGreaterThan:
                return ExpManager.instance._levelUpPercent > msg._arg1;
            case InformationMessage.Condition.LevelUpPercentLessThan:
                return ExpManager.instance._levelUpPercent < msg._arg1;
            case InformationMessage.Condition.LevelUpPercentInRange:
                // Half-open range, with _arg1 inclusive and _arg3 exclusive. Example: 50 to 75
                // matches 50 and 74.9 but not 75.
                return ExpManager.instance._levelUpPercent >= msg._arg1 &&
                       ExpManager.instance._levelUpPercent < msg._arg3;
            case InformationMessage.Condition.NumberOfSymbolsPerReelsEqualTo:
                {
                    // The per-reel conditions count occurrences of _arg2 in each reel of the final
                    // board. EqualTo, GreaterThan and InRange hold as soon as any one reel
                    // qualifies.
                    var symbols = _slotMachine._model._symbolCollectionManagerModel._finalBoard;

                    for (int reel = 0; reel < symbols.Length; reel++)
                    {
                        int numSymbols = 0;
                        for (int row = 0; row < symbols[reel].Length; row++)
                        {
                            SymbolValue symbolValue = symbols[reel][row]._symbolValue;
                            if (msg._arg2 == symbolValue)
                            {
                                numSymbols++;
                            }
                        }

                        if (numSymbols == (int)msg._arg1)
                        {
                            return true;
                        }
                    }

                    return false;
                }
            case InformationMessage.Condition.NumberOfSymbolsPerReelsLessThan:
                {
                    var symbols = _slotMachine._model._symbolCollectionManagerModel._finalBoard;

                    // LessThan instead requires every reel to be below _arg1, and an empty board
                    // gives true. Example: counts 0, 2, 1 with a threshold of 2 give false because
                    // the second reel reaches 2.
                    bool allLowerThan = true;

                    for (int reel = 0; reel < symbols.Length; reel++)
                    {
                        int numSymbols = 0;
                        for (int row = 0; row < symbols[reel].Length; row++)
                        {
                            SymbolValue symbolValue = symbols[reel][row]._symbolValue;
                            if (msg._arg2 == symbolValue)
                            {
                                numSymbols++;
                            }
                        }

                        if (numSymbols >= (int)msg._arg1)
                        {
                            allLowerThan = false;
                        }
                    }

                    return allLowerThan;
                }
            case InformationMessage.Condition.NumberOfSymbolsPerReelsGreaterThan:
                {
                    var symbols = _slotMachine._model._symbolCollectionManagerModel._finalBoard;

                    for (int reel = 0; reel < symbols.Length; reel++)
                    {
                        int numSymbols = 0;
                        for (int row = 0; row < symbols[reel].Length; row++)
                        {
                            SymbolValue symbolValue = symbols[reel][row]._symbolValue;
                            if (msg._arg2 == symbolValue)
                            {
                                numSymbols++;
                            }
                        }

                        if (numSymbols > (int)msg._arg1)
                        {
                            return true;
                        }
                    }

                    return false;
                }
            case InformationMessage.Condition.NumberOfSymbolsPerReelsInRange:
                {
                    var symbols = _slotMachine._model._symbolCollectionManagerModel._finalBoard;

                    for (int reel = 0; reel < symbols.Length; reel++)
                    {
                        int numSymbols = 0;
                        for (int row = 0; row < symbols[reel].Length; row++)
                        {
                            SymbolValue symbolValue = symbols[reel][row]._symbolValue;
                            if (msg._arg2 == symbolValue)
                            {
                                numSymbols++;
                            }
                        }

                        if (numSymbols >= (int)msg._arg1 && numSymbols < (int)msg._arg3)
                        {
                            return true;
                        }
                    }

                    return false;
                }
            case InformationMessage.Condition.PaylineIndexEquals:
                // Compares the int counter to the float argument, so an _arg1 with a fraction
                // never matches.
                return _currentPaylineIndex == msg._arg1; 
        }

        Debug.LogError("Condition type not supported " + msg._condition);
        return false;
    }

   

    /// <summary>
    /// The target box is activated and the other hidden before the text is written; a missing
    /// machine, UI manager or target box means nothing is written.
    /// </summary>
    void DoShowMessage(string input, TargetTextbox target)
    {
        TextBoxProxy tbTarget = GetTextBoxTarget(target, true);
        if (tbTarget != null)
        {
            tbTarget.text = input;
        }
    }

    /// <summary>
    /// When the box being hidden is the one the last-win display writes to, that display's
    /// reference is cleared, so it no longer points at a hidden box.
    /// </summary>
    TextBoxProxy GetTextBoxTarget(TargetTextbox target, bool setActive)
    {
        if (_slotMachine == null) return null;
        UiManagerSlotMachine uiManager = _slotMachine._uiManagerSlotMachine;
        if (uiManager == null) return null;

        TextBoxProxy tbTarget = target == TargetTextbox.XPaysY ? uiManager._xPaysY : uiManager._youWonX;
        TextBoxProxy other = target == TargetTextbox.XPaysY ? uiManager._youWonX : uiManager._xPaysY;

        if (setActive)
        {
            if (tbTarget != null)
            {
                tbTarget.gameObject.SetActive(true);
            }
            if (other != null)
            {
                other.gameObject.SetActive(false);
                if (other == CreditBalance.instanceLastWin._textBox)
                {
                    CreditBalance.instanceLastWin._textBox = null;
                }
            }
        }

        return tbTarget;
    }

    /// <summary>
    /// Points the last-win credit display at this box; no text is written here.
    /// </summary>
    void ShowCountUp(TextBoxProxy targetTb)
    {
        CreditBalance.instanceLastWin._textBox = targetTb;
    }

    /// <summary>
    /// Builds a throwaway message whose _data takes the count-up path, which attaches XPaysY to the
    /// last-win display; with clear set, that box's text is then emptied.
    /// </summary>
    public void ForceLastWinCountUp(bool clear = false)
    {
        FormatAndShowMessage(new InformationMessage() { _data = "CountUp" }, TargetTextbox.XPaysY, null);

        if(clear)
        {
            TextBoxProxy tb = GetTextBoxTarget(TargetTextbox.XPaysY, true);
            tb.text = string.Empty;
        }
    }

    /// <summary>
    /// Lookup order: fixed names for the experience and tournament symbols first, then a skin
    /// override name if one is set, then the symbol collection's name, with defaultValue as the
    /// fallback.
    /// </summary>
    string GetSymbolName(SymbolValue symbolValue, string defaultValue = "")
    {
        if (symbolValue == SymbolValue.Xp_Star)
        {
            return "Bonus Experience";
        }

        if (symbolValue == SymbolValue.Tournament_Symbol)
        {
            return "Tournament Points";
        }

        if (SymbolAnimationSkinOverrides.instance != null)
        {
            var skinSettings = SymbolAnimationSkinOverrides.instance.GetSkin(symbolValue, string.Empty);
            if (skinSettings != null && !string.IsNullOrEmpty(skinSettings._symbolName))
            {
                return skinSettings._symbolName;
            }
        }

        return _slotMachine._model._symbolCollectionManagerModel.GetNameForSymbolIdSafe(symbolValue, defaultValue);
    }

    /// <summary>
    /// Starts from the payline's group name and replaces it with each member symbol's group-name
    /// override in turn, so the last member that has an override decides the name.
    /// </summary>
    string GetGroupName(PaylineResult result)
    {
        PayoutTable.Entry entry = _slotMachine._model._spinResolver._payoutTable.GetPayoutForGroup(result._groupName);
        string ret = result._groupName;
        for (int i = 0; i < entry._source._symbols.Count; i++)
        {
            SymbolValue symbol = entry._source._symbols[i];

            var symbolInfo = _slotMachine._model._symbolCollectionManagerModel.GetSymbolForSymbolId(symbol);
            if (!string.IsNullOrEmpty(symbolInfo._paytableHints._groupNameOverride))
            {
                ret = symbolInfo._paytableHints._groupNameOverride;
            }
        }
        return ret;
    }
}
