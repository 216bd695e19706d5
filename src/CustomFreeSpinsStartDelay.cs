using UnityEngine;
using System.Collections;

/// <summary>
/// Custom free spins start delay class. When added to a slotmachine, this allows adding extra delay for animations when re-triggering free spins.
/// </summary>
public class CustomFreeSpinsStartDelay : MonoBehaviour 
{
	/// <summary>
	/// The amount of delay to wait for animations.
	/// </summary>
	public float _delay = 1.0f;

	/// <summary>
	/// The amount of extra delay to wait after the free spins header has dissappeared.
	/// </summary>
	public float _extraDelay;

	/// <summary>
	/// Whether we need to show paylines before blocking or not.
	/// </summary>
	public bool _showPaylinesBeforeBlocking;

	SlotMachine _slotMachine;

	SlotMachineModel _model;

	void Awake()
	{
		// Read in Awake, so SlotMachine.instance must already exist when this component wakes.
		_slotMachine = SlotMachine.instance;
		_model = _slotMachine._model;

		// Only one blocking hook is registered; OnDestroy picks the same one by this flag, so it
		// must not change at runtime.
		if (_showPaylinesBeforeBlocking)
		{
			_slotMachine.OnAfterShowPaylineResultsBlocking.Add(OnAfterShowPaylineResultsBlocking);
		}
		else
		{
			_slotMachine.OnStartFreeSpinsBlocking.Add(OnStartFreeSpinsBlocking);
		}
		_slotMachine.OnReelsStopped += OnReelsStopped;
	}

	void OnDestroy()
	{
		if (_showPaylinesBeforeBlocking)
		{
			_slotMachine.OnAfterShowPaylineResultsBlocking.Remove(OnAfterShowPaylineResultsBlocking);
		}
		else
		{
			_slotMachine.OnStartFreeSpinsBlocking.Remove(OnStartFreeSpinsBlocking);
		}
		_slotMachine.OnReelsStopped -= OnReelsStopped;
	}

	IEnumerator OnAfterShowPaylineResultsBlocking()
	{
		// Fires only on the first award of free spins (previous count zero, now above zero), not
		// on a re-trigger during free spins.
		if (_model._isFreeSpinningOrWonFreeSpins && _slotMachine._prevNumFreeSpins == 0 && _model._numFreeSpins > 0)
		{
			_slotMachine._freeSpinsDelay = _extraDelay;
			yield return new WaitForSeconds(_delay);
		}
	}

	IEnumerator OnStartFreeSpinsBlocking(int numFreeSpins)
	{
		_slotMachine._freeSpinsDelay = _extraDelay;
		yield return new WaitForSeconds(_delay);
	}

	void OnReelsStopped()
	{
		// Clears the extra delay so it applies only to the spin that set it.
		_slotMachine._freeSpinsDelay = 0f;
	}
}
