/*
 * Slides a bet panel open and shut. OnShow flips the shown flag and calls Show or Hide, which
 * tween the main panel away from or back to its rest position, turn the arrow, play a sound and
 * raise OnExpand or OnCollapse. While the panel is open, Update counts down an inactivity timer
 * that Show and ActivityAction refill, and it closes the panel through OnShow when the timer runs
 * out. A spin start also closes the panel unless auto spins or free spins are running. Start
 * stores the rest position and subscribes to the slot machine events, and OnDestroy removes those
 * subscriptions.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BetExpandingUI : MonoBehaviour
{
    /// <summary>
    /// Seconds of inactivity before an open panel closes itself.
    /// </summary>
    private const float VISIBLE_TIMER = 10;
    public RectTransform _rightSideBar;
    public RectTransform _mainPanel;
    public CanvasGroup _expandedCanvas;
    public Canvas _mainCanvas;
    public RectTransform _arrow;
    public float _animationTime;
    /// <summary>
    /// Added to the rest position when the panel opens; with the default, a panel resting at (0,
    /// -200) tweens to (0, -120).
    /// </summary>
    public Vector2 _moveDelta = new Vector2(0, 80);

    public System.Action OnExpand;
    public System.Action OnCollapse;

    [SerializeField] private FCSoundClip _openSound;
    [SerializeField] private FCSoundClip _closeSound;

    private Vector2 _mainPanelInitPos;
    private Vector2 _bottomPanelInitPos;

    private bool _shown = false;
    private float _inactivityTimer = 0;

    private SlotMachine _sm;

    private void Start()
    {
        _sm = SlotMachine.instance;

        // Read before any tween moves the panel, so Hide always returns it to this original spot.
        _mainPanelInitPos = _mainPanel.anchoredPosition;

        // Starts closed, which matches _shown being false.
        _expandedCanvas.gameObject.SetActive(value: false);
        _sm.OnSpinStart += OnSpin;
        _sm.OnStartFreeSpins += OnStartFreeSpins;

        // On super widescreen, push our right bar and bottom layout asset over a bit
        if (LetterboxWidescreen.IsSuperWidescreen)
        {
            RectTransform _bottomPanel = this.GetComponent<RectTransform>();
            Vector2 _bottomAnchoredPosition = _bottomPanel.anchoredPosition;
            // Moves this panel 40 units right and the side bar 40 units left.
            _bottomPanel.anchoredPosition = _bottomAnchoredPosition + new Vector2(40, 0.0f);

            _bottomAnchoredPosition = _rightSideBar.anchoredPosition;
            _rightSideBar.anchoredPosition = _bottomAnchoredPosition + new Vector2(-40, 0.0f);
        }
    }

    private void OnEnable()
    {
        if (_mainCanvas != null)
        {
            _mainCanvas.overrideSorting = false;
            // Override sorting is off here, so this order only takes effect once Show turns the
            // override on.
            _mainCanvas.sortingOrder = 50; // put it on the top of the canvas stack
        }
    }

    private void OnDestroy()
    {
        if (_sm != null)
        {
            _sm.OnSpinStart -= OnSpin;
            _sm.OnStartFreeSpins -= OnStartFreeSpins;
        }
    }

    private void Update()
    {
        // On inactive timer
        if (_shown)
        {
            _inactivityTimer -= Time.deltaTime;
            if (_inactivityTimer <= 0)
            {
                // Goes through OnShow rather than Hide so _shown flips back to false along with
                // the collapse.
                OnShow();
            }
        }
    }

    private void OnSpin()
    {
        if (_shown)
        {
            // A manual spin closes the panel, but it stays open during auto spins or free spins.
            if (!(_sm._isAutoSpinning || _sm._isFreeSpinningOrWonFreeSpins))
            {
                OnShow();
            }
        }
    }

    private void OnStartFreeSpins(int fs)
    {
    }

    public void OnShow()
    {
        // A toggle: two calls in a row return the panel to its first state.
        _shown = !_shown;
        if (_shown)
        {
            Show();
        }
        else
        {
            Hide();
        }
    }

    public void ActivityAction()
    {
        _inactivityTimer = VISIBLE_TIMER;
    }

    private void Show()
    {
        _inactivityTimer = VISIBLE_TIMER;
        _expandedCanvas.gameObject.SetActive(value: true);
        if (_mainCanvas != null)
        {
            _mainCanvas.overrideSorting = true;
            _mainCanvas.sortingOrder = 50; // put it on the top of the canvas stack
        }
        // The panel tween and the delayed sorting reset share this component's ID, so this kill
        // stops a running collapse and its pending reset before the panel expands.
        DOTween.Kill(this.GetInstanceID());
        _mainPanel.DOAnchorPos(_mainPanelInitPos + _moveDelta, _animationTime).SetEase(Ease.InCirc).SetId(this.GetInstanceID());
        DOTween.Kill(_arrow.GetInstanceID());
        _arrow.DORotate(new Vector3(0.0f, 0.0f, 180.0f), _animationTime).SetId(_arrow.GetInstanceID());

        if (FCSoundClip.IsValid(_openSound))
        {
            AudioPlayer.instance.PlaySoundEffect(_openSound, 0f, 1f, null, null, 0f, 1f, 0f, null, AudioPlayer.SoundGroup.Important, 0f, false);
        }

        if (OnExpand != null)
            OnExpand();
    }

    private void Hide()
    {
        DOTween.Kill(this.GetInstanceID());
        // The expanded canvas is switched off only in OnComplete, so its content stays visible
        // while the panel slides back.
        _mainPanel.DOAnchorPos(_mainPanelInitPos, _animationTime).SetEase(Ease.InCirc).SetId(this.GetInstanceID()).OnComplete(() =>
        {
            // Runs on unscaled time and carries the same ID, so a Show within this 0.1 second
            // delay kills it and the sorting override stays on.
            DOVirtual.DelayedCall(0.1f, () =>
            {
                if (_mainCanvas != null)
                {
                    _mainCanvas.overrideSorting = false;
                    _mainCanvas.sortingOrder = 50; // put it on the top of the canvas stack
                }
            }, ignoreTimeScale: true).SetId(this.GetInstanceID());
            _expandedCanvas.gameObject.SetActive(value: false);
        });
        DOTween.Kill(_arrow.GetInstanceID());
        _arrow.DORotate(new Vector3(0.0f, 0.0f, 0.0f), _animationTime).SetId(_arrow.GetInstanceID());

        if (FCSoundClip.IsValid(_closeSound))
        {
            AudioPlayer.instance.PlaySoundEffect(_closeSound, 0f, 1f, null, null, 0f, 1f, 0f, null, AudioPlayer.SoundGroup.Important, 0f, false);
        }

        if (OnCollapse != null)
            OnCollapse();
    }

    private void HideIfClickedOutside(RectTransform panel)
    {
        // Checks _shown before the rectangle test, so the screen-point test is skipped while the
        // panel is closed.
        if (Input.GetMouseButton(0) &&
            _shown && //RectTransformUtility.screenPointToRay is expensive, we don't want to run it every update 
            !RectTransformUtility.RectangleContainsScreenPoint(panel, Input.mousePosition, CameraLocator.instance._ui))
        {
            Hide();
        }
    }
}
