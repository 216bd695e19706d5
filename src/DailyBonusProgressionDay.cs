/*
 * Shows one day slot of the daily-bonus bar: a completed or incomplete circle, a "Day N" label and
 * a multiplier label. SetData sets the static look for each slot, and the dialog then runs
 * AnimateCompletedDay on the current day and AnimateNextDay on the next.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;

public class DailyBonusProgressionDay : MonoBehaviour
{
    public RectTransform _circleComplete;
    public Image _circleCompleteImg;
    public RectTransform _circleIncomplete;
    public Image _circleIncompleteImg;
    public TextBoxProxy _multiplier;
    public TextBoxProxy _dayText;

    /// <summary>
    /// Completed days show the complete circle and hide the multiplier; incomplete days show the
    /// incomplete circle and their "Nx" multiplier.
    /// </summary>
    public void SetData(bool completed, int day, int multiplier)
    {
        _circleComplete.gameObject.SetActive(completed);
        _circleIncomplete.gameObject.SetActive(!completed);
        _multiplier.gameObject.SetActive(!completed);

        _dayText.text = "Day " + day;
        _multiplier.text = multiplier + "x";
    }

    /// <summary>
    /// Scales the slot up, then cross-fades from the incomplete to the complete circle.
    /// </summary>
    public IEnumerator AnimateCompletedDay(float scaleUpTime, float scaleUpAmount, AnimationCurve scaleUpCurve, float changeArtDelay, float changeArtTime)
    {

        RectTransform rt = GetComponent<RectTransform>();
        rt.DOScale(new Vector3(scaleUpAmount, scaleUpAmount, 1), scaleUpTime).SetEase(scaleUpCurve);
        yield return new WaitForSeconds(changeArtDelay);

        _circleIncompleteImg.DOFade(0, changeArtTime);
        // The complete circle is set to alpha 0 before fading in, so the cross-fade starts from
        // invisible whatever alpha it had before.
        _circleComplete.gameObject.SetActive(true);
        Color c = _circleCompleteImg.color;
        c.a = 0;
        _circleCompleteImg.color = c;
        _circleCompleteImg.DOFade(1, changeArtTime);
        yield return new WaitForSeconds(changeArtTime);
        // Disabled only after the fade time so the incomplete circle fades out fully first.
        _circleIncomplete.gameObject.SetActive(false);
    }

    /// <summary>
    /// Scales the slot up, then after the delay grows the multiplier label and moves it to the
    /// given world position; it returns without waiting for those tweens.
    /// </summary>
    public IEnumerator AnimateNextDay(float scaleUpTime, float scaleUpAmount, AnimationCurve scaleUpCurve, float multiplierMoveDelay, float multiplierMoveTime, float multiplierScaleAmount, AnimationCurve multiplierScaleCurve, Vector3 multpiplierEndPos)
    {
        RectTransform rt = GetComponent<RectTransform>();
        rt.DOScale(new Vector3(scaleUpAmount, scaleUpAmount, 1), scaleUpTime).SetEase(scaleUpCurve);
        yield return new WaitForSeconds(multiplierMoveDelay);

        RectTransform mult = _multiplier.GetComponent<RectTransform>();
        mult.DOScale(new Vector3(multiplierScaleAmount, multiplierScaleAmount, 1), multiplierMoveTime).SetEase(multiplierScaleCurve);
        mult.DOMove(multpiplierEndPos, multiplierMoveTime);
    }
}
