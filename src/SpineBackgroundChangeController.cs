/*
 * Switches a Spine background between normal and free-spin looks, and shows a big-win loop during
 * big wins in normal play. Awake subscribes to the slot machine's free-spin start and post-summary
 * events and to the big-win text's start and hide events, and OnDestroy removes the same handlers.
 * Free-spin changes clear the track and play a transition clip followed by a looping idle. Big-win
 * handlers only queue animations and are ignored while free spins are running or have been won, so
 * they never override the free-spin background.
 */
using Spine.Unity;
using UnityEngine;

public class SpineBackgroundChangeController : MonoBehaviour
{
    [SerializeField] private SkeletonAnimation _animation;
    [SerializeField] private string _idle;
    [SerializeField] private string _fsIdle;
    [SerializeField] private string _fsIn;
    [SerializeField] private string _fsOut;
    [SerializeField] private string _bigWin;

    /// <summary>
    /// Holds whether the free-spin background is showing; it starts false to match the normal idle.
    /// </summary>
    private bool _active = false;

    private SlotMachine _slotMachine;
    private BigWinText _bigWinText;

    private void Awake()
    {
        _slotMachine = SlotMachine.instance;
        _bigWinText = Core.Get<BigWinText>();

        _slotMachine.OnStartFreeSpins += OnStartFreeSpins;
        _slotMachine.OnAfterFreeSpinsSummary += OnAfterFreeSpinsSummary;

        _bigWinText.OnStart += OnBigWinStart;
        _bigWinText.OnHide += OnBigWinHide;
    }

    private void OnDestroy()
    {
        _slotMachine.OnStartFreeSpins -= OnStartFreeSpins;
        _slotMachine.OnAfterFreeSpinsSummary -= OnAfterFreeSpinsSummary;

        _bigWinText.OnStart -= OnBigWinStart;
        _bigWinText.OnHide -= OnBigWinHide;
    }

    private void OnBigWinStart(BigWinText.CustomBigWin.Message message)
    {
        if (_slotMachine._model._isFreeSpinningOrWonFreeSpins)
        {
            return;
        }
        // Only the count-up message starts the big-win loop; other big-win messages leave the
        // background as it is.
        if (message._messageType != BigWinText.CustomBigWin.MessageType.WinAmountCountUp)
        {
            return;
        }

        _animation.loop = false;
        // Queued behind the current entry rather than cutting it off, and then loops until
        // OnBigWinHide queues the idle.
        _animation.state.AddAnimation(0, _bigWin, true, 0f);
    }

    private void OnBigWinHide()
    {
        if (_slotMachine._model._isFreeSpinningOrWonFreeSpins)
        {
            return;
        }

        _animation.loop = false;
        _animation.state.AddAnimation(0, _idle, true, 0f);
    }

    private void OnStartFreeSpins(int fsCount)
    {
        ToggleFreeSpinsBackground(true);
    }

    private void OnEndFreeSpins(double winnings)
    {
        ToggleFreeSpinsBackground(false);
    }

    private void OnAfterFreeSpinsSummary(double winnings)
    {
        // The background reverts only after the free-spin summary, not when the spins themselves
        // end.
        OnEndFreeSpins(winnings);
    }
        
    private void ToggleFreeSpinsBackground(bool active)
    {
        // Repeated start or end events leave the current animation alone, so the transition clip
        // is not restarted.
        if (_active == active)
        {
            return;
        }

        _active = active;
        if (active)
        {
            // Clearing first makes the transition play at once instead of waiting behind a big-win
            // or idle loop.
            _animation.state.ClearTracks();
            _animation.state.AddAnimation(0, _fsIn, false, 0f);
            _animation.state.AddAnimation(0, _fsIdle, true, 0f);
        }
        else
        {
            _animation.state.ClearTracks();
            _animation.state.AddAnimation(0, _fsOut, false, 0f);
            _animation.state.AddAnimation(0, _idle, true, 0f);
        }
    }
}
