/*
 * Shows the free-spins-won banner through BigWinText, choosing start or retrigger text, and a
 * diamond-spins variant for Guam-style tournament points. Under the older flow it hooks the start
 * and retrigger events itself. When a SlotMachineFlow exists it hooks nothing and leaves
 * ShowBanner for other callers. Unload removes only the hooks that Init added.
 */
using ZENLANIX;
using UnityEngine;

public class CustomFreeSpinsBanner : CustomMechanicsView, IRequireBigWin, IRequireSlotMachine
{
    public Alignment _alignment;
    public float _bannerAnimationTime = -1;

    private bool _useNewFlow;

    public enum Alignment
    {
        CenterOnReels,
        CenterOnScreen,
    }

    public SlotMachine _slotMachine { get; set; }
    public BigWinText _bigWin { get; set; }

    private const string _message = "%FREE_SPINS% FREE SPINS WON!";
    private const string _messageGuam = "<sprite=0>%FREE_SPINS% DIAMOND SPINS!";
    private const string _rotatorText = "TAP TO START";

    private const string _messageFreeSpin = "+%FREE_SPINS% FREE SPINS!";
    private const string _messageFreeSpinGuam = "<sprite=0>+%FREE_SPINS% DIAMOND SPINS!";
    private const string _rotatorTextFreeSpin = "TAP TO CONTINUE";

    private const float _message1Time = 3f;
    private const float _message2Time = 3f;

    protected override void Init()
    {
        _slotMachine = SlotMachine.instance;
        _bigWin = Core.Get<BigWinText>();

        if (Core.Exists<SlotMachineFlow>())
        {
            _useNewFlow = true;
        }
        else
        {
            _slotMachine.OnStartFreeSpins += OnStartFreeSpins;
            _slotMachine.OnRetriggerFreeSpins += OnRetriggerFreeSpins;
        }
    }

    protected override void Unload()
    {
        if (!_useNewFlow)
        {
            _slotMachine.OnStartFreeSpins -= OnStartFreeSpins;
            _slotMachine.OnRetriggerFreeSpins -= OnRetriggerFreeSpins;
        }
    }

    private void OnStartFreeSpins(int numFreeSpins)
    {
        ShowBanner(numFreeSpins, false);
    }

    private void OnRetriggerFreeSpins(int numFreeSpins)
    {
        ShowBanner(numFreeSpins, true);
    }

    public void ShowBanner(int numFreeSpins, bool retrigger)
    {
        // No banner is shown while the machine is in the free-spins summary state, and none is
        // shown for a count of 0.
        if (_slotMachine._state == SlotMachine.State.FreeSpinsSummary)
        {
            return;
        }

        if (numFreeSpins != 0)
        {
            var tdm = TournamentDataManager.instance;
            var gm = GameSettings.instance;

            bool guamcomp = tdm.GuamStyleTournamentPoints();

            string msg = retrigger
                ? (guamcomp ? _messageFreeSpinGuam : _messageFreeSpin)
                : (guamcomp ? _messageGuam : _message);

            // The count replaces the placeholder, e.g. 10 on a first trigger gives "10 FREE SPINS
            // WON!" and on a retrigger "+10 FREE SPINS!".
            var msgText = msg.Replace("%FREE_SPINS%", numFreeSpins.ToString());
            var message = new BigWinText.CustomBigWin.Message(msgText);
            message._source = BigWinText.CustomBigWin.Message.Source.FreeSpinsStart;

            // The tap prompt and both message times are set only when the game's free-spins start
            // delay is 0; otherwise the message keeps its own defaults.
            if (gm._freeSpinsStartDelay == 0)
            {
                message._rotatorText = retrigger ? _rotatorTextFreeSpin : _rotatorText;
                message._message1Time = _message1Time;
                message._message2Time = _message2Time;
            }

            // _bannerAnimationTime defaults to -1, so the overload without a time is used unless a
            // positive value is set.
            if (_bannerAnimationTime > 0)
            {
                _bigWin.ShowFreeSpins(message, _bannerAnimationTime);
            }
            else
            {
                _bigWin.ShowFreeSpins(message);
            }
        }
    }
}
