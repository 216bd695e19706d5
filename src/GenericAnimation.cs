using System;
using UnityEngine;
using ZENLANIX;

/// <summary>
/// Generic animation is used to play simple animations on the game screen
/// </summary>
public class GenericAnimation: MonoBehaviour
{
	public Action<string> OnComplete = null;
	public Action<string> OnEvent = null;
	
	public AnimationEventsListener _eventListener = null;
	public Animator _animator = null;
	public string _completedEventName = "Completed";
	public bool _destroyOnCompletion = true;
	
	/// <summary>
	/// Subscribed once here and never removed, so the listener keeps a reference to this object.
	/// </summary>
	void Awake() {
		if (_eventListener != null)
			_eventListener.OnEventReceived += HandleEvent;
	}
	
	public void Play() {
		if (_animator != null) _animator.enabled = true;
	}
	
	public void Stop() {
		if (_animator != null) _animator.enabled = false;
	}
	
	public void SkipToEnd() {
		if (_animator != null)
		{
			// Replays the current state at normalized time 1, jumping to its last frame.
			AnimatorStateInfo info = _animator.GetCurrentAnimatorStateInfo(0);
			_animator.Play(info.fullPathHash, -1, 1);
		}
	}
	
	public void HandleEvent(string eventName) {
		// The completion event is reported instead of destroying; only the "Destroy" event
		// self-destructs.
		if (eventName == _completedEventName) { // is it the last event?
			if (OnComplete != null)
				OnComplete(eventName);
		} else if (eventName == "Destroy" && _destroyOnCompletion)  // if it says destroy, self-destruct
			Destroy(gameObject);
		
		// Every event, including completion and destroy, is forwarded to OnEvent.
		if (OnEvent != null)
			OnEvent(eventName);
	}
}
