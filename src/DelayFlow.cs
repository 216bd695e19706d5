/*
 * Pauses the flow for a configured number of seconds once all reels have stopped.
 */
using System.Collections;
using UnityEngine;
using Sirenix.OdinInspector;

// Delay specifically when all reels have stopped
public class DelayFlow: FlowMechanics {

    [System.Serializable]
    public class Settings {
        public float _delay = 0.25f;
    }

    public Settings _settings = new Settings();

    public override bool ShouldRun() {
        // A delay of zero or less skips the step, so the default 0.25 s is the only pause unless
        // changed.
        return _settings._delay > 0;
    }

	public override IEnumerator ReelsHaveStopped() {
		yield return new WaitForSeconds(_settings._delay);
	}
}
