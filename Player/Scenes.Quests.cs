// The host's part of the quests: the stand-in server is handed the tuning file's quest list ("ql",
// one quest a line as Quest.ParseQuest reads it: the classic machine's first three levels, a SpinX
// quest, a FreeMaxBet quest of 30 seconds and a larger SpinX quest, each with a chest of the
// tuning's chest info "ci"), which it sends with a save's answer that asks for it; the classic
// machine's step that checks, after each spin, whether the quest is complete (QuestsFlow), and the
// window that shows what a completed quest pays, built as templates like the other prefabs.
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace GamePlayer
{
	public static partial class Scenes
	{
		#region Quests

		/// <summary>
		/// Moves the tuning's quest list to the server as the server starts, before a test's server
		/// data, which may replace it.
		/// </summary>
		static void RegisterQuestList()
		{
			JObject tuning = JObject.Parse(_server.TuningJson);
			_server.QuestList = (string)tuning["ql"];
			tuning.Remove("ql");
			_server.TuningJson = tuning.ToString();
		}

		static void RegisterQuests(PrefabFootprintConfig footprint)
		{
			GameObject flow = Resources.Load<GameObject>("slot machine - " + ClassicMachine.ID).GetComponent<SlotMachineThemeConfig>()._themeSpecificUIObjectPrefab;
			// After the win is paid, before the machine is made ready again.
			Child(flow, "Quests", typeof(QuestsFlow)).GetComponent<FlowMechanics>().executionOrder = 30;
			// After the quest (whose level-up may grant the card tutorial's cards): the tutorial with
			// its card pack, or a spin's cards.
			Child(flow, "TrophyCards", typeof(TrophyCardsFlow)).GetComponent<FlowMechanics>().executionOrder = 35;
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
