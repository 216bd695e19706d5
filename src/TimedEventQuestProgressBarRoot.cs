/*
 * Slides the more-info panel between its authored Y, captured in Awake, and _hiddenPosY, and
 * deactivates it when hidden; it starts hidden. In the tweened paths _showingMoreInfo changes only
 * when the slide finishes, so toggling mid-slide picks its direction from the old state.
 */
using DG.Tweening;
using UnityEngine;

public class TimedEventQuestProgressBarRoot : MonoBehaviour
{
	[Header("UI")]
	public Transform _progressBarRoot;
	public Transform _moreInfoRoot;

	[Header("Config")]
	public float _slideTime;
	public float _hiddenPosY;
	
	private bool _showingMoreInfo;
	
	private void Awake()
	{
		if (_moreInfoRoot != null)
		{
			_showPosY = _moreInfoRoot.localPosition.y;
			HideInfoPanel(true);
		}
	}

	public void ToggleInfoPanel(bool immediate)
	{
		if (_showingMoreInfo)
		{
			HideInfoPanel(immediate);
		}
		else
		{
			ShowInfoPanel(immediate);
		}
	}

	public void HideInfoPanel(bool immediate)
	{
		if (immediate)
		{
			// This two-argument Vector3 sets z to 0.
			_moreInfoRoot.localPosition = new Vector3(_moreInfoRoot.localPosition.x, _hiddenPosY);
			_moreInfoRoot.gameObject.SetActive(false);
			_showingMoreInfo = false;
		}
		else
		{
			_moreInfoRoot.DOLocalMoveY(_hiddenPosY, _slideTime).OnComplete(() =>
			{
				_showingMoreInfo = false;
				_moreInfoRoot.gameObject.SetActive(false);
			});
		}
	}

	private float _showPosY;

	private void ShowInfoPanel(bool immediate)
	{
		if (immediate)
		{
			_moreInfoRoot.localPosition = new Vector3(_moreInfoRoot.localPosition.x, _showPosY);
			_moreInfoRoot.gameObject.SetActive(true);
			_showingMoreInfo = true;
		}
		else
		{
			_moreInfoRoot.gameObject.SetActive(true);
			_moreInfoRoot.DOLocalMoveY(_showPosY, _slideTime).OnComplete(() =>
			{
				_showingMoreInfo = true;
			});
		}
	}
}
