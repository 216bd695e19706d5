/*
 * Shows a pop-up when a map's last chest is opened. Init picks the reward sprite, skin and text by
 * map index and starts the animator, whose named events play sounds. StartRewardAnimation hands
 * the gem image to the map to fly into its gem root, fades the text, and closes after _hideDelay.
 * _animating is set in Awake and cleared only in Close, so CanHide refuses to hide the window
 * until that path has run.
 */
using DG.Tweening;
using FC;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class TimedEventQuestMapComplete : WindowV2
{
	[Header("Linked Objects")]
	public Sprite[]            _rewardSprites;

	[Header("UI")]
	public Image               _rewardImage;
	public SkeletonAnimation   _rewardSkel;
	public GenericAnimation    _animator;
	public CanvasGroup         _textCanvasGroup;
	public TextBoxProxy        _completeText;

	public float               _hideDelay;
	
	public string[]            _rewardSkins;
	public string[]            _rewardTexts;

	[Header("Sounds")]
	public FCSoundClip	_gemShow;
	public FCSoundClip	_bannerMove;
	
	private TimedEventQuestMap _map;
	
	private bool _animating;
	
	private void Awake()
	{
		_animating = true;
	}

	/// <summary>
	/// mapIndex must be a valid index into _rewardSprites, _rewardSkins and _rewardTexts for each
	/// of those widgets that is assigned.
	/// </summary>
	public void Init(int mapIndex, TimedEventQuestMap map)
	{
		if (_rewardImage != null)
		{
			_rewardImage.sprite = _rewardSprites[mapIndex];
		}

		if (_rewardSkel != null)
		{
			_rewardSkel.initialSkinName = _rewardSkins[mapIndex];
			_rewardSkel.Reset();
		}
		
		if (_completeText != null)
		{
			_completeText.text = _rewardTexts[mapIndex];
		}

		_map = map;

		if (_animator != null)
		{
			_animator.OnEvent += AnimatorOnEvent;
			_animator.Play();
		}
	}

	private void AnimatorOnEvent(string eventName)
	{
		switch (eventName)
		{
			case "ShowGem":
				AudioPlayer.instance.PlaySoundEffect(_gemShow);
				break;
			case "BannerMove":
				AudioPlayer.instance.PlaySoundEffect(_bannerMove);
				break;
		}
	}

	/// <summary>
	/// Needs Init to have set _map first. Reparenting the image moves it out of this window, so the
	/// gem stays on the map after the window closes.
	/// </summary>
	public void StartRewardAnimation()
	{
		if (_rewardImage != null)
		{
			_map.ShowMapCompleteAnimation(_rewardImage.transform);
		}
		
		if (_rewardSkel != null)
		{
			_rewardSkel.gameObject.SetActive(false);
		}
		
		_textCanvasGroup.DOFade(0.0f, 0.2f);
		
		UiManager.instance.RemoveBlackLayer(0.2f, 0.0f);
		
		HelperMethods.CallAfterDelay(Close, _hideDelay);
	}

	protected override bool CanHide()
	{
		return !_animating;
	}

	private void Close()
	{
		_animating = false;
		CloseButton();
	}
}
