/*
 * Keeps an ordered list of spins and a cursor over it, including walks through chained spins.
 * NextSpin either takes the spin at _idx and advances _idx, or steps along the current spin's
 * _nextSpin chain. For example, with A chained to A2 and then B, three calls give A, A2 and B
 * while _idx goes 1, 1, 2. SetSpinDebugData stamps each spin with its list index and its place in
 * the chain.
 */
using System.Collections.Generic;
using FC;
using JsonFx.Json;
using UnityEngine;

public class ServerSpinSet
{
	public ServerSpinsManager.ServerSpinsType _type;

	public SlotMachineThemeConfig _themeConfig;
	
	public List<ServerSpin> _spins { get; private set; }

	public int _idx { get; private set; }

	public int _sequenceIdx { get; private set; }

	public ServerSpin _spin { get; private set; }

	public int _cnt { get; private set; }

	public ServerSpinSet(PersistedData pd, string themeId, ServerSpinsManager.ServerSpinsType type)
	{
		_type = type;
	}

	public void SetSpins(List<ServerSpin> spins)
	{
		if (spins != null)
		{
			_spins = spins;
			_cnt = _spins.Count;
			if (_type == ServerSpinsManager.ServerSpinsType.LocalFile)
			{
				HelperMethods.Shuffle(_spins);
			}
		}
	}

	public bool InSpinSequence()
	{
		if (_spin == null || _spin._nextSpin == null)
		{
			return false;
		}
		return true;
	}

	public bool IsFtueSpin()
	{
		return _spin != null && _spin._isFtue;
	}
	
	public void NextSpin(bool forcePaid)
	{
		if (forcePaid || !InSpinSequence())
		{
			SetSpinFromIndex();
			_idx++;
		}
		else
		{
			_spin = _spin._nextSpin;
			_sequenceIdx++;
			// _idx already points past the chain's head, so the -1 stamps the head's index on this
			// spin.
			SetSpinDebugData(-1);
		}
	}

	public void SetIndex(int idx)
	{
		_idx = idx;
		// Clearing _spin ends any sequence, so the next NextSpin loads from the new index.
		_spin = null;
	}

	private void SetSpinFromIndex()
	{
		_spin = _spins[_idx];
		_sequenceIdx = 0;
		SetSpinDebugData();
	}

	public ServerSpin GetSpinAtIndex(int index)
	{
		return _spins[index];
	}

	public ServerSpin GetNextSpin()
	{
		if (AvailableSpins() > 0)
		{
			return GetSpinAtIndex(_idx);
		}
		return null;
	}

	public int FindSpin(ServerSpin.SpecialSpinTag specialSpinTag)
	{
		for (int i = _idx; i < _spins.Count; i++)
		{
			if (_spins[i]._specialSpinTag == specialSpinTag)
			{
				return i;
			}
		}
		return -1;
	}

	private void SetSpinDebugData(int mod = 0)
	{
		_spin._idx = _idx + mod;
		_spin._sequenceIdx = _sequenceIdx;
	}

	public override string ToString()
	{
		return "idx=" + _spin._idx + "-" + _spin._sequenceIdx + " spin=" + _spin + ", cnt=" + _cnt;
	}

	public int AvailableSpins()
	{
		return _cnt - _idx;
	}

	public void AddDebugSpin(ServerSpin spin)
	{
		_spins.Add(spin);
		_cnt++;
		// This points the cursor at the appended spin, so the next NextSpin returns it.
		_idx = _cnt - 1;
	}

	public void InsertSpin(ServerSpin spin)
	{
		// The spin becomes current at once, since NextSpin(true) reads index _idx and advances
		// past it.
		_spins.Insert(_idx, spin);
		_cnt++;
		NextSpin(true);
	}
}
