/*
 * Plays a transition sound when a spin awards bonus plays, and answers false to the bonus-win
 * accent query. When a SlotMachineFlow exists, Init listens for the custom flow event named
 * bonusgame; otherwise it listens for the end of spin result calculation. It records which one in
 * _useNewFlow so Unload removes the same handler.
 */
using UnityEngine;
using System.Collections.Generic;

public class CustomBonusSounds : CustomMechanicsView
{
	private const string FLOW_EVENT_NAME = "bonusgame";

	public FCSoundClip _toBonusGame;
	public float _delay = 0.5f;

	private bool _useNewFlow;

 	public SlotMachine _slotMachine { get; set; }
	public SlotMachineModel _model { get; set; }

	protected override void Init()
	{
		_slotMachine = SlotMachine.instance;
		_model = _slotMachine._model;

		_slotMachine.ShouldPlayBonusGameWinAccent += ShouldPlayBonusGameWinAccent;
		if (Core.Exists<SlotMachineFlow>())
		{
			_useNewFlow = true;
			_slotMachine.OnCustomFlowEvent += OnCustomFlowEvent;
		}
		else
		{
			_slotMachine.OnAfterSpinResultCalculation += OnAfterSpinResultCalculation;
		}
	}

	protected override void Unload()
	{
		_slotMachine.ShouldPlayBonusGameWinAccent -= ShouldPlayBonusGameWinAccent;
		if (_useNewFlow)
		{
			_slotMachine.OnCustomFlowEvent -= OnCustomFlowEvent;
		}
		else
		{
			_slotMachine.OnAfterSpinResultCalculation -= OnAfterSpinResultCalculation;
		}
	}

	bool ShouldPlayBonusGameWinAccent()
	{
		return false;
	}

	private void OnCustomFlowEvent(EventFlow.Arg flowEvent)
	{
		if (flowEvent._name == FLOW_EVENT_NAME)
		{
			// Flow events carry no summary, so the model's current spin summary is used instead.
			PlaySounds(_model._currentSpinResultSummary);
		}
	}

	private void OnAfterSpinResultCalculation(List<PaylineResult> results, SpinResultSummary summary)
	{
		PlaySounds(summary);
	}

	private void PlaySounds(SpinResultSummary summary)
	{
		// Any non-zero play count, negative included, plays the clip after _delay seconds.
		if (summary._minigamePlays != 0)
		{
			AudioPlayer.instance.PlaySoundEffect(_toBonusGame, _delay, 1f, null, null, 0f, 1f, 0f, null, AudioPlayer.SoundGroup.Important, 0f, false);
		}
	}
}
