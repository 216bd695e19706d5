/*
 * Reacts to each round start of the ProgressivePickGame on the same GameObject. It shrinks the
 * level label, swaps in the new number and grows it back, pops in the round's revealed marker and
 * moves the thumb onto that round's transform. Start must find the game component on the same
 * object; if it is missing, the error is logged and nothing is ever subscribed.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class ProgressivePickRoundsProgress : MonoBehaviour
{
    [Serializable]
    public class RoundView
    {
        public Transform _t;
        public TextBoxProxy _winAmount;
        public GameObject _revealed;
    }

    public TextBoxProxy _levelLabel;
    public RoundView[] _views;
    public Transform _thumb;

    ProgressivePickGame _game;

    void Start()
    {
        _game = GetComponent<ProgressivePickGame>();
        if (_game == null)
        {
            FC.Debug.LogError("Progressive pick not found.");
            return;
        }

        _game.OnRoundStart += OnRoundStart;
    }

    void OnRoundStart(ProgressivePickGame game)
    {
        UpdateLevelLabel(game);

        // Round 0 and any round past the last view are skipped, so only rounds 1 to _views.Length
        // - 1 animate; with 4 views, currentRound 2 uses _views[2].
        if (game.currentRound > 0 && game.currentRound < _views.Length)
        {
            RoundView view = _views[Mathf.RoundToInt(game.currentRound)];
            if (view._revealed != null)
            {
                view._revealed.SetActive(true);
                Transform psTf = view._revealed.transform;
                // The marker starts at zero scale so the OutBack tween grows it from nothing and
                // overshoots slightly before settling at 1.
                psTf.localScale = Vector3.zero;
                // After the pop finishes, the round's own _t object is switched off, leaving the
                // revealed marker in its place.
                view._revealed.transform.DOScale(new Vector3(1f, 1f, 1f), 0.35f).SetEase(Ease.OutBack)
                    .OnComplete(() => view._t.gameObject.SetActive(false));
            }

            if (view._t != null && _thumb != null)
            {
                _thumb.transform.DOMove(view._t.position, 1f).SetEase(Ease.InOutElastic);
            }
        }
    }

    void UpdateLevelLabel(ProgressivePickGame game)
    {
        if (game == null || _levelLabel == null)
        {
            return;
        }

        // do an "outin"-baked animation
        Vector3 startScale = _levelLabel.transform.localScale;
        const float outInDuration = 0.5f;
        // The label shrinks over half of the 0.5 s, the text changes while it is invisible, and it
        // grows back over the other half.
        _levelLabel.transform.DOScale(Vector3.zero, outInDuration / 2).SetEase(Ease.InBack)
            .OnComplete(() =>
            {
                // The label is one-based: currentRound 0 shows "Level 1".
                _levelLabel.text = "Level " + (Mathf.RoundToInt(game.currentRound) + 1);
                // It scales back to the scale read before the shrink, not to a fixed size.
                _levelLabel.transform.DOScale(startScale, outInDuration / 2);
            });
    }
}
