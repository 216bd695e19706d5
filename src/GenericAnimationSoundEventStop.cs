using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Helper to stop playing sounds of some animations on the main game screen. Usually used for animations that sit and loop on the game screen
/// Like coin baskets on the back of some themes.
/// </summary>
public class GenericAnimationSoundEventStop : MonoBehaviour
{
	private GenericAnimationSoundEvent _event;

	private IEnumerator Start()
	{
		// Going from one game to another game would crash this
		while (SlotMachine.instance == null) {
			yield return 1;
		}

		SlotMachine.instance.OnEarlyLoad += OnEnterSlotMachine;
		// Animation needs to mute with the wheel open
		DailyWheelWindow.OnWheelOpen += MuteSoundTemporarily;
		DailyWheelWindow.OnWheelClose += UnmuteSound;
		// Cache the event
		_event = GetComponent<GenericAnimationSoundEvent>();
	}

	private void OnEnterSlotMachine()
	{
		if (_event != null && _event._soundSource != null)
		{
			AudioPlayer.instance.FadeAudioSource (_event._soundSource, 0.2f, 0f, 0f, false, true, false);
		}
	}

	private void MuteSoundTemporarily()
	{
		// The object cast skips Unity's destroyed-object check, so the flag is still set on a
		// destroyed but referenced component.
		if ((object)_event != null)
		{
			_event._dontPlaySound = true;
		}
		
		if (_event != null && _event._soundSource != null)
		{
			AudioPlayer.instance.FadeAudioSource (_event._soundSource, 0.2f, 0f, 0f, false, true, false);
		}
	}

	private void UnmuteSound()
	{
		if ((object)_event != null)
		{
			_event._dontPlaySound = false;
		}
	}
}
