/*
 * Builds one island map of quest nodes and drives the flow from tapping the current node, through
 * entering the quest and opening the chest, to moving to the next node or island. Init creates a
 * node and a treasure for each position, marks the player's current node, and snaps the background
 * to it. ShowRewardAnimCor ticks the finished node and scrolls to its chest. OnChestClicked grants
 * the reward and chains popups through WindowManager's close event, ending in MoveToNextNode or
 * the new-island animation. The enter promo's animating status is set true when these sequences
 * start and false when they end, and JumpToEvent does all scrolling by shifting _background along
 * x.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FC;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TimedEventQuestMap : MonoBehaviour
{
	/// <summary>
	/// Init reads _nodePositions and _treasurePositions with the same index, so _treasurePositions
	/// needs at least as many entries.
	/// </summary>
	public Transform[]   _nodePositions;
	public Transform[]   _treasurePositions;
	public RectTransform _scrollRect;
	public RectTransform _background;
	public Transform     _gemRoot;
	
	public bool Initialized { get; private set; }
	
	private int                       _mapIndex;
	private TimedEventQuestEnterPromo _enterPromo;
	
	[Header("Anim Config")]
	public float _gemAnimTime;
	
	public bool _useMapCompletePopUp = true;
	
	private bool                              _mapComplete;
	private List<TimedEventQuestMapNode>      _nodes;
	/// <summary>
	/// Index of the player's current node in _nodes and _nodePositions; Init sets it only when a
	/// node's level equals the player level, otherwise it keeps its previous value.
	/// </summary>
	private int                               _currentPosition;
	/// <summary>
	/// Holds a treasure only when the current node's quests are complete; that treasure is the only
	/// one given OnChestClicked.
	/// </summary>
	private TimedEventQuestTreasureNode       _currentTreasure;
	
	public void Init(int startIndex, TimedEventQuestEnterPromo enterPromo, int mapIndex)
	{
		_enterPromo = enterPromo;
		_mapIndex = mapIndex;
		_nodes = new List<TimedEventQuestMapNode>();
		
		int playerLevel = TimedEventQuestsManager.instance.GetLevelInEvent(_enterPromo._eventId);
		
		for (int i = 0, count = _nodePositions.Length; i < count; i++)
		{
			// Levels run on from startIndex: with startIndex 10, position i = 3 is level 13.
			int nodeLevel = i + startIndex;
			
			Transform newRootTransform = FCUtils.InstantiateAsChild(_enterPromo._nodePrefab.transform, _nodePositions[i], true);
			TimedEventQuestMapNode node = newRootTransform.GetComponent<TimedEventQuestMapNode>();
			
			string themeId   = TimedEventQuestsManager.instance.GetThemeIdForLevel(_enterPromo._eventId, nodeLevel);
			Sprite themeSprite = null;

			// Linear search by theme id; the first entry that matches wins.
			for (int j = 0, sCount = _enterPromo._spritesForEvent.Length; j < sCount; j++)
			{
				if (_enterPromo._spritesForEvent[j]._themeId == themeId)
				{
					themeSprite = _enterPromo._spritesForEvent[j]._image;
					break;
				}
			}
			
			// A missing sprite is only logged, and the node is still initialised with a null
			// sprite.
			if (themeSprite == null)
			{
				FC.Debug.LogError("TimedEventQuestMap.OnBeforeShow: Missing sprite for theme: " + themeId);
			}
			
			bool complete = false;
			Action callback = null;
			
			// Only the node at the player's level gets the spin callback; once its quests are
			// complete the callback is removed, so the node ignores taps and its chest becomes the
			// action.
			if (nodeLevel == playerLevel)
			{
				callback = SpinButtonPressed;
				
				if (TimedEventQuestsManager.instance.AreCurrentQuestsComplete())
				{
					complete = true;
					callback = null;
				}
				
				_currentPosition = i;
				// The map is complete only when the last position is current and done, e.g. with 5
				// positions only i = 4 can set this.
				_mapComplete = (complete && i == _nodePositions.Length - 1);
			}
			
			node.Init(nodeLevel, playerLevel, themeSprite, themeId, callback);
			_nodes.Add(node);
			
			// Treasure prefabs repeat in turn: with 3 prefabs, position 4 uses prefab 1.
			int treasureId = i % _enterPromo._treasurePrefabs.Length;
			Transform newTreasureTransform = FCUtils.InstantiateAsChild(_enterPromo._treasurePrefabs[treasureId].transform, _treasurePositions[i], true);
			TimedEventQuestTreasureNode treasure = newTreasureTransform.GetComponent<TimedEventQuestTreasureNode>();
			TimedEventQuestsManager.TimedEventQuestMissionReward reward = TimedEventQuestsManager.instance.GetRewardForLevel(nodeLevel, _enterPromo._eventId);
			
			if (complete)
			{
				// The first argument is true for levels the player has already passed.
				treasure.Init(nodeLevel < playerLevel, reward, OnChestClicked);
				_currentTreasure = treasure;
			}
			else
			{
				treasure.Init(nodeLevel < playerLevel, reward, null);
			}
		}
		
		Initialized = true;
		
		// No time is passed, so the background snaps to the node at once.
		JumpToEvent(_nodePositions[_currentPosition >= 0 ? _currentPosition : _nodePositions.Length - 1].position);
	}

	/// <summary>
	/// The caller runs this as a coroutine. It marks the map as animating, ticks the current node,
	/// then runs a 0.5 s scroll to the chest, whose completion callback opens the chest and clears
	/// the animating status.
	/// </summary>
	public IEnumerator ShowRewardAnimCor()
	{
		_enterPromo.ToggleMapAnimatingStatus(true);
		
		yield return new WaitForSeconds(0.5f);
		
		_nodes[_currentPosition].ShowCompleteAnimation();

		yield return new WaitForSeconds(0.5f);

		Action cb = () =>
		{
			_currentTreasure.ShowOpenAnimation();
			_enterPromo.ToggleMapAnimatingStatus(false);
		};
		
		JumpToEvent(_currentTreasure.transform.position, 0.5f, 0.0f, cb);
	}
	
	/// <summary>
	/// The index is advanced before the callback is built, and the callback reads _currentPosition
	/// when it runs, so it activates the new node.
	/// </summary>
	private void MoveToNextNode()
	{
		_currentPosition++;
		
		Action cb = () =>
		{
			_nodes[_currentPosition].SetActive(SpinButtonPressed);
			_enterPromo.ToggleMapAnimatingStatus(false);
		};
		
		JumpToEvent(_nodePositions[_currentPosition].position, 0.5f, 0.0f, cb);
	}
	
	private void OnChestClicked()
	{
		// Without a pending reward the click does nothing, which also stops a second tap from
		// granting twice.
		if (TimedEventQuestsManager.instance.Reward == null)
		{
			return;
		}
		
		// The reward is read before GiveRewardAndIncreaseLevel runs, and this local copy is what
		// the later popups show.
		TimedEventQuestsManager.TimedEventQuestMissionReward reward = TimedEventQuestsManager.instance.Reward;
		
		TimedEventQuestsManager.instance.GiveRewardAndIncreaseLevel();
		
		_enterPromo.ToggleMapAnimatingStatus(true);
		
		// On the map's last node the view first scrolls to the gem root; with the pop-up enabled,
		// rewards are given only after that window hides.
		if (_mapComplete)
		{
			if (_gemRoot != null)
			{
				JumpToEvent(_gemRoot.position, 0.2f);
			}
			
			if (_useMapCompletePopUp)
			{
				TimedEventQuestsManager.instance.ShowMapCompletePopup(_enterPromo._eventId, (v2) =>
					{
						TimedEventQuestMapComplete mapComplete = v2.GetComponent<TimedEventQuestMapComplete>();
						mapComplete.Init(_mapIndex, this);

						v2.AddOnHideCallback(
							(windowV2) =>
							{
								GiveRewards(reward);
							}
						);
				}, true);
			}
			else
			{
				GiveRewards(reward);
			}
		}
		else
		{
			GiveRewards(reward);
		}
	}

	/// <summary>
	/// Shows the coin popup and then waits on WindowManager's close event: with cards,
	/// ShowCardsAfterCoinReward runs first and then OnRewardCollected, otherwise OnRewardCollected
	/// runs directly; each handler unsubscribes itself so it fires once.
	/// </summary>
	private void GiveRewards(TimedEventQuestsManager.TimedEventQuestMissionReward reward)
	{
		int cardTotal = reward.GetCardTotal();
			
		TimedEventQuestsManager.instance.ShowRewardPopup(_enterPromo._eventId, (window) =>
		{
			window.GetComponent<PostPurchaseDialog>().Set(reward._coinReward, 0.0f, 0.0, 0.0, cardTotal);
		}, true);

		if (cardTotal > 0)
		{
			WindowManager.instance._onWindowClose += ShowCardsAfterCoinReward;
		}
		else
		{
			WindowManager.instance._onWindowClose += OnRewardCollected;
		}
	}

	/// <summary>
	/// Called from TimedEventQuestMapComplete: reparents the gem image under _gemRoot and tweens it
	/// to the local origin at unit scale over _gemAnimTime.
	/// </summary>
	public void ShowMapCompleteAnimation(Transform gemImage)
	{
		if (gemImage != null)
		{
			gemImage.SetParent(_gemRoot);
			gemImage.DOScale(Vector3.one, _gemAnimTime);
			gemImage.DOLocalMove(Vector3.zero, _gemAnimTime);
		}
	}

	private void ShowCardsAfterCoinReward(WindowV2 window)
	{
		UiManager.instance.ShowTrophyCardGrantWindow(TrophyCardGrantWindow.GrantType.Event, true, false, 0.0, null);
		WindowManager.instance._onWindowClose -= ShowCardsAfterCoinReward;
		WindowManager.instance._onWindowClose += OnRewardCollected;
	}

	private void OnRewardCollected(WindowV2 window)
	{
		// Unsubscribes first so the handler runs once. When the event is over, the sequence ends
		// without advancing.
		WindowManager.instance._onWindowClose -= OnRewardCollected;
		
		if (_enterPromo.EventOver)
		{
			_enterPromo.ToggleMapAnimatingStatus(false);
			return;
		}
		
		if (_mapComplete)
		{
			_enterPromo.ToggleMapAnimatingStatus(false);
			// We clicked the last node, cool new island time!
			_enterPromo.ShowPromoAndPlayNewIslandAnimation();
		}
		else
		{
			MoveToNextNode();
		}
	}
	
	public void JumpToEvent(Vector3 nodePosition, float time = 0.0f, float delay = 0.0f, Action completeCb = null)
	{
		// Moving the background by the scroll rect's x minus the target's x brings the target to
		// the centre of the view.
		float distance = _scrollRect.transform.position.x - nodePosition.x;

		Vector3[] backgroundCorners = new Vector3[4];
		Vector3[] scrollRectCorners = new Vector3[4];
		
		_background.GetWorldCorners(backgroundCorners);
		_scrollRect.GetWorldCorners(scrollRectCorners);

		// GetWorldCorners order is bottom-left, top-left, top-right, bottom-right; a rightward
		// move is checked against the left edges (1) and a leftward one against the right edges
		// (2). Example: distance 300 with only 120 of background left past that edge moves just
		// 120.
		int cornerIndex = distance > 0 ? 1 : 2;
		float backgroundScreenPos = scrollRectCorners[cornerIndex].x - backgroundCorners[cornerIndex].x;
		
		if (Math.Abs(distance) > Math.Abs(backgroundScreenPos))
		{
			distance = backgroundScreenPos;
		}

		if (time > 0.0f)
		{
			// The callback runs only when the tween finishes, after the optional delay.
			_background.DOMoveX(_background.position.x + distance, time).SetDelay(delay).OnComplete(() =>
			{
				if (completeCb != null)
				{
					completeCb();
				}
			});
		}
		else
		{
			_background.position = new Vector3(_background.position.x + distance, _background.position.y, _background.position.z);
			
			if (completeCb != null)
			{
				completeCb();
			}
		}
	}

	private void SpinButtonPressed()
	{
		// Ignored while a reward is pending. The dialog shows the current quests with level + 1 as
		// its number, and confirming calls EnterQuest.
		if (TimedEventQuestsManager.instance.Reward != null)
		{
			return;
		}

		TimedEventQuestsManager.instance.ShowDialog(_enterPromo._eventId, (v2) =>
		{
			TimedEventQuestDialog dialog = v2.GetComponent<TimedEventQuestDialog>();
			dialog.Init(TimedEventQuestsManager.instance._currentQuests, TimedEventQuestsManager.instance.GetThemeIdForCurrentLevel(_enterPromo._eventId), TimedEventQuestsManager.instance.GetLevelInEvent(_enterPromo._eventId) + 1, EnterQuest, false);
		}, true);
	}

	private void EnterQuest()
	{
		string themeIdForQuest = TimedEventQuestsManager.instance.GetThemeIdForCurrentLevel(_enterPromo._eventId);
		TimedEventQuestsManager.instance.SetUpSlotMachineForQuests();
		
		// The window block covers leaving through the machine and selecting the theme, so no
		// window opens between those two steps.
		WindowManager.instance.AddWindowBlock("entering TQ from TQ map");

		_enterPromo.LeaveThroughMachine();
		UILobby.instance.SelectTheme(themeIdForQuest, true, 0.0f, false, false, true);
		
		WindowManager.instance.RemoveWindowBlock("TQ map closed");
	}
}
