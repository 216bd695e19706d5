/*
 * Spawns a trigger animation at the reels holder's x and y when free spins start, parents it to
 * this object and destroys it after 3 seconds. _triggered reports that it fired and is cleared
 * when the reels next stop.
 */
using UnityEngine;

public class CustomFreeSpinsTriggerAnimation : MonoBehaviour 
{
	public Transform _animationPrefab;
	public bool _triggered { get; private set; }

	Transform _animation;
	SlotMachine _slotMachine;

	void Awake()
	{
		_slotMachine = SlotMachine.instance;

		_slotMachine.OnReelsStopped += OnReelsStopped;
		_slotMachine.AddStartFreeSpinsCallback(OnStartFreeSpins);
	}

	void OnDestroy()
	{
		_slotMachine.OnStartFreeSpins -= OnStartFreeSpins;
		_slotMachine.OnReelsStopped -= OnReelsStopped;
	}

	void OnReelsStopped()
	{
		_triggered = false;
	}

	void OnStartFreeSpins(int numSpins)
	{
		if (_animationPrefab != null)
		{
			Vector3 pos = new Vector3(_slotMachine._reelsHolder.position.x, _slotMachine._reelsHolder.position.y, 0f);
			_animation = Instantiate(_animationPrefab, pos, Quaternion.identity);
			_animation.parent = transform;

			Destroy(_animation.gameObject, 3f);
			// Left false when no prefab is set, so the flag tells readers whether an animation
			// actually played.
			_triggered = true;
		}
		else
		{
			FC.Debug.LogError("Animation not set.");
		}
	}
}
