// Part of the start: the lobby's screens that the game loads by their footprint names, as
// templates holding the game's own components and the fields their code reads, no art: the level
// map (UILobbyMap with its zone prefabs, each a ZoneMap whose nodes are UILobbyMapEvent copies),
// the global side bar, the new game unlocked screen, the tooltip, the download and theme loading
// animations, the work in progress screen, the daily and hourly windows, the daily challenges, the
// quests' windows, the gift box and the winner bonus and mystery gift notices.
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

namespace GamePlayer
{
	public static partial class Scenes
	{
		// The map's zones and the levels each holds.
		static readonly int[] MAP_ZONES = { 10, 10, 10 };

		static void RegisterLobbyScreens(PrefabFootprintConfig footprint)
		{
			footprint.lobbyMap = Window(LobbyMapPrefab());
		}

		#region The level map

		/// <summary>
		/// The map: the node prefab its zones are filled with, the tooltips, and a zone prefab for
		/// each zone, registered under the name the map loads it by.
		/// </summary>
		static GameObject LobbyMapPrefab()
		{
			GameObject go = Template("LobbyMap", typeof(RectTransform));
			UILobbyMap map = go.AddComponent<UILobbyMap>();
			map._t = go.transform;
			map._eventPrefab = MapNodePrefab();
			map._noQuestButtonPrefab = UiButton(Template("NoQuestButton", typeof(RectTransform)), "Button");
			map._bossToolTip = Template("BossToolTip", typeof(RectTransform)).transform;
			map._questToolTip = Template("QuestToolTip", typeof(RectTransform)).transform;
			map._zoneData = MAP_ZONES;
			map._zoneNames = new string[MAP_ZONES.Length];
			for (int i = 0; i < MAP_ZONES.Length; i++)
			{
				map._zoneNames[i] = Window(ZonePrefab("LobbyMapZone" + (i + 1), MAP_ZONES[i]));
			}
			map._allowUserScroll = true;
			map._spacingAfterNextButton = 200f;
			map._spacingAfterFinalNode = 200f;
			map._delayBetweenCompleteAnimations = 0.3f;
			map._tweenToNodeTime = 0.3f;
			return go;
		}

		/// <summary>
		/// A zone: its scroll view, whose content holds a position for each node in a row, the
		/// previous and next zone buttons, and the path the nodes are bent onto.
		/// </summary>
		static GameObject ZonePrefab(string name, int nodes)
		{
			GameObject go = Template(name, typeof(RectTransform));
			ZoneMap zone = go.AddComponent<ZoneMap>();
			zone._rT = go.GetComponent<RectTransform>();
			zone._scrollRect = Child(go, "Scroll", typeof(ScrollRect)).GetComponent<ScrollRect>();
			GameObject events = Child(zone._scrollRect.gameObject, "Events", typeof(HorizontalLayoutGroup));
			zone._scrollRect.content = events.GetComponent<RectTransform>();
			zone._eventsRoot = events.transform;
			zone._layoutGroup = events.GetComponent<HorizontalLayoutGroup>();
			zone._eventPositions = new Transform[nodes];
			for (int i = 0; i < nodes; i++)
			{
				zone._eventPositions[i] = Child(events, "Position" + (i + 1)).transform;
			}
			zone._noQuestButtonPos = Child(events, "NoQuestButton").transform;
			zone._prevZoneButtonParent = Child(events, "Previous").transform;
			zone._prevZoneButton = UiButton(zone._prevZoneButtonParent.gameObject, "Button");
			zone._nextZoneButtonParent = Child(events, "Next").transform;
			zone._nextZoneButton = UiButton(zone._nextZoneButtonParent.gameObject, "Button");
			zone._prevZoneButtonParent.gameObject.SetActive(false);
			zone._nextZoneButtonParent.gameObject.SetActive(false);
			DOTweenPath path = Child(go, "NodePath").AddComponent<DOTweenPath>();
			path.wps.Add(new Vector3(0f, 0f, 0f));
			path.wps.Add(new Vector3(Screen.width, 0f, 0f));
			path.isLocal = true;
			path.autoPlay = false;
			path.autoKill = false;
			zone._nodePath = path;
			return go;
		}

		/// <summary>
		/// A level's node: a root for each of its states (locked, complete, active, boss), its
		/// reward and its level text.
		/// </summary>
		static UILobbyMapEvent MapNodePrefab()
		{
			GameObject go = Template("LobbyMapNode", typeof(RectTransform));
			UILobbyMapEvent node = go.AddComponent<UILobbyMapEvent>();
			GameObject normal = Child(go, "Normal");
			Set(node, "_normalRoot", normal);
			Set(node, "_lockedStateRoot", Child(normal, "Locked"));
			GameObject complete = Child(normal, "Complete");
			Set(node, "_completeStateRoot", complete);
			GameObject active = Child(normal, "Active");
			Set(node, "_activeStateRoot", active);
			Set(node, "_bossNodeRoot", Child(normal, "Boss"));
			GameObject reward = Child(go, "Reward");
			Set(node, "_unlockedRewardRoot", reward);
			node._levelText = Text(go, "Level");
			node._toolTipPos = Child(go, "ToolTipPos").transform;

			node._activeState = new UILobbyMapEvent.ActiveState();
			node._activeState._spinButton = UiButton(active, "Spin");
			node._activeState._avatar = Child(active, "Avatar", typeof(FCQuadSpriteDownload)).GetComponent<FCQuadSpriteDownload>();
			node._activeState._activeNode = Child(active, "Node");
			node._activeState._activeBossNode = Child(active, "BossNode");
			node._activeState._activeAnimation = Child(active, "Animation");
			node._activeState._activeIdleAnimation = Child(active, "IdleAnimation");
			node._activeState._activeBossAnimation = Child(active, "BossAnimation");
			node._activeState._activeIdleBossAnimation = Child(active, "IdleBossAnimation");
			node._activeState._waitForIdle = 0.5f;

			node._completeState = new UILobbyMapEvent.CompleteState();
			node._completeState._partialComplete = Child(complete, "Partial");
			node._completeState._totalComplete = Child(complete, "Total");
			node._completeState._completeAnimation = Child(complete, "Animation");

			UILobbyMapEvent.RewardState r = new UILobbyMapEvent.RewardState();
			node._rewardState = r;
			r._pinataRoot = Child(reward, "Pinata");
			r._pinataImage = Child(r._pinataRoot, "Image", typeof(Image)).GetComponent<Image>();
			r._pinataMaskImage = Child(r._pinataRoot, "Mask", typeof(Image)).GetComponent<Image>();
			r._lobbycardRoot = Child(reward, "LobbyCard");
			r._lobbyCardImage = Child(r._lobbycardRoot, "Image", typeof(Image)).GetComponent<Image>();
			r._maskImage = Child(r._lobbycardRoot, "Mask", typeof(Image)).GetComponent<Image>();
			r._lobbyCardTm = Child(r._lobbycardRoot, "TradeMark").transform;
			r._lobbyCardButton = UiButton(reward, "Button");
			r._themeNameText = Text(reward, "ThemeName");
			r._treasureRoot = Child(reward, "Treasure");
			r._tournamentRoot = Child(reward, "Tournament");
			r._lockedObjects = new GameObject[0];
			r._unlockedObjects = new GameObject[0];
			return node;
		}

		#endregion
	}
}
