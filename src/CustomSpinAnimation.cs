/*
 * Shows an animation instance over the reels while they spin and hides it a short delay after they
 * stop. Awake creates the instance from the prefab at the reel holder's x and y, parents it here,
 * then starts the delayed hide so it begins hidden. After that, the slot machine's spin-start and
 * reels-stopped events drive it.
 */
using UnityEngine;
using System.Collections;

public class CustomSpinAnimation : MonoBehaviour
{
	private const float DISABLE_DELAY = 0.7f;
	
	public Transform _animationPrefab;
	private Transform _animation;
	
	private SlotMachine _slotMachine;
	/// <summary>
	/// Holds the pending hide coroutine so that a new spin can cancel it before showing the
	/// animation again.
	/// </summary>
	private IEnumerator _disableCor;
	
	private void Awake()
	{
		_slotMachine = SlotMachine.instance;
		
		if(_animationPrefab != null)
		{
			Vector3 startPos = new Vector3(_slotMachine._reelsHolder.position.x, _slotMachine._reelsHolder.position.y, 0);
			_animation = Instantiate(_animationPrefab, startPos, Quaternion.identity);
			_animation.parent = transform;
		}
		
		DisableAnimation();
		
		_slotMachine.OnSpinStart += OnSpinStart;
		_slotMachine.OnReelsStopped += OnReelsStopped;
	}
	
	private void OnDestroy()
	{
		DestroyAnimation();
		_slotMachine.OnSpinStart -= OnSpinStart;
		_slotMachine.OnReelsStopped -= OnReelsStopped;
	}
	
	private void OnSpinStart()
	{
		// Cancelling first stops a hide left pending from the last stop from turning the animation
		// off 0.7 seconds into this spin.
		StopCoroutine(_disableCor);
		EnableAnimation();
	}
	
	private void OnReelsStopped()
	{
		StopCoroutine(_disableCor);
		DisableAnimation();
	}
	
	private void EnableAnimation()
	{
		if(_animation != null)
		{
			_animation.gameObject.SetActive(true);
		}
	}
	
	private void DisableAnimation()
	{
		_disableCor = DisableAnimationCor();
		StartCoroutine(_disableCor);
	}
	
	private IEnumerator DisableAnimationCor()
	{
		yield return new WaitForSeconds(DISABLE_DELAY);
		if(_animation != null)
		{
			_animation.gameObject.SetActive(false);
		}
	}
	
	private void DestroyAnimation()
	{
		if(_animation != null)
		{
			Destroy(_animation.gameObject);
			_animation = null;
		}
	}
}
