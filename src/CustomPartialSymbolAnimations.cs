/*
 * Holds four animation variants for a tall symbol, indexed by PartialAnimationSection, and shows
 * the win amount with the chosen one. GetAnimationAndSetText takes the entries at the section's
 * index from _dialogAnims, _textYPositions and _flowerAnims. It writes and scales in the amount
 * text and returns the flower object for the caller to play. SkipAnimation finishes that state,
 * and Reset hides it again.
 */
using DG.Tweening;
using Spine.Unity;
using UnityEngine;

public class CustomPartialSymbolAnimations : MonoBehaviour {
    /// <summary>
    /// One tween id is shared by the scale tween and DOTween.Kill, so skipping affects only this
    /// text tween.
    /// </summary>
    private const string TEXT_TWEEN = "partial-anim-text";

    public SkeletonAnimation[] _flowerAnims;
    public ConsecutiveSpineAnimations[] _dialogAnims;

    public float[] _textYPositions;

    public TextBoxProxy _coinAmount;
    public GameObject _amountCanvas;

    private ConsecutiveSpineAnimations _currentAnim;

    private void Awake() {
        // Runs on Awake so every variant and the amount start hidden.
        Reset();
    }

    public GameObject GetAnimationAndSetText(PartialAnimationSection animationType, string coinAmount, float scaleTime, float scaleDelay) {
        // Only section indexes 0–3 are served, so each array needs at least four entries.
        if ((int)animationType >= 4) {
            ZENLANIX.Debug.LogError("CustomPartialSymbolAnimations.GetAnimationAndSetText: No animation for: " + animationType);
            return null;
        }
        _currentAnim = _dialogAnims[(int)animationType];
        float textY = _textYPositions[(int)animationType];

        _coinAmount.text = "<sprite=0>"+ coinAmount;
        // Only y changes per section; x is kept and z becomes 0.
        _coinAmount.transform.localPosition = new Vector3(_coinAmount.transform.localPosition.x, textY);
        _amountCanvas.SetActive(true);
        // Starts at 1% scale and grows to full size with an OutBack ease after scaleDelay.
        _coinAmount.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        _coinAmount.transform.DOScale(1, scaleTime).SetEase(Ease.OutBack).SetDelay(scaleDelay).SetId(TEXT_TWEEN);

        return _flowerAnims[(int)animationType].gameObject;
    }

    public void Reset() {        
        for (int i = 0, end = _flowerAnims.Length; i < end; i++) {
            _flowerAnims[i].gameObject.SetActive(false);
        }
        _amountCanvas.SetActive(false);        
    }

    public void SkipAnimation() {
        if (_currentAnim != null) {
            _currentAnim.SkipToFinal();
        }
        // Killing with complete set to true snaps the text to full scale instead of leaving it
        // part-grown.
        DOTween.Kill(TEXT_TWEEN, true);
    }
}
