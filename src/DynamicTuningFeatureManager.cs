/*
 * Parses the server's feature-tuning text into DynamicTuningFeature rules and arms them at session
 * start or after a purchase. Armed rules are kept in the persisted dtfs map, keyed by user type
 * name. The constructor puts GotSpin in slot 0 of DynamicTuningManager's per-spin hook array, so
 * DynamicTuningManager.instance must exist before this constructor runs. Scatter wins and bonus
 * games call GotFeature to advance each rule.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using ZENLANIX;
using ZENLANIX.DataManagement;

public class DynamicTuningFeatureManager
{
	//
	//  members
	//
	
	public List<DynamicTuningFeature> _tuning;
	public Brain _brain;

	public static DynamicTuningFeatureManager instance;

	//
	//  constructors
	//

	public DynamicTuningFeatureManager(Brain brain)
	{
		instance = this;

		_brain = brain;

		DynamicTuningManager.instance._onSlotMachineSpin[0] = new Func<SlotMachineModel.SpinType, int, bool>(GotSpin);
		_brain._slotMachineModel._onSlotMachineWinScatter += GotFeature;
		_brain._slotMachineModel._onBonusGamePlayed += GotFeature;

		// listen to server data updates
		TuningDataManager.instance.AddOnGotTuningDataCallback(GotTuningDataCb);
	}

	//
	//  tuning data methods
	//

	private void GotTuningDataCb(TuningData data)
	{
		if (data._dtf.IsEmpty())
		{
			return;
		}

		_tuning = new List<DynamicTuningFeature>();
		int lineNum = -1;
		
		// Each match is one rule, such as "Churn: 3, 7, 500000, 10-20, 30-40". The repeated final
		// group keeps every capture, so groups 6 and 7 hold one start and one end capture per
		// range.
		foreach (Match line in Regex.Matches(data._dtf
			, @"(.+?): (\d+)\s*,\s*(\d+)\s*,\s*(\d+)(\s*,\s*(\d+)\s*-\s*(\d+))+"
			, RegexOptions.None
		))
		{
			lineNum++;

			if (line.Groups.Count <= 6)
			{
				Debug.LogWarning("DynamicTuningFeatureManager: error parsing tuning data.");
				continue;
			}
			
			try
			{
				// Enum parsing ignores case. An unknown name or a number too large to parse throws
				// here, is logged, and drops only that one rule.
				DynamicTuningFeature dt = new DynamicTuningFeature
				(
					name: line.Groups[1].Value, 
					day1: line.Groups[2].Value, 
					day2: line.Groups[3].Value, 
					coinBankMax: line.Groups[4].Value, 
					spinGroupsCnt: line.Groups[6].Captures.Count,
					startSpins: line.Groups[6].Captures, 
					endSpins: line.Groups[7].Captures
				);

				_tuning.Add(dt);
			}
			catch (Exception e)
			{
				Debug.LogError("DynamicTuningFeatureManager: failed parsing tuning data, line=" + lineNum + ": " + e);
			}
		}

		int cnt = _tuning.Count;
		
		Debug.Log("DynamicTuningFeatureManager.ParsedTuning: got " + cnt + " tunings.");
		
		if (cnt == 0)
		{
			// no tuning set
			_tuning = null;
		}

		data._dtf = null;

		OnSessionStart();
	}

	private void OnSessionStart()
	{
		if (_tuning == null)
		{
			return;
		}

		var persistedData = DataPersister.instance._data;

		if (persistedData.dtfs == null)
		{
			persistedData.dtfs = new Dictionary<string, DynamicTuningFeature>();
		}

		// Rules that were not newly armed go into tuningMap by type, and a later rule of the same
		// type overwrites an earlier one.
		var tuningMap = new Dictionary<DynamicTuningFeature.UserType, DynamicTuningFeature>(_tuning.Count);
		bool gotNewTuning = false;

		for (int i = 0, cnt = _tuning.Count; i < cnt; i++)
		{
			var tuning = _tuning[i];

			if (tuning.TryTurnOn())
			{
				Debug.Log("DynamicTuningFeatureManager.OnSessionStart: enabled tuning. " + tuning.ToString());
				persistedData.dtfs[tuning._userType.ToString()] = tuning;
				gotNewTuning = true;
			}
			else
			{
				tuningMap[tuning._userType] = tuning;
			}
		}

		if (gotNewTuning)
		{
			// Records the bonus date, so daysSinceBonus counts from this session in later
			// sessions.
			persistedData.dtfLtb = persistedData.lpd;
		}

		foreach (string key in persistedData.dtfs.Keys)
		{
			var persistedTuning = persistedData.dtfs[key];

			DynamicTuningFeature remoteTuning;

			// A persisted rule that is still on passes its countdown and range index to this
			// session's rule of the same type, so progress survives the freshly parsed objects.
			if (persistedTuning._on && tuningMap.TryGetValue(persistedTuning._userType, out remoteTuning))
			{
				// replacing tuning
				remoteTuning._on = true;
				remoteTuning._nextSpinRangeIdx = persistedTuning._nextSpinRangeIdx;
				remoteTuning._spinsUntilFeature = persistedTuning._spinsUntilFeature;
			}
		}

		foreach (var tuningPair in tuningMap)
		{
			var userType = tuningPair.Key;
			var remoteTuning = tuningPair.Value;

			if (remoteTuning._on)
			{
				persistedData.dtfs[userType.ToString()] = remoteTuning;
				Debug.Log("DynamicTuningFeatureManager.OnSessionStart: restored tuning. " + remoteTuning.ToString());
			}
		}

		// Iterates over a copy of the keys, because removing entries from a Dictionary while
		// enumerating it throws.
		foreach (string key in new List<string>(persistedData.dtfs.Keys))
		{
			if (!persistedData.dtfs[key]._on)
			{
				persistedData.dtfs.Remove(key);
			}
		}
	}

	public void GotPurchase() 
	{
		if (_tuning == null)
		{
			return;
		}

		var persistedData = DataPersister.instance._data;
		
		if (persistedData.dtfs == null)
		{
			persistedData.dtfs = new Dictionary<string, DynamicTuningFeature>();
		}
		
		for (int i = 0, cnt = _tuning.Count; i < cnt; i++)
		{
			var tuning = _tuning[i];

			if (tuning.TryTurnOnPurchaseTuning())
			{
				Debug.Log("DynamicTuningFeatureManager.GotPurchase: enabled tuning. " + tuning.ToString());
				persistedData.dtfs[tuning._userType.ToString()] = tuning;
			}
		}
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

	private DynamicTuningFeature GetNewDynamicTuning() 
	{
		DynamicTuningFeature tuning = null;

		if (_tuning != null)
		{
			if (ShouldApplyDynamicTuning())
			{
				for (int i = 0, cnt = _tuning.Count; i < cnt; i++)
				{
					// Every rule's GotSpin runs, so every countdown decrements. If several rules
					// reach zero, the last one in list order is returned.
					if (_tuning[i].GotSpin())
					{
						tuning = _tuning[i];
					}
				}
			}
		}

		return tuning;
	}
	
	/// <summary>
	/// Returning true tells DynamicTuningManager.GotSpin to skip its remaining hooks and its own
	/// odds tuning for this spin.
	/// </summary>
	private bool GotSpin(SlotMachineModel.SpinType spinType, int spins) 
	{
		if (spinType != SlotMachineModel.SpinType.Paid)
			return false;
		
		DynamicTuningFeature newDT = GetNewDynamicTuning();
		
		if(newDT != null)
		{
			string message = "DynamicTuningFeature: Triggering! " + newDT.ToString();
			if (SlotMachine.instance._simulatorSkipLogs == false)
				Debug.Log(message);
			newDT.Activate();
		} 
		
		return (newDT != null);
	}
	
	private void GotFeature(int cnt) 
	{
		if (_tuning == null)
		{
			return;
		}

		var persistedData = DataPersister.instance._data;
		
		if (persistedData.dtfs == null)
		{
			persistedData.dtfs = new Dictionary<string, DynamicTuningFeature>();
		}

		Debug.Log("DynamicTuningFeature.GotFeature");

		for (int i = 0, cnt2 = _tuning.Count; i < cnt2; i++)
		{
			var tuning = _tuning[i];

			if (tuning != null)
			{
				// A rule whose ranges are exhausted turns off and is removed from the persisted
				// map, while a rule that is still on keeps its entry.
				if (!tuning.GotFeature() && persistedData.dtfs.ContainsKey(tuning._userType.ToString())) 
				{
					persistedData.dtfs.Remove(tuning._userType.ToString());
				}
			}
		}
	}

	//
	//  methods called by other parts of the system
	//
	
	public void ConsumeAllTriggers() 
	{
		foreach (var tuning in _tuning)
		{
			// int.MaxValue is beyond any range count, so the GotFeature call turns each active
			// rule off.
			tuning._nextSpinRangeIdx = int.MaxValue;
			tuning.GotFeature();
		}
	}

	public void AdvanceLastPlayedDate(int numDays)
	{
		// Moves lpd back by numDays and sets dtfLtb to the same value, so daysSinceBonus computes
		// as 0 right afterwards.
		DataPersister.instance._data.lpd = DataPersister.instance._data.lpd.AddDays(-1 * numDays);
		DataPersister.instance._data.dtfLtb = DataPersister.instance._data.lpd;
	}

	public void SetImmediateTrigger()
	{
		foreach (var tuning in _tuning)
		{
			// A countdown of 1 makes the next paid spin reach zero for every rule that is already
			// on.
			tuning._spinsUntilFeature = 1;
		}
	}
}
