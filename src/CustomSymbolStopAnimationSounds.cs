/*
 * Plays a landing sound each time a reel listed in the model's _fullReels stops. The first such
 * reel in a spin plays _symbolLand1 and later ones play _symbolLand2. After a quick stop, either
 * sound plays only if the mechanic has triggered.
 */
using UnityEngine;

public class CustomSymbolStopAnimationSounds : MonoBehaviour {
    public FCSoundClip _symbolLand1 = null;
    public FCSoundClip _symbolLand2 = null;

    private bool _firstSoundPlayed = false;
    private CustomRandomSymbolsWithConditions _model = null;
    private SlotMachine _slotMachine = null;
	
    private void Awake() {
        _slotMachine = SlotMachine.instance;
        _model = _slotMachine._model.GetCustomMechanics<CustomRandomSymbolsWithConditions>();
        _slotMachine.OnReelStop += OnReelStop;
    }

    private void OnDestroy() {
        _slotMachine.OnReelStop -= OnReelStop;
    }

    private void OnReelStop(int reel) {
        if (_model._fullReels.Contains(reel)) {
            if (!_firstSoundPlayed) {
                // Reel 4 never plays the first sound.
                if (reel != 4) {
                    if (_slotMachine._didQuickStop) {
                        if (_model._triggered) {
                            AudioPlayer.instance.PlaySoundEffect(_symbolLand1, 0, 1, null);
                            _firstSoundPlayed = true;
                        }
                    } else {
                        AudioPlayer.instance.PlaySoundEffect(_symbolLand1, 0, 1, null);
                        _firstSoundPlayed = true;
                    }
                }
            } else {
                if (_slotMachine._didQuickStop) {
                    if (_model._triggered) {
                        AudioPlayer.instance.PlaySoundEffect(_symbolLand2, 0, 1, null);
                    }
                } else {
                    AudioPlayer.instance.PlaySoundEffect(_symbolLand2, 0, 1, null);
                }
            }
        }

        // The flag is cleared when reel 4 stops, so the next spin starts with the first sound
        // again.
        if (reel == 4) {
            _firstSoundPlayed = false;
        }
    }
}
