/*
 * Start window for a timed quest. It shows the quest length, plays a 3-2-1-spin fade countdown and
 * then hides itself. Only once hidden does it start the quest timer and grey the bet buttons.
 */
using DG.Tweening;
using UnityEngine;

public class TimedQuestStartScreen : WindowV2
{
    public CanvasGroup _startTexts;
    public TextBoxProxy _secondsText;
    public TextBoxProxy _oneText;
    public TextBoxProxy _twoText;
    public TextBoxProxy _threeText;
    public TextBoxProxy _spinText;
    public GameObject _continueButton;

    void Awake()
    {
        // The current quest's _quantity is shown as seconds, so 30 gives "30 seconds".
        _secondsText.text = QuestManager.instance.GetCurrentQuest()._quantity.ToString("N0") + " seconds";
    }

    public void StartCountdown()
    {
        // Ignored unless the window is shown.
        if (!_isShown) return;

        _continueButton.SetActive(false);

        float fadeInTime = 0.2f;
        float fadeOutTime = 0.4f;

        // The steps run one after another: 0.4 + 3 * (0.2 + 0.4) + 0.2 + 0.3 = 2.7 seconds before
        // TryHide.
        Sequence s = DOTween.Sequence();
        s.Append(_startTexts.DOFade(0, fadeOutTime)).Append(_threeText.DOFade(1, fadeInTime).SetEase(Ease.OutQuint))
            .Append(_threeText.DOFade(0, fadeOutTime)).Append(_twoText.DOFade(1, fadeInTime).SetEase(Ease.OutQuint))
            .Append(_twoText.DOFade(0, fadeOutTime)).Append(_oneText.DOFade(1, fadeInTime).SetEase(Ease.OutQuint))
            .Append(_oneText.DOFade(0, fadeOutTime)).Append(_spinText.DOFade(1, fadeInTime).SetEase(Ease.OutQuint))
            .Append(_spinText.DOFade(0, 0.3f).SetEase(Ease.InQuint)).OnComplete(delegate { TryHide(false); });

    }

    protected override void OnAfterHide()
    {
        base.OnAfterHide();

        QuestManager.instance.StartTimerForTimedQuest();

        UiManager.instance.SetBetButtonsGrey(true);
    }

}
