/*
 * Plays or stops a set of particle systems, after a configurable delay, when this object is
 * enabled or disabled.
 */
using UnityEngine;
using System.Collections;

public class PlayParticleOnEnable : MonoBehaviour {

    [SerializeField]
    private bool _playOnEnable = true;
    [SerializeField]
    private bool _stopOnDisable = true;
    [SerializeField]
    private float _playOnEnableDelay;
    [SerializeField]
    private float _stopOnDisableDelay;
    [SerializeField]
    private ParticleSystem[] _particleSystems = new ParticleSystem[0];

    private void OnEnable() {
        if (_playOnEnable) {
            // The coroutine runs on SlotMachine.instance because Unity cannot start a coroutine on
            // a disabled object and stops this object's coroutines when it is disabled. Null
            // entries in the array are skipped.
            SlotMachine.instance.StartCoroutine(SetSystemsEnabled(true, _playOnEnableDelay));
        }
    }

    private void OnDisable() {
        if (_stopOnDisable) {
            SlotMachine.instance.StartCoroutine(SetSystemsEnabled(false, _stopOnDisableDelay));
        }
    }

    private IEnumerator SetSystemsEnabled(bool enable, float delay) {
        yield return new WaitForSeconds(delay);
        for (int i = 0; i < _particleSystems.Length; i++) {
            if (_particleSystems[i] != null) {
                if (enable) {
                    _particleSystems[i].Play();
                }
                else {
                    _particleSystems[i].Stop();
                }
            }
        }
    }

}
