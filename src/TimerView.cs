/*
 * Counts down toward an end time on a bar and a text box. Fill starts the timer. Each Update
 * measures the remaining time against DateTime.UtcNow. It shows DONE with a full bar before Fill
 * is called or once time runs out.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TimerView : MonoBehaviour
{
  [SerializeField]
  private ProgressBarSimple _bar;
  [SerializeField]
  private TextBoxProxy _text;

  private bool _running;
  private DateTime _startTime;
  private DateTime _endTime;

  public void Fill(DateTime startTime, DateTime endTime)
  {
    _running = true;
    _startTime = startTime;
    _endTime = endTime;
  }

  private void Update()
  {
    if(!_running)
    {
      _bar.SetProgress(1f);
      _text.text = "DONE";
      return;
    }

    TimeSpan timeLeft = _endTime - DateTime.UtcNow;

    var totalSeconds = (_endTime - _startTime).TotalSeconds;

    if (timeLeft.TotalSeconds > 0)
    {
      SetText(timeLeft);

      // The bar shows the elapsed share. For example, a 100 s interval with 25 s left gives a
      // percent of 0.25, so the bar is set to 0.75.
      float percent = (float)(timeLeft.TotalSeconds / totalSeconds);
      _bar.SetProgress(1f - percent);
    }
    else
    {
      _bar.SetProgress(1f);
      _text.text = "DONE";
    }
  }

  private void SetText(TimeSpan timeLeft) {
    if (_text != null) {
      _text.text = timeLeft.ToStringMinutesSeconds();
    }
  }
}
