/*
 * Forwards each event name passed to RegisterEvent to any subscribers of OnEventReceived, and does
 * nothing when none are subscribed.
 */
using UnityEngine;
using System;

public class AnimationEventsListener : MonoBehaviour {		
	public Action<string> OnEventReceived = null;

	public void RegisterEvent(string name) {
	    if (OnEventReceived!=null) {
	        OnEventReceived(name);
	    }		
	}
}
