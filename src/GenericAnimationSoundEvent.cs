using UnityEngine;

/// <summary>
/// Helper class for sound events on animations, attached to the animation object
/// </summary>
public class GenericAnimationSoundEvent: MonoBehaviour {
	public AnimationEventsListener _eventListener;
	public FCSoundClip _sound;
	public bool _dontPlaySound = false;
	public string _eventName = "PlaySound";
	
	public AudioSource _soundSource { get; private set; }

	void Awake() {
		if (_eventListener != null)
			_eventListener.OnEventReceived += HandleEvent;
	}
	
	public void HandleEvent(string s) {
		if (s == _eventName && !_dontPlaySound && FCSoundClip.IsValid(_sound))
			AudioPlayer.instance.PlaySoundEffect(_sound, 0f, 1f, source => _soundSource = source);
	}
}
