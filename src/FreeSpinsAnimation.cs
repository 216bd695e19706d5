/*
 * Plays a particle effect while free spins are active, reachable through a static instance set by
 * the last awakened component. The first PlayFreeSpinsAnimation call instantiates the prefab under
 * this transform and caches its ParticleSystem. Later calls replay the cached system, and
 * StopFreeSpinsAnimation stops it if one exists.
 */
using UnityEngine;

/// <summary>
/// Displays the frequent particles when free spins are active
/// </summary>
public class FreeSpinsAnimation : MonoBehaviour {
    public static FreeSpinsAnimation instance;

    /// <summary>
    /// Particle prefab
    /// </summary>
    public GameObject _animationPrefab;
    private ParticleSystem _frenzyModeFx;
    /// <summary>
    /// Lets instantiated prefab know where the particles should be played around.
    /// </summary>
    public Vector3 _targetPosition = new Vector3(0, 0, 0);

    void Awake() {
        instance = this;
    }

    void OnDestroy() {
    }

    void Start() {
    }

    /// <summary>
    /// Plays free spins animation
    /// </summary>
    public void PlayFreeSpinsAnimation () {
        if (_frenzyModeFx != null) {
            _frenzyModeFx.Play();
        } else if(_animationPrefab != null) {
            GameObject tempAnim = Instantiate(_animationPrefab);

            if (tempAnim != null) {
                // Parenting happens before positioning, and the positions set below are world
                // positions, so the parent does not offset them.
                tempAnim.transform.parent = transform;

                Vector3 newPos = tempAnim.transform.position;
                newPos.x = _targetPosition.x;
                newPos.y = _targetPosition.y;
                newPos.z += 180;
                tempAnim.transform.position = newPos;

                // When a slot machine exists its reels holder overrides the target position: with
                // a target of (2, 3) and the reels holder at (5, -1), the effect ends at (5, -1,
                // 0), and the earlier z + 180 is discarded.
                if(SlotMachine.instance != null) {
                    Vector3 reelHolderPos = SlotMachine.instance._reelsHolder.position;
                    newPos.x = reelHolderPos.x;
                    newPos.y = reelHolderPos.y;
                    newPos.z = 0;
                    tempAnim.transform.position = newPos;
                }

                // If the prefab root has no ParticleSystem this stays null, and the next call
                // instantiates another copy.
                _frenzyModeFx = tempAnim.GetComponent<ParticleSystem>();

                if (_frenzyModeFx != null)
                    _frenzyModeFx.Play();
            }
        } else {
            FC.Debug.LogError("Frenzy fx not set.");
        }
    }

    /// <summary>
    /// Stops free spins animation
    /// </summary>
    public void StopFreeSpinsAnimation () {
        if (_frenzyModeFx == null) {
            return;
        }
        _frenzyModeFx.Stop();
    }
}
