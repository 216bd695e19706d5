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
	}
	
	public void HandleEvent(string s) {
	}
}
