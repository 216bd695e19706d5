using UnityEngine;

/// <summary>
/// Plays the slot machine's spin start sound when a spin starts. A flow that starts a spin of its
/// own (a respin chosen in a dialog) sets _skipStartSoundOnce to keep the next spin quiet.
/// </summary>
public class CustomSlotMachineButtonSound : MonoBehaviour
{
	public static bool _skipStartSoundOnce;

	public FCSoundClip _startSound;

	private SlotMachine _slotMachine;

	void Awake()
	{
		_slotMachine = SlotMachine.instance;
		_slotMachine.OnSpinStarted += OnSpinStarted;
	}

	void OnDestroy()
	{
		if (_slotMachine != null)
		{
			_slotMachine.OnSpinStarted -= OnSpinStarted;
		}
	}

	void OnSpinStarted()
	{
		if (_skipStartSoundOnce)
		{
			_skipStartSoundOnce = false;
			return;
		}
		AudioPlayer.instance.PlaySoundEffect(_startSound);
	}
}
