/*
 * Holds the layout and timing settings for the slide-in gift banner and fills its texts with the
 * gift level.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

public class MysteryGiftNotification : MonoBehaviour 
{
	public TextMeshPro 		_lvlText;
	public TextMeshProUGUI 	_mainText;

	public RectTransform	_rootPanel;
	public float        	_offScreenXPos;
	[HideInInspector]public float        _onScreenXPos;
	public float  			_onScreenTime;
	public float			_showTime;
	public Ease				_showEase;
	public float			_hideTime;
	public Ease				_hideEase;

	void Awake()
	{
		// Grab the onscreen x position.
		_onScreenXPos = _rootPanel.anchoredPosition.x;

		// Figure out where to slide.
		if(GameSettings.instance._mysteryGiftSliderYPos != 0)
		{
			transform.position = new Vector3(transform.position.x, GameSettings.instance._mysteryGiftSliderYPos, 0);
		}
	}

	public void SetLevel(int lvl)
	{
		_lvlText.text 	= lvl.ToString();
		_mainText.text	= string.Format("EARN A <#FFFFFF>MYSTERY GIFT</color> AT LEVEL {0}!", lvl);
	}

	public void OnButtonPressed()
	{
		UiManager.instance.MysteryGiftButtonPressed();
	}
}
