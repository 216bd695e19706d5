// Part of the start: the timed event (its quests are the tuning's _teq). Its lobby tile (a promo
// tile only, whose bundle holds its card with the TimedEventQuestPromoTile) is in the server's
// promo data, after the sales; the event's two bundles hold its screens under the names that
// TimedEventQuestsManager asks for: the enter promo with its map, nodes and chests, the reward and
// map complete popups ("timedeventquest_<id>"), and the quests' dialog and progress bar
// ("timedeventquestingame_<id>"). Templates holding the game's own components, no art.
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

namespace GamePlayer
{
	public static partial class Scenes
	{
		// The event the tuning's _teq lists, and its levels on the map.
		public const string TIMED_EVENT = "spring";
		const int TIMED_EVENT_LEVELS = 2;

		// The bundle of the event's lobby card.
		const string TIMED_EVENT_TILE = "timedeventtile_" + TIMED_EVENT;

		/// <summary>
		/// Adds the event's lobby tile (a promo tile only) to the server's promo data.
		/// </summary>
		static void AddTimedEventTile()
		{
			JArray promos = string.IsNullOrEmpty(_server.PromosJson) ? new JArray() : JArray.Parse(_server.PromosJson);
			promos.Add(JObject.FromObject(new
			{
				_id = TIMED_EVENT, _type = "promo_tile_only", _trigger = "manual", _url = TIMED_EVENT_TILE, _tileUrl = TIMED_EVENT_TILE, _segmentName = TIMED_EVENT,
				_startDateUTC = "2020-01-01T00:00:00Z", _endDateUTC = "2099-01-01T00:00:00Z", _eventVersion = 1,
				_comboInfo = new[] { new { _actions = "" } },
			}));
			_server.PromosJson = promos.ToString();
		}

		static void RegisterTimedEvent()
		{
			string tile = TIMED_EVENT_TILE;
			Host.RegisterBundleAsset(tile, tile, TimedEventTilePrefab(tile));
			string bundle = "timedeventquest_" + TIMED_EVENT;
			Host.RegisterBundleAsset(bundle, "TimedEventQuestEnterPromo-" + TIMED_EVENT, TimedEventEnterPromoPrefab());
			Host.RegisterBundleAsset(bundle, "TimedEventQuestReward-" + TIMED_EVENT, PostPurchasePrefab("TimedEventQuestReward-" + TIMED_EVENT));
			Host.RegisterBundleAsset(bundle, "TimedEventQuestMapComplete-" + TIMED_EVENT, TimedEventMapCompletePrefab());
			bundle = "timedeventquestingame_" + TIMED_EVENT;
			Host.RegisterBundleAsset(bundle, "TimedEventQuestDialog-" + TIMED_EVENT, TimedEventDialogPrefab());
			Host.RegisterBundleAsset(bundle, "TimedEventQuestProgressBar-" + TIMED_EVENT, TimedEventProgressBarPrefab());
		}

		/// <summary>
		/// The event's lobby card: its image and the promo tile that opens the event.
		/// </summary>
		static GameObject TimedEventTilePrefab(string name)
		{
			GameObject go = Template(name, typeof(RectTransform), typeof(ThemeSelectorCard));
			TimedEventQuestPromoTile promo = Child(go, "Promo").AddComponent<TimedEventQuestPromoTile>();
			promo.eventName = TIMED_EVENT;
			promo._cardImage = Child(promo.gameObject, "Card", typeof(Image)).GetComponent<Image>();
			promo._spinnerRoot = Child(promo.gameObject, "Spinner").transform;
			return go;
		}

		/// <summary>
		/// The event's window: the promo page with its timer and enter button, the map page with a
		/// map of the event's levels, its name and timer, and the event's theme.
		/// </summary>
		static GameObject TimedEventEnterPromoPrefab()
		{
			GameObject go = Template("TimedEventQuestEnterPromo-" + TIMED_EVENT, typeof(RectTransform));
			TimedEventQuestEnterPromo promo = go.AddComponent<TimedEventQuestEnterPromo>();
			promo._eventId = TIMED_EVENT;
			promo._spritesForEvent = new[] { TimedEventThemeSprite() };
			promo._promoRoot = Child(go, "Promo");
			promo._mainPromoTimer = Text(promo._promoRoot, "Timer");
			promo._mainPromoTimerNumber = Text(promo._promoRoot, "TimerNumber");
			promo._enterButtonCanvasGroup = Child(promo._promoRoot, "Enter", typeof(CanvasGroup)).GetComponent<CanvasGroup>();
			promo._closeButtonCanvasGroup = Child(promo._promoRoot, "Close", typeof(CanvasGroup)).GetComponent<CanvasGroup>();
			UiButton(promo._enterButtonCanvasGroup.gameObject, "Button").onClick.AddPersistentListener(promo.ShowMap, -1);
			UiButton(promo._closeButtonCanvasGroup.gameObject, "Button").onClick.AddPersistentListener(promo.Exit, false);
			promo._incompleteObjects = Child(promo._promoRoot, "Incomplete", typeof(CanvasGroup)).GetComponent<CanvasGroup>();
			promo._completeObjects = Child(promo._promoRoot, "Complete", typeof(CanvasGroup)).GetComponent<CanvasGroup>();
			promo._completeObjects.gameObject.SetActive(false);
			promo._mapRoot = Child(go, "Map");
			promo._mapNameText = Text(promo._mapRoot, "Name");
			promo._mapNamePrefix = "Map";
			promo._mapTimer = Text(promo._mapRoot, "Timer");
			UiButton(promo._mapRoot, "Back").onClick.AddPersistentListener(promo.BackButton);
			promo._maps = new[] { new TimedEventQuestEnterPromo.MapInfo { _maxNodeIndex = TIMED_EVENT_LEVELS - 1, _map = TimedEventMap(promo._mapRoot) } };
			promo._maps[0]._map.gameObject.SetActive(false);
			promo._nodePrefab = TimedEventNodePrefab();
			promo._treasurePrefabs = new[] { TimedEventTreasurePrefab() };
			return go;
		}

		/// <summary>
		/// A map: its scroll area and background, which holds a node and a chest position for each
		/// level.
		/// </summary>
		static TimedEventQuestMap TimedEventMap(GameObject parent)
		{
			GameObject go = Child(parent, "Map1");
			TimedEventQuestMap map = go.AddComponent<TimedEventQuestMap>();
			map._scrollRect = Child(go, "Scroll").GetComponent<RectTransform>();
			map._background = Child(map._scrollRect.gameObject, "Background").GetComponent<RectTransform>();
			map._gemRoot = Child(go, "Gem").transform;
			map._nodePositions = new Transform[TIMED_EVENT_LEVELS];
			map._treasurePositions = new Transform[TIMED_EVENT_LEVELS];
			for (int i = 0; i < TIMED_EVENT_LEVELS; i++)
			{
				map._nodePositions[i] = Child(map._background.gameObject, "Node" + (i + 1)).transform;
				map._treasurePositions[i] = Child(map._background.gameObject, "Chest" + (i + 1)).transform;
			}
			map._gemAnimTime = 0.3f;
			map._useMapCompletePopUp = true;
			return map;
		}

		/// <summary>
		/// A level's node: its states, level texts, the button that plays it and its download.
		/// </summary>
		static TimedEventQuestMapNode TimedEventNodePrefab()
		{
			GameObject go = Template("TimedEventQuestMapNode", typeof(RectTransform));
			TimedEventQuestMapNode node = go.AddComponent<TimedEventQuestMapNode>();
			node._themeImage = Child(go, "Theme", typeof(Image)).GetComponent<Image>();
			node._backgroundImage = Child(go, "Background", typeof(Image)).GetComponent<Image>();
			node._completedRoot = Child(go, "Completed");
			node._activeRoot = Child(go, "Active");
			node._lockedRoot = Child(go, "Locked");
			node._lockedRootColor = Color.grey;
			node._activeLevelText = Text(node._activeRoot, "Level");
			node._lockedLevelText = Text(node._lockedRoot, "Level");
			node._checkAnimation = Child(go, "Check");
			node._checkAnimation.SetActive(false);
			node._checkAnimTime = 0.3f;
			node._button = UiButton(go, "Button");
			node._button.interactable = false;
			node._button.onClick.AddPersistentListener(node.OnClick);
			node._spinButton = Child(go, "Spin");
			node._downloadRoot = Child(go, "Download");
			node._downloadRoot.SetActive(false);
			node._progressBar = TimedEventProgress(node._downloadRoot);
			node._progressText = Text(node._downloadRoot, "Text");
			return node;
		}

		/// <summary>
		/// A level's chest: its reward's tooltip, the open chest and the button that collects it.
		/// </summary>
		static TimedEventQuestTreasureNode TimedEventTreasurePrefab()
		{
			GameObject go = Template("TimedEventQuestTreasure", typeof(RectTransform));
			TimedEventQuestTreasureNode chest = go.AddComponent<TimedEventQuestTreasureNode>();
			chest._anim = Child(go, "Chest").AddComponent<SkeletonAnimation>();
			chest._openStatic = Child(go, "Open");
			chest._toolTipRoot = Child(go, "Tooltip");
			chest._rewardTextCoins = Text(chest._toolTipRoot, "Coins");
			chest._rewardTextCards = Text(chest._toolTipRoot, "Cards");
			chest._button = UiButton(go, "Button");
			chest._button.onClick.AddPersistentListener(chest.OnClick);
			chest._openAnimName = "open";
			return chest;
		}

		/// <summary>
		/// The popup of a completed map: its reward and text, and the button that hands the reward
		/// to the map and closes it.
		/// </summary>
		static GameObject TimedEventMapCompletePrefab()
		{
			GameObject go = Template("TimedEventQuestMapComplete-" + TIMED_EVENT, typeof(RectTransform));
			TimedEventQuestMapComplete popup = go.AddComponent<TimedEventQuestMapComplete>();
			popup._rewardImage = Child(go, "Reward", typeof(Image)).GetComponent<Image>();
			popup._textCanvasGroup = Child(go, "Texts", typeof(CanvasGroup)).GetComponent<CanvasGroup>();
			popup._completeText = Text(popup._textCanvasGroup.gameObject, "Complete");
			popup._rewardSprites = new Sprite[1];
			popup._rewardTexts = new[] { "Map complete!" };
			UiButton(go, "Button").onClick.AddPersistentListener(popup.StartRewardAnimation);
			return go;
		}

		/// <summary>
		/// The event's picture of its theme, a blank placeholder.
		/// </summary>
		static TimedEventQuestEnterPromo.ThemeSprite TimedEventThemeSprite()
		{
			return new TimedEventQuestEnterPromo.ThemeSprite { _themeId = ClassicMachine.ID, _image = Resources.Load<Sprite>("TimedEventTheme-" + ClassicMachine.ID) };
		}

		/// <summary>
		/// The quests' dialog: the level, the theme, a row for each quest, the minimum bet and the
		/// button that plays (or, complete, goes back).
		/// </summary>
		static GameObject TimedEventDialogPrefab()
		{
			GameObject go = Template("TimedEventQuestDialog-" + TIMED_EVENT, typeof(RectTransform));
			TimedEventQuestDialog dialog = go.AddComponent<TimedEventQuestDialog>();
			dialog._themeImage = Child(go, "Theme", typeof(Image)).GetComponent<Image>();
			dialog._sprites = new[] { TimedEventThemeSprite() };
			dialog._questNumber = Text(go, "Level");
			dialog._completeRoot = Child(go, "Complete");
			dialog._activeRoot = Child(go, "Active");
			dialog._minBetText = Text(dialog._activeRoot, "MinBet");
			dialog._missionRoot = Child(go, "Missions", typeof(VerticalLayoutGroup)).transform;
			UiButton(go, "Button").onClick.AddPersistentListener(dialog.ButtonClicked);
			GameObject mission = Template("TimedEventQuestMission", typeof(RectTransform));
			dialog._missionPrefab = mission.AddComponent<TimedEventQuestMissionInfoNode>();
			dialog._missionPrefab._missionText = Text(mission, "Text");
			dialog._missionPrefab._missionNumber = Text(mission, "Number");
			dialog._missionPrefab._completedRoot = Child(mission, "Completed");
			dialog._missionPrefab._activeRoot = Child(mission, "Active");
			return go;
		}

		/// <summary>
		/// A quest's bar in the machine: its progress, text and description.
		/// </summary>
		static GameObject TimedEventProgressBarPrefab()
		{
			GameObject go = Template("TimedEventQuestProgressBar-" + TIMED_EVENT, typeof(RectTransform));
			TimedEventQuestProgressBar bar = go.AddComponent<TimedEventQuestProgressBar>();
			bar._progressBar = TimedEventProgress(go);
			bar._filledImage = Child(go, "Fill", typeof(Image)).GetComponent<Image>();
			bar._completedProgressBar = Child(go, "Completed", typeof(Image)).GetComponent<Image>();
			bar._completedProgressBar.gameObject.SetActive(false);
			bar._progressText = Text(go, "Progress");
			bar._descRoot = Child(go, "Description").transform;
			bar._descText = Text(bar._descRoot.gameObject, "Text");
			bar._fillTime = 0.3f;
			return go;
		}

		static ProgressBarControl TimedEventProgress(GameObject parent)
		{
			GameObject track = Child(parent, "Track");
			track.GetComponent<RectTransform>().sizeDelta = new Vector2(300f, 20f);
			ProgressBarControl bar = track.AddComponent<ProgressBarControl>();
			bar._track = track.GetComponent<RectTransform>();
			bar._fillBar = Child(track, "Fill").GetComponent<RectTransform>();
			return bar;
		}
	}
}
