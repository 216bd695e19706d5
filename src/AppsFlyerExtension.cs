/*
 * Wraps AppsFlyer rich events: an event gets a name, collects string arguments through Add, and
 * Send logs the name and passes the dictionary to AppsFlyer.trackRichEvent.
 */
using System.Collections.Generic;
using UnityEngine;
using ZENLANIX;
using Debug = ZENLANIX.Debug;

public class AppsFlyerExtension {

    public class AppsFlyerTrackingEvent {

        string _eventName;
        Dictionary<string, string> _args;

        public AppsFlyerTrackingEvent(string eventName) {
            _eventName = eventName;
            _args = new Dictionary<string, string>();
        }

        public void Add(string key, string value) {
            // Pairs failing IsNotEmpty on key or value are skipped silently; a repeated key makes
            // Dictionary.Add throw.
            if (key.IsNotEmpty() && value.IsNotEmpty()) {
                _args.Add(key, value);
            }
        }

        public void Send() {
            if (_args == null) {
                _args = new Dictionary<string, string>();
            }
            // An event with no arguments is sent without the success flag.
            if (_args.Count > 0) {
                _args.Add("success", "true");
            }
            Debug.Log("AppsFlyerTrackingEvent.Send: " + _eventName);
            AppsFlyer.trackRichEvent(_eventName, _args);
        }
    }

}
