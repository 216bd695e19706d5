/*
 * Supplies an optional ante to the model's ante check. While ante is on, it returns
 * _betMultiplierForAnte times the bet (for example, 1.5 on a bet of 100 gives 150); otherwise it
 * returns 0.
 */
using UnityEngine;

public class CustomBetAnte : CustomMechanics
{
	public float _betMultiplierForAnte = 1f;
	public bool _usingAnte { get; private set; }

	protected override void Init()
	{
		base.Init();
		_model.CheckMechanicAnte += AddAnte;
	}

	public override void Unload()
	{
		base.Unload();
		_model.CheckMechanicAnte -= AddAnte;
	}

	double AddAnte(double betAmount)
	{
		// Any running simulator switches ante on. It stays on until SetAnteStatus(false) is
		// called.
		if (SlotMachine.instance._simulatorAnyRunning)
		{
			SetAnteStatus(true);
		}

		if (_usingAnte)
		{
			return _betMultiplierForAnte * betAmount;
		}
		else
		{
			return 0d;	
		}

	}

	public void SetAnteStatus(bool active)
	{
		_usingAnte = active;
	}
}
