/*
 * Plays a sound after the reels stop when the CustomPaylineRewards mechanic fired this spin, and
 * holds the blocking step for two seconds. Awake looks up the mechanic and adds the coroutine to
 * the slot machine's blocking list; OnDestroy removes it.
 */
using System.Collections;
using UnityEngine;

public class CustomPaylineRewardsSounds : MonoBehaviour {
    public FCSoundClip _sound;
    private CustomPaylineRewards _customPaylineRewards;
    private SlotMachine _slotMachine;

    private void Awake() {
        _slotMachine = SlotMachine.instance;

        _customPaylineRewards = _slotMachine._model.GetCustomMechanics<CustomPaylineRewards>();
        if (_customPaylineRewards == null) {
            ZENLANIX.Debug.LogError("CustomPaylineRewards mechanics not found.");
        }

        _slotMachine.OnReelsStopBlocking.Add(OnReelsStopBlocking);
    }

    private void OnDestroy() {
        _slotMachine.OnReelsStopBlocking.Remove(OnReelsStopBlocking);
    }

    private IEnumerator OnReelsStopBlocking() {
        // Without the mechanic the step ends at once.
        if (_customPaylineRewards == null) { yield break; }

        // Needs both a clip and a trigger; otherwise there is no sound and no wait.
        if (_sound._audioClip != null && _customPaylineRewards._triggered) {
            AudioPlayer.instance.PlaySoundEffect(_sound, 0.5f, 1f);
            yield return new WaitForSeconds(2f);
        }
    }
}
