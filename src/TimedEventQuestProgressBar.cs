/*
 * Shows a quest's progress as text and a filled bar, through ProgressBarControl when one is
 * assigned or else the image's fill amount. Init binds a quest and undoes any completed visuals,
 * then refreshes. Once the quest is complete, _completed latches and later updates are ignored
 * until the next Init. The finished look appears instantly, after a delay, or through a DOTween
 * sequence that OnDisable kills.
 */
using System;
using DG.Tweening;
using FC;
using UnityEngine;
using UnityEngine.UI;

public class TimedEventQuestProgressBar : MonoBehaviour
{
	[Header("UI")]
	public ProgressBarControl	_progressBar;
	public Image 				_filledImage;
	public Image				_completedProgressBar;
	public TextBoxProxy         _progressText;
	public TextBoxProxy         _descText;
	public Transform			_descRoot;

	[Header("Config")]
	public float				_fillTime;
	public bool					_hideTextOnComplete;

	public float _fadeOutTime;
	public float _fadeInTime;

	private Quest 				_quest;

	private bool 				_completed;
	
	private Sequence            _sequence;

	private Color               _originalProgressBarColor;

	private void Awake()
	{
		if (_filledImage != null)
		{
			// Kept so Init can restore the colour after the completion sequence turns the bar
			// white.
			_originalProgressBarColor = _filledImage.color;
		}
	}

	public void Init(Quest quest)
	{
		_quest = quest;
		_descText.text = _quest.GetInstructionsText();
		
		if (_completed)
		{
			_completed = false;
			_completedProgressBar.color = Color.white;
			
			_progressText.FadeColor(1.0f, 0.0f, false);
			
			_completedProgressBar.gameObject.SetActive(false);
			_progressText.gameObject.SetActive(true);
			if (_filledImage != null)
			{
				_filledImage.color = _originalProgressBarColor;
			}
		}

		UpdateProgress(true);
	}

	public void UpdateProgress(bool immediate = false)
	{
		if (_completed)
		{
			return;
		}
		
		// Progress is capped at the target: 120 of 100 shows "100/100".
		double currentProgress = Math.Min(_quest._progress, _quest._quantity);

		// Targets above 10000 use short notation; smaller ones use group separators with no
		// decimals.
		if (_quest._quantity > 10000)
		{
			_progressText.text = string.Format("{0}/{1}", HelperMethods.ConvertToShortNumberNotation(currentProgress, false), HelperMethods.ConvertToShortNumberNotation(_quest._quantity, false));
		}
		else
		{
			_progressText.text = string.Format("{0:N0}/{1:N0}", currentProgress, _quest._quantity);
		}

		if (_quest.IsComplete())
		{
			if (_hideTextOnComplete)
			{
				if (immediate)
				{
					_progressText.FadeColor(0.0f, 0.0f, false);
					_completedProgressBar.gameObject.SetActive(true);
				}
				else
				{
					ShowCompleteAnimation();
				}
			}
			else
			{
				if (_progressBar != null)
				{
					_progressBar.SetValue((float)_quest.GetProgressPercent(), immediate);
				}
				else
				{
					_filledImage.DOFillAmount((float) _quest.GetProgressPercent(), immediate ? 0.0f : _fillTime);
				}
				if (immediate)
				{
					_completedProgressBar.gameObject.SetActive(true);
				}
				else
				{
					// The completed bar appears once the bar's ease time, or _fillTime, has
					// passed.
					HelperMethods.CallAfterDelay(() => { _completedProgressBar.gameObject.SetActive(true); }, _progressBar != null ? _progressBar._easeTime : _fillTime, true);
				}
			}
			
			// Latches completion so the animation can't replay on later updates.
			_completed = true;
		}
		else
		{
			if (_progressBar != null)
			{
				_progressBar.SetValue((float) _quest.GetProgressPercent(), immediate);
			}
			else
			{
				_filledImage.DOFillAmount((float) _quest.GetProgressPercent(), immediate ? 0.0f : _fillTime);
			}
		}
	}

	private void ShowCompleteAnimation()
	{
		_sequence = DOTween.Sequence();
		
		// Fills the bar, then fades the text while the bar turns white, then enables the completed
		// bar and fades it in from transparent (From reverses the fade to 0).
		_sequence.Append(_filledImage.DOFillAmount(1.0f, _fillTime)).Append(_progressText.DOFade(0.0f, _fadeOutTime)).Join(_filledImage.DOColor(Color.white, _fadeInTime)).AppendCallback(() =>
		{
			_completedProgressBar.gameObject.SetActive(true);
		}).Join(_completedProgressBar.DOFade(0.0f, _fadeInTime).From());
	}

	private void OnDisable()
	{
		if (_sequence != null)
		{
			// Kill(false) stops the sequence where it is without jumping to its end state.
			_sequence.Kill(false);
			_sequence = null;
		}		
	}
}
