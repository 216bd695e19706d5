/*
 * Draws one level marker on the map. Init picks the completed, active or locked look by comparing
 * the node level with the player level, and stores the click callback. OnClick either starts a
 * theme download and shows its progress, running the callback on success, or runs the callback
 * directly. The map uses ShowCompleteAnimation and SetActive to move the active state along
 * without rebuilding nodes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using FC;
using Spine;
using Spine.Unity;

public class TimedEventQuestMapNode : MonoBehaviour
{
	[Header("UI")]
	public Image          _themeImage;
	public Image          _backgroundImage;
	public TextBoxProxy   _activeLevelText;
	public TextBoxProxy   _lockedLevelText;
	public Button         _button;
	public GameObject     _checkAnimation;
	public float _checkAnimTime;

	[Header("States")]
	public GameObject     _completedRoot;
	public GameObject     _activeRoot;
	public GameObject     _lockedRoot;
	public Color          _lockedRootColor;

	[Header("Download Root")]
	public GameObject            _downloadRoot;
	public GameObject            _spinButton;
	public ProgressBarControl    _progressBar;
	public TextBoxProxy          _progressText;

	private Action OnClickCb;
	
	private int _level;
	private string _themeId;

	private bool _downloading;

	public void Init(int nodeLevel, int playerLevel, Sprite themeSprite, string themeId, Action onClick)
	{
		_themeImage.sprite = themeSprite;

		// The number shown is one-based: node level 0 displays "1".
		_level = nodeLevel + 1;

		if (nodeLevel < playerLevel)
		{
			_completedRoot.SetActive(true);
			_lockedRoot.SetActive(false);
			_activeRoot.SetActive(false);
		}
		else if(nodeLevel == playerLevel)
		{
			_activeRoot.SetActive(true);
			_completedRoot.SetActive(false);
			_lockedRoot.SetActive(false);

			_activeLevelText.text = _level.ToString();
		}
		else
		{
			_lockedRoot.SetActive(true);
			_completedRoot.SetActive(false);
			_activeRoot.SetActive(false);

			_lockedLevelText.text = _level.ToString();

			_backgroundImage.color = _lockedRootColor;
			_themeImage.color = _lockedRootColor;
		}

		_themeId = themeId;
		OnClickCb = onClick;
		// Init only ever enables the button; with a null callback it keeps whatever state it
		// already had.
		if (OnClickCb != null)
		{
			_button.interactable = true;
		}
	}
	
	/// <summary>
	/// Hides the level number, shows the check, and after _checkAnimTime swaps the active root for
	/// the completed root.
	/// </summary>
	public void ShowCompleteAnimation()
	{
		_activeLevelText.gameObject.SetActive(false);
		_checkAnimation.gameObject.SetActive(true);
		HelperMethods.CallAfterDelay(() =>
		{
			_activeRoot.SetActive(false);
			_completedRoot.SetActive(true);
		}, _checkAnimTime);
	}

	public void SetActive(Action onClick)
	{
		_activeRoot.SetActive(true);
		_button.interactable = true;
		
		_activeLevelText.text = _level.ToString();
		// Resets the locked tint that Init applies to nodes beyond the player's level.
		_backgroundImage.color = Color.white;
		_themeImage.color = Color.white;

		_lockedRoot.SetActive(false);
		_completedRoot.SetActive(false);

		OnClickCb = onClick;
	}

	public void OnClick()
	{
		// Ignores taps while a download is running.
		if (_downloading)
		{
			return;
		}

		// A download is needed only when the theme's config sets _DlSlot and the theme isn't on
		// the device yet.
		if (UiManager.instance.GetThemeConfig(_themeId)._DlSlot
		    && !DownloadManager.instance.IsThemeDownloaded(_themeId))
		{
			DownloadRequestCallbackGroup callbackGroup = new DownloadRequestCallbackGroup();

			callbackGroup._successCb = DownloadSuccess;
			callbackGroup._statusCb = DownloadStatus;
			callbackGroup._errorCb = DownloadError;

			DownloadManager.instance.DownloadTheme(_themeId, DownloadRequestSource.TimedQuest, callbackGroup);
			_downloading = true;

			_spinButton.SetActive(false);

			_downloadRoot.SetActive(true);
			_progressBar.SetValue(0.0f, true);
		}
		else
		{
			if (OnClickCb != null)
			{
				OnClickCb();
			}
		}
	}

	private bool DownloadSuccess(DownloadRequest req)
	{
		// The check uses Unity's equality for destroyed objects, so a result that arrives after
		// the node is destroyed does nothing; the method returns true either way.
		if(this == null || gameObject == null) return true;
		
		_downloading = false;
		
		_spinButton.SetActive(true);
		_downloadRoot.SetActive(false);

		if (OnClickCb != null)
		{
			OnClickCb();
		}
		
		return true;
	}

	private void DownloadStatus(int status)
	{
		if(this == null || gameObject == null) return;
		
		// status is a percent: 45 sets the bar to 0.45 and the text to "Downloading: 45%".
		_progressBar.SetValue(status / 100.0f);
		_progressText.text = "Downloading: " + status + "%";
	}

	private void DownloadError(DownloadRequest req)
	{
		if(this == null || gameObject == null) return;
		
		// Clearing the flag lets the next tap retry; the download panel stays visible with the
		// error text.
		_downloading = false;
		_progressText.text = "Downloading Error";
	}
}
