/*
 * On each paid spin, first lets the hooks in _onSlotMachineSpin claim the spin, then picks at most
 * one DynamicTuning and activates it. The first server rule that passes IsValid is chosen first.
 * If none passes, a client-side FTUE forced-win rule is used while the player is new and low on
 * coins. Failing that, a payer-protection rule built from the _pp values applies after a recent
 * purchase. The static _tuning survives instance recreation, and the constructor reapplies it.
 */
using ZENLANIX.DataManagement;
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using ZENLANIX;

//This class will be responsible for applying server-side dynamic tuning during the game on a per-spin basis.
//It interacts with the server and client-side calculators in order to ensure a nudge to the odds.
public class DynamicTuningManager
{
	//
	//  members
	//
	
	public static DynamicTuning[] _tuning; //This set of tuning is used across all sessions
	public static DynamicTuningManager instance;
	
	/// <summary>
	/// Two hook slots, and slot 0 is filled by DynamicTuningFeatureManager.
	/// </summary>
	public Func<SlotMachineModel.SpinType, int, bool>[] _onSlotMachineSpin = new Func<SlotMachineModel.SpinType, int, bool>[2];

	private Brain _brain;

	public int _spinsSincePurchase = 0;
	
	//
	//  constructors
	//


	
	public DynamicTuningManager(Brain brain)
	{
		instance = this;
		
		_brain = brain;
		
		// for FTUE spins
		_hardcodedFtueForcedWinTuning = new DynamicTuning
		{
			_positiveInfluence = true,
			_segmentName = "hardcoded_ftue",
			_numRespins = 10,
		};

		_brain._slotMachineModel._onSlotMachineSpin += GotSpin;

		// A _tuning array set before this instance existed is reapplied; otherwise an empty array
		// is assigned so later loops see zero rules.
		if (_tuning != null)
		{
			GotTuningData(_tuning);

		}
		else
		{
			_tuning = new DynamicTuning[0];
		}

		// listen to server data updates
		TuningDataManager.instance.AddOnGotTuningDataCallback(GotTuningDataCb);
	}

	public float _timeSinceSessionStart
	{
		get { return UnityEngine.Time.time; }
	}

	//
	//  tuning data methods
	//

	private void GotTuningDataCb(TuningData data)
	{
		// An empty _pp list is set to null, because GetNewDynamicTuning treats any non-null _pp as
		// enabled and indexes into it.
		if (data._pp != null && data._pp.Count == 0) 
		{
			data._pp = null;
		}
	}

	//	Used on app start to determine whether
	//	we've gotten server dynamic tuning
	public void GotTuningData(DynamicTuning[] dynamicTuning) 
	{
		int cnt = dynamicTuning == null ? 0 : dynamicTuning.Length;
		if (cnt > 0)
			Debug.Log (string.Format ("DynamicTuning: GotDynamicTuning! ({0})", cnt));
		_tuning = dynamicTuning;

		// Hardcoded FTUE wins are allowed only while the persisted spin count is 100 or less and
		// the server sends the FTUE_FWs flag. This is evaluated only when GotTuningData runs.
		_useHardcodedFtueForcedWins = (
			DataPersister.instance._data.numSpins <= 100 
			&& TuningDataManager._data.HasFlag("FTUE_FWs")
		);
	}
	
	//
	//  methods
	//
	
	public static bool ShouldApplyDynamicTuning() 
	{
		return (!SlotMachine.instance._model._isFreeSpinningOrWonFreeSpins
			&& !SlotMachine.instance.IsSpecialSpinning() 
			&& !ServerSpinsManager.InFtueSpins
		);
	}

	private DynamicTuning _hardcodedFtueForcedWinTuning;
	private DynamicTuning _payerProtectionDt;
	private bool _useHardcodedFtueForcedWins;
	private bool _hardcodedFtueForcedWinsActive;

	private DynamicTuning GetNewDynamicTuning() 
	{
		if (ShouldApplyDynamicTuning())
		{
			if (_tuning != null)
			{
				double betAmount = _brain._slotMachineModel.GetBetAmount(false);
				for (int i = 0, cnt = _tuning.Length; i < cnt; i++)
				{
					// Returns on the first rule that passes IsValid, so array order sets priority,
					// and later rules get no random roll on this spin.
					if (_tuning[i].IsValid(betAmount))
					{
						return _tuning[i];
					}
				}
			}

			// client-side hardcoded ftue forced wins
			if (_useHardcodedFtueForcedWins)
			{
				var persistedData = DataPersister.instance._data;

				// This works as a latch. It turns on below 200,000 coins with an XP level under 5
				// and stays on until the bank exceeds 400,000. For example, 300,000 coins at level
				// 7 keeps whatever state the latch already had.
				if (persistedData.numCoins < 200000 
					&& persistedData.xpLevel < 5
				)
				{
					_hardcodedFtueForcedWinsActive = true;
				}

				if (_hardcodedFtueForcedWinsActive && persistedData.numCoins > 400000)
				{
					_hardcodedFtueForcedWinsActive = false;
				}

				if (_hardcodedFtueForcedWinsActive)
				{
					Debug.Log("DynamicTuningManager.GetNewDynamicTuning"
						+ ": applying _hardcodedFtueForcedWinTuning."
						+ " bank=" + persistedData.numCoins.ToString("N0")
						+ " spins=" + persistedData.numSpins
						+ " level=" + persistedData.xpLevel
					);

					return _hardcodedFtueForcedWinTuning;
				}
			}

			// _pp[0] is a spin window after the last purchase and _pp[1] is a multiple of the
			// purchased coin amount. For example, with 1,000,000 coins bought and _pp[1] at 0.5,
			// protection is enabled once the bank falls to 500,000 or less within the window.
			if (TuningDataManager._data._pp != null && _payerProtectionDt == null) 
			{
				var persistedData = DataPersister.instance._data;
				int spinsSincePurchase = persistedData.numSpins - persistedData.lastPurchaseSpinCnt;

				if (persistedData.lastPurchaseSpinCnt > 0 
					&& spinsSincePurchase < TuningDataManager._data._pp[0]
				)
				{
					double lowBankLimit = (double)(persistedData.lastPurchaseCoinAmt * TuningDataManager._data._pp[1]);

					if ((double)persistedData.numCoins <= lowBankLimit)
					{
						Debug.Log(string.Concat
						(
							"DynamicTuningManager.GetNewDynamicTuning",
							": enabling _payerProtectionDt."
							,
							" bank=",
							persistedData.numCoins.ToString("N0"),
							" lowBankLimit=",
							lowBankLimit.ToString("N0"),
							" spinsSincePurchase=",
							spinsSincePurchase,
							" spinsLimit=",
							TuningDataManager._data._pp[0].ToString("N0")
						));

						// _pp[2] becomes the trigger fraction and _pp[3] the respin count. This
						// first activation returns without rolling IsValid.
						_payerProtectionDt = new DynamicTuning
						{
							_numRespins = (int)(float)TuningDataManager._data._pp[3],
							_percentChanceToTrigger = TuningDataManager._data._pp[2],
							_positiveInfluence = true,
							_segmentName = "payer_protection",
						};

						return _payerProtectionDt;
					}
				}
			}
			
			// Protection lasts until the bank reaches lastPurchaseCoinAmt times _pp[4] or the spin
			// window ends. Until then, each spin rolls IsValid against _pp[2].
			if (_payerProtectionDt != null)
			{
				var persistedData = DataPersister.instance._data;
				double bankLimit = (double)(persistedData.lastPurchaseCoinAmt * TuningDataManager._data._pp[4]);
				int spinsSincePurchase = persistedData.numSpins - persistedData.lastPurchaseSpinCnt;

				if (persistedData.numCoins >= bankLimit
					|| spinsSincePurchase >= TuningDataManager._data._pp[0]
				)
				{
					Debug.Log(string.Concat
					(
						"DynamicTuningManager.GetNewDynamicTuning"
						, ": disabling _payerProtectionDt."
						, " bank="
						, persistedData.numCoins.ToString("N0")
						, " highBankLimit="
						, bankLimit.ToString("N0")
						, " spinsSincePurchase="
						, spinsSincePurchase
						, " spinsLimit="
						, TuningDataManager._data._pp[0].ToString("N0")
					));

					// Disabling applies no tuning on this spin, and a later spin may build the
					// rule again if the enable conditions hold.
					_payerProtectionDt = null;
				}
				else 
				{
					double betAmount = _brain._slotMachineModel.GetBetAmount(false);

					if (_payerProtectionDt.IsValid(betAmount)) 
					{
						Debug.Log(string.Concat
						(
							"DynamicTuningManager.GetNewDynamicTuning"
							, ": applying _payerProtectionDt."
							, " bank="
							, persistedData.numCoins.ToString("N0")
							, " highBankLimit="
							, bankLimit.ToString("N0")
							, " spinsSincePurchase="
							, spinsSincePurchase
							, " spinsLimit="
							, TuningDataManager._data._pp[0].ToString("N0")
						));

						return _payerProtectionDt;
					}
					else 
					{
						Debug.Log(string.Concat
						(
							"DynamicTuningManager.GetNewDynamicTuning"
							, ": enabled but failed random percent check _payerProtectionDt."
							, " bank="
							, persistedData.numCoins.ToString("N0")
							, " highBankLimit="
							, bankLimit.ToString("N0")
							, " spinsSincePurchase="
							, spinsSincePurchase
							, " spinsLimit="
							, TuningDataManager._data._pp[0].ToString("N0")
						));
					}
				}
			}
		}
		
		return null;
	}
	
	private void GotSpin(SlotMachineModel.SpinType spinType, int spins) 
	{
		if (spinType != SlotMachineModel.SpinType.Paid)
			return;
		
		for (int i = 0, cnt = _onSlotMachineSpin.Length; i < cnt; i++)
		{
			var checkSpin = _onSlotMachineSpin[i];
			
			if (checkSpin != null)
			{
				// Hooks run in slot order, and the first one that returns true ends handling,
				// skipping any later hooks and GetNewDynamicTuning.
				bool overrideSpin = checkSpin(spinType, spins);
				
				if (overrideSpin)
				{
					return;
				}
			}
		}
		
		DynamicTuning newDT = GetNewDynamicTuning();
		
		if (newDT != null)
		{
			string message = "Dynamic Tuning: Applying tuning: " + newDT.ToString();
			if (SlotMachine.instance._simulatorSkipLogs == false)
				Debug.Log(message);
			newDT.Activate();
		}
	}
	
	//
	//  spending methods
	//

	public float _usdSpentToday 
	{
		get {return IAPManager.instance._USDSpendToday;}
	}

	public float _usdSpentTotal
	{
		get 
		{
			// Sums each purchased SKU's USD price times its purchase count, and returns 0 when
			// there are no SKUs.
			PersistedData data = _brain._pd;
			
			if (data.purchasedSkus != null && data.purchasedSkus.Count > 0)
			{
				float total = 0;

				foreach (var item in data.purchasedSkus)
				{
					total += IAPManager.instance.GetUsdPriceForSku(item.Key) * item.Value;
				}

				return total;
			}
			
			return 0;
		}
	}
}
