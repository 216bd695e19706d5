/*
 * Shows and hides a big-win or free-spins presentation through an Animator. In clears every UI
 * root with Reset, then turns on one branch based on the message source. For wins it sets the Mega
 * or Epic bool from the payout-to-bet ratio; for a free-spins start it shows the matching number
 * image and sets the free-spins bool. Out fires the hide trigger and then waits frame by frame
 * until SetAnimComplete sets the shared completion flag.
 */
using System.Collections;
using FC;
using UnityEngine;
using Debug = FC.Debug;

/// <summary>
/// Animator-driven big win animation. Switches between Mega/Epic/free spins animator bools,
/// toggles UI root sets based on whether this is a big win or a free-spins start, and
/// forwards skip to the animator via a trigger.
///
/// Hide completion: the out transition is started with the hide trigger, and this script
/// waits until SetAnimComplete() is called before finishing Out.
/// </summary>
public class GenericBigWinAnimatorUnity : BigWinAnimator
{
    [Header("UI")]
    public GameObject _coinBox;
    public GameObject _startButton;

    [Header("Texts")]
    public GameObject _bigWinTextsRoot;
    public GameObject _freeSpinsRoot;
    public GameObject _congratsRoot;

    [Header("Free Spins")]
    public FreeSpinNumberText[] _freeSpinNumberTexts;
    public GameObject _normalFreeSpins;
    public GameObject _retrigger;

    [Header("Animator")]
    public Animator _animator;
    public string _megaBool;
    public string _epicBool;
    public string _freeSpinsBool;
    public string _hideTrigger;
    public string _skipTrigger;

    /// <summary>
    /// Remembers which number image In turned on, so the next Reset can hide exactly that one.
    /// </summary>
    private GameObject _activeFreeSpinsNumber;
    /// <summary>
    /// Cleared at the start of each In and set only by SetAnimComplete; Out loops until it is true.
    /// </summary>
    private bool _hideAnimComplete;

    [System.Serializable]
    public class FreeSpinNumberText
    {
        /// <summary>
        /// An entry is chosen only when both this count and _isRetrigger match the current spin.
        /// </summary>
        public int _freeSpins;
        public bool _isRetrigger;
        public GameObject _image;
    }

    public override IEnumerator In(BigWinText.CustomBigWin.Message msg, Transform bigWinT)
    {
        // Runs first so that roots and images left on by the previous message are hidden before
        // one branch turns its own on.
        Reset();
        _hideAnimComplete = false;

        if (msg._source == BigWinText.CustomBigWin.Message.Source.Win)
        {
            _bigWinTextsRoot.SetActive(true);
            // The double cast makes this a floating-point division, for example a payout of 500 on
            // a bet of 20 gives 25, which GetBigWinType then classifies.
            double ratio = msg._summary._totalPayout / (double)SlotMachine.instance._model._lastBetAmount;
            BigWinText.BigWinType type = BigWinText.GetBigWinType((float)ratio, false);
            // When the type is neither Mega nor Epic, both bools end up false.
            _animator.SetBool(_megaBool, type == BigWinText.BigWinType.Mega);
            _animator.SetBool(_epicBool, type == BigWinText.BigWinType.Epic);
            _animator.SetBool(_freeSpinsBool, false);
        }
        else if (msg._source == BigWinText.CustomBigWin.Message.Source.FreeSpinsStart)
        {
            _freeSpinsRoot.SetActive(true);
            _coinBox.SetActive(false);
            // A retrigger shows _retrigger and leaves the start button hidden; a fresh trigger
            // shows the start button instead.
            bool retrigger = SlotMachine.instance.WonMoreFreeSpins(null);
            if (retrigger)
            {
                _retrigger.SetActive(true);
            }
            else
            {
                // _normalFreeSpins is optional and null-checked, unlike _retrigger and
                // _startButton.
                if (_normalFreeSpins != null) _normalFreeSpins.SetActive(true);
                _startButton.SetActive(true);
            }
            SetFreeSpinsText(SlotMachine.instance._lastSpinResultSummary._freeSpins, retrigger);
            _animator.SetBool(_freeSpinsBool, true);
        }
        else
        {
            // For any other source only the congrats root is shown; the animator bools keep
            // whatever values they already had.
            _congratsRoot.SetActive(true);
        }

        yield break;
    }

    public override IEnumerator Out(BigWinText.CustomBigWin.Message msg, Transform bigWinT, float animTime)
    {
        // If SetAnimComplete is never called after this trigger, the loop below never ends and Out
        // never finishes.
        _animator.SetTrigger(_hideTrigger);
        while (!_hideAnimComplete)
        {
            yield return null;
        }
    }

    private void SetFreeSpinsText(int freeSpins, bool retrigger)
    {
        // With no entries configured, no number image is shown.
        if (_freeSpinNumberTexts == null || _freeSpinNumberTexts.Length == 0) return;
        for (int i = 0, len = _freeSpinNumberTexts.Length; i < len; i++)
        {
            var entry = _freeSpinNumberTexts[i];
            // The first matching entry wins, so later duplicates are ignored; for example, 10
            // spins with a retrigger picks the first entry holding 10 and true.
            if (entry._freeSpins == freeSpins && entry._isRetrigger == retrigger)
            {
                _activeFreeSpinsNumber = entry._image;
                if (_activeFreeSpinsNumber != null)
                {
                    _activeFreeSpinsNumber.SetActive(true);
                }
                else
                {
                    // A matching entry without an image logs this warning and ends the search
                    // anyway.
                    Debug.LogWarning("GenericBigWinAnimatorUnity: SetFreeSpinsText - No gameobject assigned to _activeFreeSpinsNumber");
                }
                return;
            }
        }
    }

    private void Reset()
    {
        _bigWinTextsRoot.SetActive(false);
        _freeSpinsRoot.SetActive(false);
        _congratsRoot.SetActive(false);
        _coinBox.SetActive(true);
        _startButton.SetActive(false);
        if (_activeFreeSpinsNumber != null)
        {
            _activeFreeSpinsNumber.SetActive(false);
            _activeFreeSpinsNumber = null;
        }
        if (_normalFreeSpins != null) _normalFreeSpins.SetActive(false);
        _retrigger.SetActive(false);
    }

    /// <summary>
    /// Releases the wait in Out; the hide trigger must already have been fired for that wait to be
    /// running.
    /// </summary>
    public void SetAnimComplete()
    {
        _hideAnimComplete = true;
    }

    /// <summary>
    /// Requests early dismissal: runs the base skip handling, then forwards the skip trigger
    /// to the animator.
    /// </summary>
    public override void OnSkip()
    {
        base.OnSkip();
        _animator.SetTrigger(_skipTrigger);
    }
}
