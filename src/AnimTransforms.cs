/// <summary>
/// Animate some transforms 
/// </summary>
using UnityEngine;
using System.Collections;

/// <summary>
/// Rotates the target every physics step and runs a grow, hold and shrink cycle whenever _isReady
/// is set, counting each finished cycle.
/// </summary>
public class AnimTransforms : MonoBehaviour {
	public GameObject _TargetGameObject;
	public float _StartDelay; //only used when GameObject activated
	public float _EndDelay;  //only used when persist animation by repetition        
	public Vector3 _rotation;
    public Vector3 _scaleMax = Vector3.one;  //change scale 
    public Vector3 _scaleRandom = Vector3.zero;  //added to _scaleMax: Mathf.SmoothStep(startValue, startValue*(_scaleMax+_scaleRandom), t);
    public float _scaleTime = 1f; //how long to reach max scale
    public float _holdTime = 0f; //how long to hold after complete _scaleTime
    public float _scaleComeBackTime = 1f; //how log to turn back
    /// <summary>
    /// used for Anim in Game
    /// </summary>
    private Transform _t;
    private Vector3 _originalScale;
    private bool _isReady = false;
    private int _numPlayedTimes = 0;
    /// <summary>    
    /// used for instance:
    /// Coin when destroy
    /// </summary>
    [Header("Stop FX")]
    public int _destroyAfterNtimes = 0;  // the number of times played
    public enum StopBehave
    {
        Stop,
        Hide,
        Destroy
    }
    ;
    public StopBehave _StopBehave;

	/// <summary>
	/// Each enable resets the play count and waits _StartDelay again before the first cycle.
	/// </summary>
	void OnEnable() {
        _isReady = false;
        _numPlayedTimes = 0;        

        if (_TargetGameObject == null) {
            _TargetGameObject = gameObject;
        }
        _t = _TargetGameObject.transform;
		StartCoroutine(waitStartDelay(_StartDelay));			
	}

    void Awake() {
        if (_TargetGameObject == null) {
            _TargetGameObject = gameObject;
        }
        // Read once in Awake, so later enables scale relative to the scale the target had at load.
        _originalScale = _TargetGameObject.transform.localScale;
    }
	void FixedUpdate() {
		_t.Rotate(_rotation);
        if (_isReady == true)
        {            
            // _isReady is cleared inside the coroutine before its first yield, so only one cycle
            // starts per ready signal.
            StartCoroutine(scaleTransform());
 
        }
	}

	IEnumerator waitStartDelay(float delay) {
		yield return new WaitForSeconds (delay);		
		_isReady = true;
	}

	IEnumerator scaleTransform(){     
        _isReady = false;
        // A value of zero or less never triggers the stop behaviour, so the cycle repeats
        // indefinitely.
        if (_numPlayedTimes >= _destroyAfterNtimes && _destroyAfterNtimes>0  ) // if start Stop FX
        {            
            if (_StopBehave == StopBehave.Destroy) { 
                // Destroy takes effect at the end of the frame; this component stops here so the
                // cycle below does not run on the removed target.
                Destroy(_TargetGameObject.gameObject);
                enabled = false;
                yield break;
            }
            else if (_StopBehave == StopBehave.Stop) { yield break; }
            
            if (_StopBehave == StopBehave.Hide) {
                _TargetGameObject.gameObject.SetActive(false);
            }
        }
        // Assumes about 30 steps per second: _scaleTime 1 gives a step of 1/30, so 30 frames. A
        // zero time makes the step infinite and the loop runs once at i = 0.
        float steps = 1f / (_scaleTime * 30);
        for (float i = 0; i < 1; i += steps) {
            Vector3 newScale = new Vector3();
            newScale.x =  Mathf.SmoothStep(_originalScale.x, _originalScale.x * (_scaleMax.x + _scaleRandom.x), i);
            newScale.y =  Mathf.SmoothStep(_originalScale.y, _originalScale.y * (_scaleMax.y + _scaleRandom.y), i);
            newScale.z =  Mathf.SmoothStep(_originalScale.z, _originalScale.z * (_scaleMax.z + _scaleRandom.z), i);                       
            _t.localScale = newScale;
            yield return null;
        }
        yield return new WaitForSeconds(_holdTime);
        steps = 1f / (_scaleComeBackTime * 30);
        for (float i = 0; i < 1; i += steps) {
            Vector3 newScale = new Vector3();
            // Interpolates from the current scale each frame, so the return eases out faster than
            // a fixed start point would.
            newScale.x = Mathf.SmoothStep(_t.localScale.x, _originalScale.x, i);
            newScale.y = Mathf.SmoothStep(_t.localScale.y, _originalScale.y, i);
            newScale.z = Mathf.SmoothStep(_t.localScale.z, _originalScale.z, i);
            _t.localScale = newScale;
            yield return null;
       }
        _numPlayedTimes++;
        // Rearms the next cycle after _EndDelay; the next FixedUpdate starts it.
        StartCoroutine(waitStartDelay(_EndDelay));
        yield return null;
    }

}
