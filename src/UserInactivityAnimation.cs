/*
 * Turns an effect on after _startDelay seconds without the primary mouse button held, and off
 * again at the next press; unscaled time keeps counting while time scale is zero.
 */
using UnityEngine;

public class UserInactivityAnimation : MonoBehaviour
{
    [SerializeField] GameObject _fx;

    [SerializeField] float _startDelay = 5.0F;

    float _timer = 0.0F;
    bool _active = false;

    void Update()
    {
        if(Input.GetMouseButton(0)){
            _timer = 0;
            if(_active){
                _active = false;
                _fx.SetActive(_active);
            }
        }

        _timer += Time.unscaledDeltaTime;
        if(_timer >= _startDelay && !_active){
            _fx.SetActive(true);
            _active = true;
        }
    }
}
