// The host's part of the quests: the classic machine's step that checks, after each spin, whether
// the quest is complete (QuestsFlow), and the window that shows what a completed quest pays, built
// as templates like the other prefabs.
using UnityEngine;

namespace GamePlayer
{
	public static partial class Scenes
	{
		#region Quests

		static void RegisterQuests(PrefabFootprintConfig footprint)
		{
			GameObject flow = Resources.Load<GameObject>("slot machine - " + ClassicMachine.ID).GetComponent<SlotMachineThemeConfig>()._themeSpecificUIObjectPrefab;
			// After the win is paid, before the machine is made ready again.
			Child(flow, "Quests", typeof(QuestsFlow)).GetComponent<FlowMechanics>().executionOrder = 30;
			footprint.questRewardScreen = Window(QuestRewardScreenPrefab());
		}

		/// <summary>
		/// The quest's reward: its title, coins and gems.
		/// </summary>
		static GameObject QuestRewardScreenPrefab()
		{
			GameObject go = Template("QuestRewardScreen", typeof(RectTransform));
			QuestRewardScreen screen = go.AddComponent<QuestRewardScreen>();
			screen._title = Text(go, "Title");
			screen._coins = Text(go, "Coins");
			screen._gems = Text(go, "Gems");
			return go;
		}

		#endregion
	}
}
