/*
 * Drives one node of a lobby map through four display modes (locked, boss, active and complete) by
 * toggling child roots and moving the level text, reward and completed visuals. Awake caches the
 * authored positions so later calls can restore the layout. GetLayoutElement must run before any
 * mode call, because each of those writes the parent's LayoutElement.minWidth. A node can also
 * carry a reward: a pinata sprite, a lobby card loaded asynchronously, a treasure or a tournament,
 * and whether it looks locked or unlocked depends on whether the node is active. AnimateActive and
 * AnimateComplete add tweens and timed animation swaps on top of SetActive and SetComplete.
 */
using UnityEngine;
using System;
using DG.Tweening;
using UnityEngine.UI;
using Sirenix.OdinInspector;

public class UILobbyMapEvent : MonoBehaviour
{
	#region Editor Serialize Fields

	[SerializeField] private GameObject _normalRoot;
	[SerializeField] private GameObject _lockedStateRoot;
	[SerializeField] private GameObject _completeStateRoot;
	[SerializeField] private GameObject _activeStateRoot;
	[SerializeField] private GameObject _unlockedRewardRoot;
	[SerializeField] private GameObject _bossNodeRoot;

	#endregion

	#region Inner Classes

	[Serializable]
	public class ActiveState
	{
		public Button _spinButton;
		public FCQuadSpriteDownload _avatar;
		public GameObject _activeNode;
		public GameObject _activeBossNode;
		public GameObject _activeAnimation;
		public GameObject _activeIdleAnimation;
		public GameObject _activeBossAnimation;
		public GameObject _activeIdleBossAnimation;
		/// <summary>
		/// SetActive picks this from either the boss pair or the regular pair, and AnimateActive
		/// and AnimateComplete then act on whichever one is current.
		/// </summary>
		[HideInInspector] public GameObject _currentIdleAnimation;
		[HideInInspector] public GameObject _currentAnimation;
		/// <summary>
		/// Seconds the one-shot active animation plays before AnimateActive swaps back to idle; it
		/// is also the duration of the reward's rise tween.
		/// </summary>
		public float _waitForIdle;
		public float _textYPos;
		public float _minWidth;
	}

	[Serializable]
	public class CompleteState
	{
		/// <summary>
		/// Local Y for the completed root when the node was active just before completing;
		/// otherwise SetComplete uses 0.
		/// </summary>
		public float _wasActiveHeight;
		public GameObject _partialComplete;
		public GameObject _totalComplete;
		public GameObject _completeAnimation;

		public void SetComplete(bool complete)
		{
			_partialComplete.SetActive(!complete);
			_totalComplete.SetActive(complete);
		}
	}

	[Serializable]
	public class RewardState
	{
		public GameObject _pinataRoot;
		public Image _pinataImage;
		public Image _pinataMaskImage;
		public GameObject _lobbycardRoot;
		public Image _lobbyCardImage;
		public Transform _lobbyCardTm;
		public Image _maskImage;
		public GameObject[] _lockedObjects;
		public GameObject[] _unlockedObjects;
		public Button _lobbyCardButton;
		public TextBoxProxy _themeNameText;
		public GameObject _treasureRoot;
		public GameObject _tournamentRoot;
		public float _minWidth;
		public float _activeHeight;
		public float _animActiveHeight;

		/// <summary>
		/// A non-negative pinataRank indexes the configured pinata sprites and hides the lobby
		/// card. Otherwise the theme's lobby card prefab is loaded asynchronously and its sprite
		/// and trademark position are copied in the callback, while the theme name text is set
		/// straight away.
		/// </summary>
		public void SetImage(GameObject parent, string themeId, int pinataRank = -1)
		{
			_treasureRoot.SetActive(false);
			_tournamentRoot.SetActive(false);

			if (pinataRank >= 0)
			{
				_pinataImage.sprite = GameSettings.instance._footprint._pinataSprites[pinataRank];
				_pinataMaskImage.sprite = _pinataImage.sprite;
				_pinataRoot.SetActive(true);
				_lobbycardRoot.SetActive(false);
			}
			else
			{
				var lobbyCardPrefab = GameSettings.instance._lobby.GetLobbyCardResourceName(themeId);

				AsynchronousLoadingManager._instance.RequestGameObjectLoad(lobbyCardPrefab, false,
					(go) =>
					{
						ThemeSelectorCard card = go.GetComponent<ThemeSelectorCard>();

						_pinataImage.gameObject.SetActive(false);
						_lobbycardRoot.SetActive(true);

						if (card._lobbyCardSprite != null)
						{
							_lobbyCardImage.sprite = card._lobbyCardSprite.sprite;
							_maskImage.sprite = card._lobbyCardSprite.sprite;
						}
						else
						{
							// Without a card sprite, the theme name text stands in and the mask is
							// hidden.
							_themeNameText.gameObject.SetActive(true);
							_maskImage.gameObject.SetActive(false);
						}

						if (card._tradeMark != null)
						{
							_lobbyCardTm.gameObject.SetActive(true);
							_lobbyCardTm.localPosition = card._tradeMark.localPosition;
						}
						else
						{
							_lobbyCardTm.gameObject.SetActive(false);
						}
					});

				_themeNameText.text = SlotMachineThemeConfig.GetThemeNameFromId(themeId);
			}
		}
	}

	#endregion

	public ActiveState _activeState;
	public CompleteState _completeState;
	public RewardState _rewardState;

	public TextBoxProxy _levelText;
	public float _normalRootActiveRewardHeight;

	[Header("Tool tips")]
	public Transform _toolTipPos;

	#region Private Methods

	/// <summary>
	/// True only between SetActive and the next SetComplete, SetLocked or SetBossNode; it decides
	/// where the reward is placed and whether AnimateComplete shrinks the idle animation.
	/// </summary>
	private bool _active;

	private Vector3 _rewardRootNormalPos;
	private Vector3 _levelTextNormalPos;
	private Vector3 _normalRootNormalPos;

	private LayoutElement _layoutElement;
	private bool _prevLogged;

	/// <summary>
	/// Captures the authored local positions so SetLocked, SetBossNode and ResetRewardState can
	/// restore them.
	/// </summary>
	private void Awake()
	{
		_rewardRootNormalPos = _unlockedRewardRoot.transform.localPosition;
		_levelTextNormalPos = _levelText.transform.localPosition;
		_normalRootNormalPos = _normalRoot.transform.localPosition;
	}

	public void GetLayoutElement()
	{
		_layoutElement = this.transform.parent.GetOrAddComponent<LayoutElement>();
	}

	#endregion

	private void Update()
	{
		// _prevLogged starts false, so a user who is already logged in gets the avatar loaded on
		// the first frame; after that only a change in login state triggers a refresh.
		if (_prevLogged != SocialNetworkFacebook._loggedIn)
		{
			UpdateAvatar();
		}

		_prevLogged = SocialNetworkFacebook._loggedIn;
	}

	public void SetLevel(int level)
	{
		_levelText.text = level.ToString();
	}

	public void SetActive(bool isBossNode, bool ignoreReward = false)
	{
		_active = true;

		if (isBossNode)
		{
			_activeState._currentAnimation = _activeState._activeBossAnimation;
			_activeState._currentIdleAnimation = _activeState._activeIdleBossAnimation;
			// Hiding the other kind's idle animation keeps only one idle loop visible when a node
			// switches between boss and regular.
			_activeState._activeIdleAnimation.SetActive(false);
		}
		else
		{
			_activeState._currentAnimation = _activeState._activeAnimation;
			_activeState._currentIdleAnimation = _activeState._activeIdleAnimation;
			_activeState._activeIdleBossAnimation.SetActive(false);
		}
		_activeState._currentIdleAnimation.SetActive(true);

		_activeStateRoot.SetActive(true);
		_completeStateRoot.SetActive(false);
		_lockedStateRoot.SetActive(false);

		// ignoreReward leaves an already shown reward visible, which AnimateActive and
		// AnimateComplete rely on.
		if (!ignoreReward)
		{
			_unlockedRewardRoot.SetActive(false);
		}
		_levelText.gameObject.SetActive(true);
		// Only Y changes, to _textYPos; SetLocked and SetBossNode later restore the cached
		// position.
		_levelText.transform.localPosition = new Vector3(_levelText.transform.localPosition.x, _activeState._textYPos, _levelText.transform.localPosition.z);
		SetActiveMinWidth();
		_bossNodeRoot.SetActive(false);
	}

	public void SetActiveMinWidth()
	{
		_layoutElement.minWidth = _activeState._minWidth;
	}

	public void AnimateActive()
	{
		// Reads _bossNodeRoot before SetActive hides it, so a boss node keeps its boss animations.
		SetActive(_bossNodeRoot.activeSelf == true, true);
	
		_activeState._currentIdleAnimation.SetActive(false);
		_activeState._currentAnimation.SetActive(true);

		if (_unlockedRewardRoot.activeSelf)
		{
			_unlockedRewardRoot.transform.DOLocalMoveY(_rewardState._animActiveHeight, _activeState._waitForIdle);
			ToggleLockedRewardState(true);
		}

		// After _waitForIdle seconds, the one-shot animation gives way to the idle loop again.
		HelperMethods.CallAfterDelay(() =>
		{
			_activeState._currentAnimation.SetActive(false);
			_activeState._currentIdleAnimation.SetActive(true);
		}, _activeState._waitForIdle);
	}

	private void UpdateAvatar()
	{
		if (SocialNetworkFacebook._loggedIn)
		{
			_activeState._avatar.gameObject.SetActive(true);
			_activeState._avatar.DownloadAndReplaceExternalTextureCacheToMemory(SocialNetworkFacebook.GetFacebookPicFilename(DataPersister.instance._FacebookUserId));
		}
		else
		{
			_activeState._avatar.gameObject.SetActive(false);
		}
	}

	public void SetComplete(bool ignoreReward = false, bool wasActive = false)
	{
		_active = false;
		_layoutElement.minWidth = 0;

		_levelText.gameObject.SetActive(false);

		_completeStateRoot.SetActive(true);
		_lockedStateRoot.SetActive(false);

		if (!ignoreReward)
		{
			_unlockedRewardRoot.SetActive(false);
		}
		// When wasActive is true, the active root stays shown so AnimateComplete's shrink tween
		// can finish and hide it, and the completed visuals sit at _wasActiveHeight.
		if (wasActive)
		{
			_completeStateRoot.transform.localPosition = new Vector3(_completeStateRoot.transform.localPosition.x, _completeState._wasActiveHeight, _completeStateRoot.transform.localPosition.z);
		}
		else
		{
			_activeStateRoot.SetActive(false);
			_completeStateRoot.transform.localPosition = new Vector3(_completeStateRoot.transform.localPosition.x, 0f, _completeStateRoot.transform.localPosition.z);
		}
		_completeState.SetComplete(true);
		_bossNodeRoot.SetActive(false);
	}

	public void AnimateComplete()
	{
		if (_active)
		{
			// Shrinks the idle animation over 0.3 s. Resetting the scale to one afterwards lets it
			// appear at full size if the node becomes active again.
			_activeState._currentIdleAnimation.transform.DOScale(Vector3.zero, 0.3f).SetEase(Ease.InBack).OnComplete(() =>
			{
				_activeStateRoot.SetActive(false);
				_activeState._currentIdleAnimation.transform.localScale = Vector3.one;
			});
		}

		if (_unlockedRewardRoot.activeSelf)
		{
			ToggleLockedRewardState(true);
		}

		// _active is read here, before SetComplete clears it.
		SetComplete(true, _active);
		_completeState._completeAnimation.SetActive(true);
		_rewardState._lobbyCardButton.interactable = false;
	}

	public void SetLocked()
	{
		_active = false;
		_layoutElement.minWidth = 0;

		_levelText.transform.localPosition = _levelTextNormalPos;
		_unlockedRewardRoot.SetActive(false);
		_activeStateRoot.SetActive(false);
		_completeStateRoot.SetActive(false);
		_bossNodeRoot.SetActive(false);

		_lockedStateRoot.SetActive(true);
		_levelText.gameObject.SetActive(true);
	}

	public void SetBossNode()
	{
		_active = false;
		_layoutElement.minWidth = 0;

		_levelText.transform.localPosition = _levelTextNormalPos;
		_unlockedRewardRoot.SetActive(false);
		_activeStateRoot.SetActive(false);
		_completeStateRoot.SetActive(false);
		_lockedStateRoot.SetActive(false);

		_bossNodeRoot.SetActive(true);
		_levelText.gameObject.SetActive(true);
	}

	public void SetUnlockedReward(bool locked, string themeId, int pinataRank = -1, bool isTreasure = false, bool isTournament = false)
	{
		_unlockedRewardRoot.SetActive(true);

		// An active node lifts the reward to _activeHeight, moves the normal root and makes the
		// lobby card button open slot machine selection; an inactive node returns the reward to
		// its cached position.
		if (_active)
		{
			_unlockedRewardRoot.transform.localPosition = new Vector3(_unlockedRewardRoot.transform.localPosition.x, _rewardState._activeHeight, _unlockedRewardRoot.transform.localPosition.z);
			_normalRoot.transform.localPosition = new Vector3(_unlockedRewardRoot.transform.localPosition.x, _normalRootActiveRewardHeight, _unlockedRewardRoot.transform.localPosition.z);
			_rewardState._lobbyCardButton.interactable = true;

			_rewardState._lobbyCardButton.onClick.AddListener(() => {
				UILobbyMap.instance.ShowSlotMachineSelection(0, true, string.Empty, false);	
			});
		}
		else
		{
			_unlockedRewardRoot.transform.localPosition = _rewardRootNormalPos;
			_rewardState._lobbyCardButton.interactable = false;
		}

		// The locked look appears only for an inactive node; for example, locked true with the
		// node active still shows the unlocked objects.
		if (locked && !_active)
		{
			ToggleLockedRewardState(false);
		}
		else
		{
			ToggleLockedRewardState(true);
		}

		// Treasure and tournament rewards bypass SetImage and hide both the pinata and lobby card
		// roots.
		if (isTreasure || isTournament)
		{
			_rewardState._treasureRoot.SetActive(isTreasure);
			_rewardState._tournamentRoot.SetActive(isTournament);

			_rewardState._pinataRoot.SetActive(false);
			_rewardState._lobbycardRoot.SetActive(false);
		}
		else
		{
			_rewardState.SetImage(transform.parent.gameObject, themeId, pinataRank);

			_rewardState._treasureRoot.SetActive(false);
			_rewardState._tournamentRoot.SetActive(false);
		}

		_layoutElement.minWidth = _rewardState._minWidth;
	}

	/// <summary>
	/// true shows the unlocked objects and hides the locked ones; false does the reverse.
	/// </summary>
	private void ToggleLockedRewardState(bool status)
	{
		for (int i = 0; i < _rewardState._unlockedObjects.Length; i++)
		{
			_rewardState._unlockedObjects[i].SetActive(status);
		}

		for (int i = 0; i < _rewardState._lockedObjects.Length; i++)
		{
			_rewardState._lockedObjects[i].SetActive(!status);
		}
	}

	/// <summary>
	/// Undoes the normal root move made by SetUnlockedReward on an active node.
	/// </summary>
	public void ResetRewardState()
	{
		_normalRoot.transform.localPosition = _normalRootNormalPos;
	}

    public void ShowWIPDialogPressed()
	{
		UiManager.instance.ShowWIPDialog();
	}

	/// <summary>
	/// Disabling the Button component rather than its GameObject stops clicks while the button
	/// stays visible.
	/// </summary>
	public void DisableButtons()
	{
		_activeState._spinButton.enabled = false;
	}

	public void EnableButtons()
	{
		_activeState._spinButton.enabled = true;
	}
}
