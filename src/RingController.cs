/*
 * Scrolls a collectible ring along the ground while it spins and cycles sprite frames, then
 * replays the runner's collect effects and destroys itself once it passes the runner. Init must
 * run first, since Update reads the camera and art transform it sets. OnGroundMove unsubscribes
 * itself from the controller's _onGroundMoved event on removal.
 */
using UnityEngine;

public class RingController : MonoBehaviour {
	//REFERENCES
	public Transform _t;
	public Sprite[] _sprites;
	public SpriteRenderer _art;
	public Transform _billboardT;

	private Transform _artT;

	//SPRITE
	private int _spriteFrame;
	private float _timeSinceSpriteChange = 0.0f;
	/// <summary>
	/// One sprite frame per eighth of a second, so 8 frames per second.
	/// </summary>
	private float _timeForSprite = 1.0f/8.0f;
	private float _rotationSpeed = 500;

	private float _runnerXPos;

	private RunningAnimationController _rac;
	private Camera _cam;

	//INIT
	public void Init (RunningAnimationController rac, float runnerXPos){
		_rac = rac;
		_runnerXPos = runnerXPos;
		_cam = Camera3DController.instance._3DSceneAbove;

		if(_art != null){
			_artT = _art.transform;
			_artT.localRotation = Quaternion.Euler(0, 0, Random.Range(0, 360));
			// Degrees per second, with a random sign so rings spin either way.
			_rotationSpeed = Random.Range(-5000, 5000);

			// Requires a non-empty _sprites array whenever _art is set.
			_spriteFrame = Random.Range(0, _sprites.Length);
			_art.sprite = _sprites[_spriteFrame];
		}
	}

	public void OnGroundMove(float distanceToMove){
		_t.position = new Vector3(_t.position.x + distanceToMove, _t.position.y, _t.position.z);

		// The ring counts as collected once it scrolls left past the runner.
		if(_t.position.x < _runnerXPos){
			for( int i = 0, count = _rac._runnerPrefabController._effectsCollect.Length; i < count; i++){
				_rac._runnerPrefabController._effectsCollect[i].Clear();
				_rac._runnerPrefabController._effectsCollect[i].Play();
			}
			Destroy(gameObject);
			_rac._onGroundMoved -= OnGroundMove;
		}
	}

	//UPDATE
	void Update () {
		if(_art != null){
			Vector3 eulTemp = _artT.localEulerAngles;
			eulTemp.z += _rotationSpeed * Time.deltaTime;
			_artT.localEulerAngles = eulTemp;
			_timeSinceSpriteChange += Time.deltaTime;
			if(_timeSinceSpriteChange > _timeForSprite){
				_timeSinceSpriteChange = 0;
				_spriteFrame++;
				if(_spriteFrame >= _sprites.Length){
					_spriteFrame = 0;
				}
				_art.sprite = _sprites[_spriteFrame];
			}
			// Aligns with the camera's orientation rather than pointing at its position.
			_billboardT.LookAt(_billboardT.position + _cam.transform.rotation * Vector3.forward, _cam.transform.rotation * Vector3.up);

		}
	}
}
