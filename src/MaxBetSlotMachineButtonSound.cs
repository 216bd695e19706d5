using UnityEngine;

/// <summary>
/// Plays the max bet sound in the Important sound group when max bet is selected.
/// </summary>
public class MaxBetSlotMachineButtonSound : MonoBehaviour {
    public FCSoundClip _sound;

    private SlotMachine _sm;

	/// <summary>
	/// The subscription is made in Awake, so SlotMachine.instance must already exist at that time.
	/// </summary>
	void Awake () {
	    _sm = SlotMachine.instance;
	    _sm.OnMaxBet += OnMaxBet;

	}

    void OnMaxBet() {
        AudioPlayer.instance.PlaySoundEffect(_sound, 0, 1, null, null, 0, 1, 0, null, AudioPlayer.SoundGroup.Important, 0f, false);
    }
}
