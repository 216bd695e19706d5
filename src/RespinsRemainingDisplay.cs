#region

using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

#endregion

/// <summary>
/// Displays the number of Respins remaining for DP
/// </summary>
public class RespinsRemainingDisplay : MonoBehaviour {
    #region Public

    public CanvasGroup _respinArea;
    public TextBoxProxy _text;
    public float _transitionTime;
    /// <summary>
    /// Static, so it holds only the most recently awoken instance and is cleared when any instance
    /// is destroyed.
    /// </summary>
    public static Transform _jackpotRoot;

    #endregion

    #region Private

    private SlotMachine _sm;

    #endregion

    //   Util Classes  ==========================

    #region [Classy Stuff]

    /// <summary>
    /// Class to store a rect transform and new values to account for the size change of the jackpot prize container,
    /// no need to fuss with calculations when we can just cache the original values and restore them once the
    /// changes are no longer needed.
    /// </summary>
    [System.Serializable]
    public class RespositionRectTransform {
        public RectTransform _rt;
        public Vector2 _newSize;
        public Vector2 _newAnchoredPos;

        /// <summary>
        /// Only filled by Reposition, so calling RestorePosition first tweens back to zero size at
        /// zero position.
        /// </summary>
        private Vector2 _oldSize, _oldPos;

        //-------------------------------------------------------------------------------
        public void Reposition(float time) {
            // Cache the current values before tweening so RestorePosition returns to exactly where
            // Reposition started.
            _oldSize = _rt.sizeDelta;
            _oldPos = _rt.anchoredPosition;

            ChangeSizeAndPosition(_newSize, _newAnchoredPos, time);
        }

        //-------------------------------------------------------------------------------
        public void RestorePosition(float time) {
            ChangeSizeAndPosition(_oldSize, _oldPos, time);
        }

        //-------------------------------------------------------------------------------
        private void ChangeSizeAndPosition(Vector2 size, Vector2 position, float time) {
            // Position and size tween together over the same time; starting a new change on the
            // same transform before one finishes runs both tweens at once.
            _rt.DOAnchorPos(position, time);
            _rt.DOSizeDelta(size, time);
        }
    }

    #endregion

    //   Unity  ==========================

    #region Unity

    void Awake() {
        _sm = SlotMachine.instance;

        // Hide the RespinArea until we call for it
        ToggleRespinArea(false, true);

        // Start looking for the Mechanics View
        StartCoroutine(WaitForMechanicsView());

        // Set static transform for buttons
        _jackpotRoot = transform;
    }

    void OnDestroy() {
        _jackpotRoot = null;
    }

    #endregion

    #region Methods

    private IEnumerator WaitForMechanicsView() {
        // Wait for the Mechanics View to load completely
        while (_sm._themeSpecificUIObject == null) {
            yield return null;
        }

        DragonsPearlMechanicView mechanics = SlotMachine.instance.GetMechanicsView<DragonsPearlMechanicView>();

        // Without the view the respin area stays hidden for good, because nothing else calls
        // ToggleRespinArea.
        if (mechanics != null) {
            // Subscribe to the Delegates in Mechanics View
            mechanics.OnRespinsStart += OnRespinStarted;
            mechanics.OnRespinsEnd += OnRespinEnd;
            mechanics.OnRespinsUpdated += OnRespinsUpdated;
        } else {
            FC.Debug.LogError("RespinsRemainingDisplay: Missing DragonsPearlMechanicView!");
        }
    }

    /// <summary>
    /// Delegate from Mechanics View to start displaying the respins remaining in the Respin area.
    /// </summary>
    private void OnRespinStarted() {
        ToggleRespinArea(true);
    }

    /// <summary>
    /// Hide the respin area again when the Respins have all ended
    /// </summary>
    private void OnRespinEnd() {
        ToggleRespinArea(false);
    }

    /// <summary>
    /// Update the respins remaining as spins are added or depleted
    /// </summary>
    /// <param name="count"></param>
    private void OnRespinsUpdated(int count) {
        // Plural unless exactly one, e.g. 0 gives "0 spins remaining" and 1 gives "1 spin
        // remaining".
        string spinWord = "spin" + ((count != 1) ? "s" : "");

        _text.text = count + " " + spinWord + " remaining";
    }

    /// <summary>
    /// Fade area in and out
    /// </summary>
    /// <param name="active"></param>
    private void ToggleRespinArea(bool active, bool immediate = false) {
        // Immediate sets alpha at once with no tween; otherwise the fade runs over
        // _transitionTime, and a zero time completes the fade at once.
        if (immediate) {
            _respinArea.alpha = active ? 1 : 0;
        } else {
            _respinArea.DOFade(active ? 1 : 0, _transitionTime);
        }
    }

    #endregion
}
