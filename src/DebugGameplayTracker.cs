/*
 * Counts paid and free spins, coins won from spins, bonus games and quests, and the highest and
 * lowest balance, and shows them as text. Awake makes it the static instance and subscribes to
 * slot machine and quest events; each spin start and end updates the counters and redraws the
 * text. Buttons pick a bankroll mode: any mode other than Off flags the slot machine as a gameplay
 * simulator before the final board is generated, and Bankrupt and QuestComplete turn on auto-spin.
 * A run ends when coins fall below the bet or, in QuestComplete mode, when a quest completes.
 * While a BankrollStats object exists, its output replaces the plain counters.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using UnityEngine;
using UnityEngine.UI;

public class DebugGameplayTracker : MonoBehaviour
{
	public enum BankrollType
	{
		Off,
		On,
		Bankrupt,
		QuestComplete
	}

	public TextBoxProxy _outputText;

	public DebugGameplayTracker.BankrollType _bankroll;

	public Image[] _buttonImages;

	public static DebugGameplayTracker instance;

	public int _bonusIndex = -1;

	private int _paidSpinCount;

	private int _freeSpinCount;

	private double _coinsWon;

	private double _questRewards;

	private double _bonusWinnings;

	private double _highestBankBalance;

	private double _lowestBankBalance;

	private SlotMachine _slotMachine;

	private SlotMachineModel _model;

	public event Action OnRunComplete;

	public bool _showQuestFlow { get; private set; }

	public bool _bonus100 { get; private set; }

	public bool _detailedOutput { get; private set; }

	public bool _updateReels { get; private set; }

	public BankrollStats _bankrollStats { get; private set; }

	public BankrollConfig _bankrollConfig
	{
		get
		{
			return this._bankrollStats._config;
		}
	}

	public static bool StatsRun(bool ignoreBankroll = false)
	{
		// With ignoreBankroll true only a stats object must exist; otherwise its _bankrollTest
		// flag must also be set. It becomes false after CompleteRun clears the stats.
		return !(DebugGameplayTracker.instance == null) && DebugGameplayTracker.instance._bankrollStats != null && (ignoreBankroll || DebugGameplayTracker.instance._bankrollStats._bankrollTest);
	}

	private void Awake()
	{
		// A second instance only logs an error and then replaces the first as instance.
		if (DebugGameplayTracker.instance != null)
		{
			UnityEngine.Debug.LogError("Multiple DebugGameplayTracker instances");
		}
		DebugGameplayTracker.instance = this;
		this.AddSlotMachineCallbacks();
		this.AddQuestCallbacks();
		this.Reset();
	}

	private void OnDestroy()
	{
		base.StopAllCoroutines();
		if (this._slotMachine != null)
		{
			this._slotMachine._model.OnBeforeFinalBoardGeneration -= new Action(this.OnBeforeFinalBoardGeneration);
			this._slotMachine.OnSpinStart -= new Action(this.OnSpinStart);
			this._slotMachine.OnEndOfSpinSequenceDone -= new Action(this.OnEndOfSpinSequenceDone);
		}
		if (QuestManager.instance != null)
		{
			QuestManager.instance.OnQuestEnd -= new Action<Quest>(this.OnQuestEnd);
		}
	}

	private void AddSlotMachineCallbacks()
	{
		this._slotMachine = SlotMachine.instance;
		this._model = this._slotMachine._model;
		this._slotMachine._model.OnBeforeFinalBoardGeneration += new Action(this.OnBeforeFinalBoardGeneration);
		this._slotMachine.OnSpinStart += new Action(this.OnSpinStart);
		this._slotMachine.OnEndOfSpinSequenceDone += new Action(this.OnEndOfSpinSequenceDone);
	}

	private void AddQuestCallbacks()
	{
		QuestManager.instance.OnQuestEnd += new Action<Quest>(this.OnQuestEnd);
	}

	public void Reset()
	{
		this._paidSpinCount = (this._freeSpinCount = 0);
		this._coinsWon = (this._questRewards = (this._bonusWinnings = 0.0));
		// Highest and lowest balance both start at the current credits, so the range can only
		// widen from here.
		ObscuredDouble actualCredits = CreditBalance.instanceTotalCredits._actualCredits;
		this._highestBankBalance = (double)actualCredits;
		this._lowestBankBalance = (double)actualCredits;
		if (this._bankrollStats == null)
		{
			// Created only when missing, so a Reset after CompleteRun starts a new stats object
			// with its own callbacks.
			this._bankrollStats = new BankrollStats(null, 0, false);
			this._bankrollStats.AddCallbacks();
		}
		this.UpdateText();
	}

	public void ResetCoinBalance()
	{
		this.ResetCoinBalance((double)GameSettings.instance.startCoins);
	}

	public void ResetCoinBalance(double coins)
	{
		// The difference from the saved coin count is added to both credit objects; for example a
		// target of 1000 with 1500 saved adds -500.
		double diff = coins - (double)DataPersister.instance._data.numCoins;
		Brain.instance._credits.AddCredits(diff, false, CreditBalanceModel.Giver.SlotMachineWin, 0.0, false);
		CreditBalance.instanceTotalCredits.AddCredits(diff, true, false, CreditBalanceModel.Giver.SlotMachineWin, string.Empty, 0.0, 0f, false, false);
	}

	public void ButtonPressed(int arg)
	{
		// Outside the slot machine the press is ignored, so the mode, auto-spin and tracking stay
		// as they were.
		if (!UiManager.instance.InSlotMachine)
		{
			return;
		}
		foreach (Image image in this._buttonImages)
		{
			image.color = Color.white;
		}
		// arg serves as both the button index and the BankrollType value, so the buttons must
		// follow enum order: 0 Off, 1 On, 2 Bankrupt, 3 QuestComplete.
		this._buttonImages[arg].color = Color.green;
		this._bankroll = (DebugGameplayTracker.BankrollType)arg;
		// Unattended modes auto-spin and turn tracking off; Off and On stop auto-spin and turn
		// tracking back on.
		bool unattended = this._bankroll == DebugGameplayTracker.BankrollType.QuestComplete || this._bankroll == DebugGameplayTracker.BankrollType.Bankrupt;
		SlotMachine.instance.SetAutoSpin(unattended);
		TrackingEngine.isEnabled = !unattended;
	}

	public void QuestFlowButton(TextBoxProxy tbp)
	{
		this._showQuestFlow = !this._showQuestFlow;
		tbp.text = "Q: " + ((!this._showQuestFlow) ? "Off" : "On");
	}

	public void Bonus100Button(TextBoxProxy tbp)
	{
		this._bonus100 = !this._bonus100;
		tbp.text = "B100: " + ((!this._bonus100) ? "Off" : "On");
	}

	public void UpdateReelsButton(TextBoxProxy tbp)
	{
		this._updateReels = !this._updateReels;
		tbp.text = "Reels: " + ((!this._updateReels) ? "Off" : "On");
	}

	public void DetailedOutputButton(TextBoxProxy tbp)
	{
		this._detailedOutput = !this._detailedOutput;
		tbp.text = "Hits: " + ((!this._detailedOutput) ? "Off" : "On");
	}

	public void Close()
	{
		this.ButtonPressed(0);
		UnityEngine.Object.Destroy(base.gameObject);
	}

	public static bool ShowQuestFlow()
	{
		return !(DebugGameplayTracker.instance == null) && DebugGameplayTracker.instance._showQuestFlow;
	}

	private void OnBeforeFinalBoardGeneration()
	{
		// AutoSpinFlow skips its between-spin delays while this flag is set, so simulated runs
		// spin without pauses.
		SlotMachine.instance._gameplaySimulator = (this._bankroll != DebugGameplayTracker.BankrollType.Off);
	}

	private void OnSpinStart()
	{
		// Spin types other than Paid, FreeSpin and Special are not counted.
		if (this._model._spinType == SlotMachineModel.SpinType.Paid)
		{
			this._paidSpinCount++;
		}
		else if (this._model._spinType == SlotMachineModel.SpinType.FreeSpin || this._model._spinType == SlotMachineModel.SpinType.Special)
		{
			this._freeSpinCount++;
		}
		this.CheckHighestAndLowestBankBalance((double)CreditBalance.instanceTotalCredits._actualCredits);
		this.UpdateText();
	}

	private void OnEndOfSpinSequenceDone()
	{
		// Each spin's payout and the machine's _bonusGameWinnings are added together.
		this._coinsWon += this._model._currentSpinResultSummary._totalPayout + this._slotMachine._bonusGameWinnings;
		this.CheckHighestAndLowestBankBalance((double)CreditBalance.instanceTotalCredits._actualCredits);
		this.UpdateText();
		// The run ends once the view's credits drop below the current bet, in any bankroll mode
		// including Off.
		if ((double)Brain.instance._credits._view._actualCredits < SlotMachine.instance._model._currentBetAmount)
		{
			this.CompleteRun();
		}
	}

	public void CompleteRun()
	{
		UnityEngine.Debug.Log("DebugGameplayTracker.CompleteRun");
		this.ButtonPressed(0);
		if (this.OnRunComplete != null)
		{
			this.OnRunComplete();
		}
		// Dropping the stats makes StatsRun false and switches UpdateText back to the plain
		// counters until Reset creates new ones.
		this._bankrollStats = null;
	}

	private void OnQuestEnd(Quest quest)
	{
		// Quests with no type and quests that ended incomplete change nothing.
		if (quest == null || quest._type == Quest.Type.None)
		{
			return;
		}
		if (quest.IsComplete())
		{
			this._questRewards += quest.GetCoinWinnings();
			if (this._bankrollStats != null)
			{
				this._bankrollStats.AddQuestWinnings(quest.GetCoinWinnings());
			}
			this.CheckHighestAndLowestBankBalance((double)CreditBalance.instanceTotalCredits._actualCredits);
			this.UpdateText();
			if (this._bankroll == DebugGameplayTracker.BankrollType.QuestComplete)
			{
				// CompleteRun calls ButtonPressed(0) again; both calls reset the mode to Off.
				this.ButtonPressed(0);
				this.CompleteRun();
			}
		}
	}

	public void AddBonusGameWin(double winnings)
	{
		this._bonusWinnings += winnings;
		if (this._bankrollStats != null)
		{
			this._bankrollStats.AddBonusWinnings(winnings);
		}
	}

	private void UpdateText()
	{
		if (this._bankrollStats != null)
		{
			this._outputText.text = this._bankrollStats.GetGameOutput();
		}
		else
		{
			string str = string.Format("Paid Spins: {0}", this._paidSpinCount);
			str += string.Format("\nFree or Special Spins: {0}", this._freeSpinCount);
			str += string.Format("\nCoins Won: {0:N0}", this._coinsWon);
			str += string.Format("\nCoins From Bonus: {0:N0}", this._bonusWinnings);
			str += string.Format("\nCoins From Quests: {0:N0}", this._questRewards);
			str += string.Format("\nHighest Bank Balance: {0:N0}", this._highestBankBalance);
			str += string.Format("\nLowest Bank Balance: {0:N0}", this._lowestBankBalance);
			this._outputText.text = str;
		}
	}

	private void CheckHighestAndLowestBankBalance(double newBalance)
	{
		// The range is also passed to the stats object so its output matches these counters.
		this._highestBankBalance = Math.Max(this._highestBankBalance, newBalance);
		this._lowestBankBalance = Math.Min(this._lowestBankBalance, newBalance);
		if (this._bankrollStats != null)
		{
			this._bankrollStats.UpdateBalanceRange(this._lowestBankBalance, this._highestBankBalance);
		}
	}

	public void LogStats()
	{
		UnityEngine.Debug.Log(this._bankrollStats.GetShortOutput());
	}
}
