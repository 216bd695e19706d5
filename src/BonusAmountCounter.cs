/*
 * Counts a TextMeshProUGUI label up from zero to a target amount and plays a looping counter sound
 * while it runs. StartCounting sets up the run, and Update then waits out the delay and eases the
 * shown value toward the target over _finishCountTimer seconds. When the target is reached, or the
 * object is destroyed, the sound is faded out and released.
 */
using UnityEngine;
using TMPro;

public class BonusAmountCounter : MonoBehaviour {

    private bool _startCounting = false;
    private float _maxAmt = 0f;
    private float _currentAmt = 0f;
    private float _delay = 0f;
    private float _delayTimer = 0f;
    private float _countTimer = 0f;
    private float _finishCountTimer = 1.5f; //The amount of time it should take to finish counting up

    private bool  _stepped = false;
    private float _steppedDelta = 0f;

    private AudioSource _counterSound;

    /// <summary>
    /// The amount is taken from the timer before the timer advances, so the first counting frame
    /// shows 0. With a target of 1000 and _countTimer at 0.75, t is 0.5 and the label shows 500.
    /// Mathf.Lerp clamps t to 1, so once _countTimer passes 1.5 the amount equals _maxAmt and the
    /// run ends.
    /// </summary>
    private void Update(){
        if(_startCounting){
            if(_delayTimer >= _delay){
                if(_currentAmt < _maxAmt){
                    // The source arrives through the callback, so _counterSound stays null until
                    // PlaySoundEffect hands it back.
                    if (_counterSound == null) {
                        if((AudioPlayer.instance._globalAudio != null) && (AudioPlayer.instance._globalAudio._dailyBonusCounter != null)) {
                            AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio._dailyBonusCounter,
                                                                 0f, 1f,
                                                                 delegate(AudioSource aSrc) {
                                                                     _counterSound = aSrc;
                                                                 },
                                                                 null,
                                                                 0f, 1f, 0f, null,
                                                                 AudioPlayer.SoundGroup.Important);
                        }    
                    } 
                    
                    _currentAmt = Mathf.Lerp(0f, _maxAmt, _countTimer/_finishCountTimer);

                    // In stepped mode, frame time builds up in _steppedDelta and is added to the
                    // timer in one chunk once it exceeds the coin sound length, so the label moves
                    // in jumps rather than every frame.
                    if(_stepped){
                        _steppedDelta += Time.deltaTime;
                        if (_steppedDelta > AudioPlayer.CLASSIC_COIN_SOUND_LENGTH) {
                            _countTimer += _steppedDelta;
                            _steppedDelta = 0f;
                        }
                    }
                    else{
                        _countTimer += Time.deltaTime;
                    }
                    
                    if(_currentAmt >= _maxAmt){
                        _currentAmt = _maxAmt;
                        if (_counterSound != null) {
                            AudioPlayer.instance.FadeAudioSource(_counterSound,0f,0f,0f,true,true);                        
                            _counterSound = null;
                        }
                        
                        // Clearing the flag stops all further updates, so the final value written
                        // below stays on the label.
                        _startCounting = false;
                    }
                    
                    TextMeshProUGUI mesh = GetComponent<TextMeshProUGUI>();
                    if(mesh != null){
                        // "N0" rounds to a whole number with group separators, so 1234.6 is shown
                        // as 1,235 in an en-US culture.
                        mesh.text = _currentAmt.ToString("N0");
                    }
                }
            }else{
                _delayTimer += Time.deltaTime;
            }
        }
    }

    public void StartCounting(float maxAmt, float delay, bool stepped = false){
        if(maxAmt > 0f){
            _maxAmt   = maxAmt;
            // The extra 0.2 s is always added to the caller's delay. _currentAmt, _countTimer and
            // _delayTimer are reset, so a second call starts a fresh run.
            _delay    = delay + 0.2f;
            _currentAmt = 0f;
            _countTimer = 0f;
            _delayTimer = 0f;
            _startCounting = true;
            _stepped = stepped;
            _steppedDelta = 0f;
        }
        else{
            // A target of zero or less blanks the label and leaves the counting flags as they
            // were, so a run that has already started keeps going.
            TextMeshProUGUI mesh = GetComponent<TextMeshProUGUI>();
            if(mesh != null){
                mesh.text = string.Empty;
            }
        }
    }

    /// <summary>
    /// Fades out any counter sound still playing so it does not go on after this object is gone.
    /// </summary>
    private void OnDestroy() {
        if (_counterSound != null) {
            AudioPlayer.instance.FadeAudioSource(_counterSound,0f,0f,0f,true,true);                        
            _counterSound = null;
        }    
    }
}
