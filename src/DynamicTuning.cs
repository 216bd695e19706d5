/*
 * Holds one odds-nudge rule. IsValid gates it by respin count, an optional bet range and a random
 * roll, and Activate passes its influence direction, respin count and segment name to the symbol
 * collection model's ForceOdds.
 */
using UnityEngine;
using ZENLANIX.DataManagement;

public class DynamicTuning
{
	
	public DynamicTuning() {}
	
	public bool IsValid(double betAmount)
	{
		if (_numRespins <= 0) return false;
		if (_minBet > 0 && betAmount < _minBet) return false;
		if (_maxBet > 0 && betAmount > _maxBet) return false;
		
		// The roll is scaled to thousandths, and the rule triggers only when that fraction is at
		// or below _percentChanceToTrigger, so the field holds a 0 to 1 fraction rather than a
		// percent.
		float chanceToTrigger = Brain.instance._secureRnd.Range(1, 1000) / 1000f;
		if (chanceToTrigger > _percentChanceToTrigger)
			return false;
		
		return true;
	}
	
	public void Activate() 
	{
		SymbolCollectionManagerModel symbolCollectionManagerModel = Brain.instance._slotMachineModel._symbolCollectionManagerModel;
		symbolCollectionManagerModel.ForceOdds(_positiveInfluence, _numRespins, _segmentName);
	}
	
	public string 	_segmentName;
	public float 	_percentChanceToTrigger;
	public bool 	_positiveInfluence;
	public int 		_numRespins;
	public float 	_minBet;
	public float 	_maxBet;
	
	
	public override string ToString()
	{
		return string.Format("Segment name: {0}, Percent chance: {1}, Positive? {2}, Num respins: {3}, Valid Bet Range: {4}-{5}", _segmentName, _percentChanceToTrigger, _positiveInfluence, _numRespins, _minBet, _maxBet);
	}
}
