/*
 * Keeps the landing animations of one symbol alive when the spin wins free spins. As each
 * animation for the filtered symbol is created, its DelayedDestruction is disabled and remembered.
 * When the reels stop, those components are enabled again unless free spins or more free spins
 * were won, and the list is cleared in both cases.
 */
using System.Collections.Generic;
using UnityEngine;

public class CustomLandAnimationBehaviour : MonoBehaviour
{
	[SerializeField] private SymbolValue _symbolFilter;
	private List<DelayedDestruction> _animationDestructors = new List<DelayedDestruction>();

	private void Awake()
	{
		SymbolLandAnimation anims = SymbolLandAnimation.instance;
		if (anims != null)
		{
			anims.OnAnimationCreated += OnAnimationCreated;
			anims.OnReelsStopped += OnReelsStopped;
		}
		else
		{
			FC.Debug.LogError("SymbolLandAnimation not created.");
		}
	}

	private void OnDestroy()
	{
		SymbolLandAnimation anims = SymbolLandAnimation.instance;
		if (anims != null)
		{
			anims.OnAnimationCreated -= OnAnimationCreated;
			anims.OnReelsStopped -= OnReelsStopped;
		}
	}

	private void OnAnimationCreated(SymbolLandAnimator anim, ReelSymbol sym)
	{
		if (sym._SymbolValue == _symbolFilter)
		{
			DelayedDestruction dd = anim.GetOrAddComponent<DelayedDestruction>();
			dd.enabled = false;
			_animationDestructors.Add(dd);
		}
	}

	private void OnReelsStopped()
	{
		SlotMachine m = SlotMachine.instance;
		if (!m.WonFreeSpins() && !m.WonMoreFreeSpins())
		{
			foreach (DelayedDestruction di in _animationDestructors)
			{
				// Remembered animations may already be destroyed, so Unity's null check skips
				// them.
				if (di != null)
				{
					di.enabled = true;
				}
			}
		}
		// Clearing here makes the decision cover only the animations created during this spin.
		_animationDestructors.Clear();
	}
}
