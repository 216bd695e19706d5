/*
 * Counts down to a stored end time and shows the remaining time as text. StartTimer and UpdateTime
 * set the times and call PotentiallyStart, which either marks the timer running or fires the
 * finished callback. Update then refreshes the display every fifth frame until the time runs out.
 * Each refresh formats the remaining span, tints the image and the second text red below
 * _secondsBeforeColorChange seconds, and raises _onTimerTick.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CountdownTimer : MonoBehaviour
{
	public TextBoxProxy _timerText;

	public float _secondsBeforeColorChange = 30f;

	public DateTime _endTime;

	public DateTime _startTime;

	public bool _shortenTime;

	public TextBoxProxy _colorChangeText;

	public Image _imageTint;

	public string _preText;

	public bool _dayFormatting;

	private double _lastSeconds;

	private bool _running;

	private Action _onTimerFinishedCb;

	public event Action<TimeSpan> _onTimerTick = null;

	public void StartTimer(DateTime startTime, DateTime endTime, Action onTimerFinishedCb)
	{
		this._startTime = startTime;
		this._endTime = endTime;
		this._onTimerFinishedCb = onTimerFinishedCb;
		this.PotentiallyStart();
	}

	/// <summary>
	/// Runs after a start, after an end-time update, on enable and at expiry. Whenever the end time
	/// has passed, it calls the finished callback, including on a later re-enable, and stops the
	/// Update loop.
	/// </summary>
	private void PotentiallyStart()
	{
		if (this._endTime > DateTime.Now)
		{
			this._running = true;
			if (this._onTimerTick != null)
			{
				this._onTimerTick(this._endTime.Subtract(DateTime.Now));
			}
		}
		else
		{
			if (this._onTimerFinishedCb != null)
			{
				this._onTimerFinishedCb();
			}
			this._running = false;
		}
	}

	private void OnEnable()
	{
		this.PotentiallyStart();
	}

	private void Update()
	{
		if (this._running)
		{
			int frameCount = Time.frameCount;
			// Work is done only on frames whose count is a multiple of 5, so the text changes at
			// most every fifth frame.
			if (frameCount % 5 == 0)
			{
				TimeSpan timeSpan = this._endTime.Subtract(DateTime.Now);
				double totalSeconds = timeSpan.TotalSeconds;
				if (totalSeconds > 0.0)
				{
					if (timeSpan.TotalSeconds != this._lastSeconds)
					{
						if (this._dayFormatting)
						{
							if (this._timerText != null)
							{
								this.SetTimerText(HelperMethods.GetTimerText(timeSpan));
							}
						}
						else
						{
							string seconds = timeSpan.Seconds.ToString("N0");
							string minutes = timeSpan.Minutes.ToString("N0");
							// Hours come from the floored total, so a span of 27 h shows 27 rather
							// than the 3 held in the Hours component.
							string hours = Math.Floor(timeSpan.TotalHours).ToString("N0");
							if (seconds.Length == 1)
							{
								seconds = string.Format("0{0}", seconds);
							}
							// With _shortenTime, minutes are padded and hours shown only when the
							// Hours component is above zero, so 0 h 5 m 7 s gives "5:07". Without
							// it, 1 h 2 m 3 s gives "01:02:03".
							if (!this._shortenTime || timeSpan.Hours > 0)
							{
								if (minutes.Length == 1)
								{
									minutes = string.Format("0{0}", minutes);
								}
							}
							if (!this._shortenTime)
							{
								if (hours.Length == 1)
								{
									hours = string.Format("0{0}", hours);
								}
							}
							if (this._timerText != null)
							{
								string format = "{1}:{2}";
								if (!this._shortenTime || timeSpan.Hours > 0)
								{
									format = "{0}:{1}:{2}";
								}
								this.SetTimerText(string.Format(format, hours, minutes, seconds));
							}
						}
						Color tint = Color.white;
						if (timeSpan.TotalSeconds < this._secondsBeforeColorChange)
						{
							tint = Color.red;
						}
						if (this._imageTint != null)
						{
							this._imageTint.color = tint;
						}
						if (this._colorChangeText != null)
						{
							this._colorChangeText.color = tint;
						}
						this._lastSeconds = timeSpan.TotalSeconds;
						if (this._onTimerTick != null)
						{
							this._onTimerTick(timeSpan);
						}
					}
				}
				else
				{
					// At or past the end time this stops the timer and fires the finished
					// callback.
					this.PotentiallyStart();
				}
			}
		}
	}

	public void Reset()
	{
		this._running = false;
		this._endTime = DateTime.MinValue;
		this._startTime = DateTime.MinValue;
		this._lastSeconds = 0.0;
		this.SetTimerText("00:00:00");
	}

	public void UpdateTime(DateTime endTime)
	{
		this._endTime = endTime;
		this.PotentiallyStart();
	}

	public void StopTimer()
	{
		this.SetTimerText("00:00:00");
	}

	public void SetTimerText(string text)
	{
		this._timerText.text = this._preText + text;
	}

	public bool AlreadyStarted()
	{
		return this._startTime < DateTime.Now;
	}

	public double SecondsInTournament()
	{
		return (this._endTime - this._startTime).TotalSeconds;
	}

	public float PercentComplete()
	{
		// Divides the time still remaining by the whole start-to-end span: start 0 s, end 100 s
		// and now 25 s give 0.75. Equal start and end times give a division by zero in double
		// arithmetic.
		TimeSpan timeSpan = this._endTime.Subtract(DateTime.Now);
		double totalSeconds = timeSpan.TotalSeconds;
		TimeSpan fullSpan = this._endTime.Subtract(this._startTime);
		double fullSeconds = fullSpan.TotalSeconds;
		float result = (float)(totalSeconds / fullSeconds);
		return result;
	}
}
