/*
 * On each payout event, spawns the win animation prefab at the reels holder's x and y, parents it
 * to this object and destroys it after three seconds. Nothing is spawned when the spin paid
 * nothing or when a sibling CustomFreeSpinsTriggerAnimation reports it has triggered.
 */
using UnityEngine;

public class CustomWinAnimation : MonoBehaviour {
    public Transform _animationPrefab;

    private Transform _animation;
    private CustomFreeSpinsTriggerAnimation _fsAnim;
    private SlotMachine _slotMachine;

    void Awake () {
        _fsAnim = GetComponent<CustomFreeSpinsTriggerAnimation>();
        _slotMachine = SlotMachine.instance;
        // Subscribed in Awake and removed in OnDestroy; SlotMachine.instance must already exist
        // when Awake runs.
        _slotMachine.OnPayout += OnPayout;
    }

    void OnDestroy () {
        _slotMachine.OnPayout -= OnPayout;
    }

    void OnPayout() {
        bool fireAnimation = true;
        // if animation is on the symbol that triggers the feature, don't fire this animation
        if (_fsAnim != null && _fsAnim._triggered) {
            fireAnimation = false;
        }

        // A total payout of zero or less suppresses the animation.
        if(_slotMachine._model._currentSpinResultSummary._totalPayout <= 0) {
            fireAnimation = false;
        }

        if (fireAnimation == false)
            return;

        // do the animation
        if (_animationPrefab != null) {
            // Z is forced to 0 whatever the holder's depth.
            Vector3 pos = new Vector3(_slotMachine._reelsHolder.position.x, _slotMachine._reelsHolder.position.y, 0);
            _animation = Instantiate(_animationPrefab, pos, Quaternion.identity);
            _animation.parent = transform;
            // _animation keeps only the latest instance; each one removes itself after three
            // seconds.
            Destroy(_animation.gameObject, 3.0f);
        }else {
            FC.Debug.LogError("Animation not set.");
        }
    }
}
