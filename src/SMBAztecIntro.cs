/*
 * Plays a one-time intro for the slot machine when the slot machine reports that it should be
 * shown. Awake blocks windows, subscribes to the slot machine's intro signal, hides the top bar
 * and slot UI and deactivates the reels holder. Start records the reels' resting Y and parks them
 * at _offScreenY. When the signal arrives, the background entrance and reel-symbol animation
 * start. After _reelsAnimDelay the reels are reactivated and slide back to their resting Y, and
 * then the UI fades in. OnIntroComplete then lifts the window block and tells the slot machine the
 * intro is done.
 */
using DG.Tweening;
using UnityEngine;

public class SMBAztecIntro : MonoBehaviour
{
    [SerializeField] private float _uiFadeTime = 0.5f;
    [SerializeField] private float _reelsAnimTime = 0.5f;
    [SerializeField] private float _reelsAnimDelay = 0.5f;
    [SerializeField] private GameObject _clickCatcher; //small blcok input
    [SerializeField] private float _offScreenY = 710;
    [SerializeField] private float _bgAnimTimeScale;

    private bool _introStarted;
    private bool _introSkipped;
    private bool _showIntro;

    private SlotMachine _slotMachine;
    private UiManager _uiManager;
    private LobbyTopBar _topBar;
    private CustomSpineBackground _mainGameBg;
    private CustomFreeSpinsTransitionAnimation _fsTransition;
    private float _oldYPos;

    private void Awake()
    {
        _slotMachine = SlotMachine.instance;
        _uiManager = UiManager.instance;
        _topBar = LobbyTopBar.instance;

        // When this is false no subscription or hiding happens, and Start returns early too.
        _showIntro = _slotMachine.ShouldShowIntro();
        if (_showIntro)
        {
            WindowManager.instance.AddWindowBlock("SMB3 Intro");

            _slotMachine.OnNowPlayIntro += OnNowPlayIntro;

            // Alpha zero over zero time hides both UI layers immediately; they fade back in once
            // the reels have landed.
            _topBar.SetUIAlpha(0, 0);
            _slotMachine._uiManagerSlotMachine.SetUIAlpha(0, 0);
            _slotMachine._reelsHolder.SafeSetStatus(false);
        }
    }

    private void Start()
    {
        if (!_showIntro)
        {
            return;
        }
        // Read before the reels are moved off-screen, so the tween later returns them to their
        // authored height.
        _oldYPos = _slotMachine._reelsHolder.localPosition.y;
        _slotMachine._reelsHolder.localPosition = new Vector3(_slotMachine._reelsHolder.localPosition.x, _offScreenY, _slotMachine._reelsHolder.localPosition.z);
    }

    private void OnDestroy()
    {
        // Runs even when Awake never subscribed; removing an absent handler from a C# event is a
        // no-op.
        _slotMachine.OnNowPlayIntro -= OnNowPlayIntro;
    }

    private void OnNowPlayIntro()
    {
        _mainGameBg = _slotMachine.GetMechanicsView<CustomSpineBackgroundWrapper>()._bg;
        _fsTransition = _slotMachine.GetMechanicsView<CustomFreeSpinsTransitionAnimation>();

        _introStarted = true;
        _slotMachine._introPlaying = true;

        _mainGameBg.PlayGameEntrance(_bgAnimTimeScale);
       
        // Spans delay plus slide, so with both at the 0.5 default the symbols animate for 1
        // second, matching the reels' arrival.
        _fsTransition.AnimateReelSymbols(_reelsAnimDelay + _reelsAnimTime, true);
        DOVirtual.DelayedCall(_reelsAnimDelay, delegate
        {
            _slotMachine._reelsHolder.SafeSetStatus(true);
            _slotMachine._reelsHolder.DOLocalMoveY(_oldYPos, _reelsAnimTime).SetEase(Ease.OutBack).OnComplete(delegate
            {
                _topBar.SetUIAlpha(1, _uiFadeTime);
                _slotMachine._uiManagerSlotMachine.SetUIAlpha(1, _uiFadeTime);

                // Waits for the symbol animation plus half a second before releasing the intro
                // block.
                OnIntroComplete(_fsTransition._symbolAnimTime + 0.5f);
                _mainGameBg.PlayIdle();
            });
        });
    }

    private void OnIntroComplete(float delay)
    {
        HelperMethods.CallAfterDelay(delegate
        {
            _clickCatcher.SafeSetStatus(false);
            // The block key must match the one added in Awake, or the window block stays in place.
            WindowManager.instance.RemoveWindowBlock("SMB3 Intro");
            _slotMachine.IntroComplete();
        }, delay);
    }

    private void OnIntroSkip()
    {
        // Skipping only counts once the intro has started, and only once.
        if (!_introStarted || _introSkipped)
        {
            return;
        }
        ZENLANIX.Debug.Log("Intro: click, skipping animation.");
        _uiManager._escapeKeyOverrideCb -= OnIntroSkip;
        _introSkipped = true;

        // Completes with no delay; the tweens and scheduled callbacks already running are not
        // stopped here.
        OnIntroComplete(0f);
    }
}
