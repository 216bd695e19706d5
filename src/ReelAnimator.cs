/*
 * Moves the slot machine's reel holder under _reelsRoot and hands it this animator. Destroying the
 * component restores the old parent, resets the scale and clears the animator, so SetUpAnimator
 * must run first.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReelAnimator : MonoBehaviour
{
	public Transform _t;
	public Animator _animator;
	public Transform _reelsRoot;	
	public Transform _border;

	private SlotMachine _slotMachine;
	private Transform _oldParent;

	public void SetUpAnimator()
	{
		_slotMachine = SlotMachine.instance;
		_oldParent = _slotMachine._reelsHolder.parent;
		_slotMachine._reelsHolder.SetParent(_reelsRoot);
		_slotMachine._reelHolderAnimator = _animator;
	}

	void OnDestroy()
	{
		_slotMachine._reelsHolder.SetParent(_oldParent);
		_slotMachine._reelsHolder.localScale = Vector3.one;
		_slotMachine._reelHolderAnimator = null;
	}
}
