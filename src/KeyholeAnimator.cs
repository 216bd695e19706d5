/*
 * Copies _progress into a DownloadAnimationControllerBase on the same object every frame. When
 * _debugAnimation is on, _progress ping-pongs between 0 and 100 at 25 units per second, so one
 * sweep takes four seconds.
 */
using UnityEngine;

public class KeyholeAnimator : MonoBehaviour {
	private DownloadAnimationControllerBase keyhole;
	[Range(0,100f)]
	public float _progress;
	public bool _debugAnimation = true;
	bool forward = true;
	// Use this for initialization
	void Start () {
		// Update dereferences this component, so it must exist on the same GameObject.
		keyhole = GetComponent<DownloadAnimationControllerBase>();
	}
	
	// Update is called once per frame
	void Update () {
		if ( _debugAnimation ) {
			float speed = 25;
			if (forward) {
				_progress += speed * Time.deltaTime;
				if (_progress >= 100) {
					forward = false;
					_progress = 100;
				}
			}
			if (!forward) {
				_progress -= speed * Time.deltaTime;
				if (_progress <= 0) {
					forward = true;
					_progress = 0;
				}
			}
		}
		keyhole.progress = _progress;
	}
}
