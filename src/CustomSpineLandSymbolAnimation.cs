/*
 * Plays a landing animation on chosen symbols as each reel stops, then freezes them after a set
 * time. OnReelStop scans the stopped reel's symbols, plays the special-2 animation on each
 * matching one and starts a timer coroutine per symbol. The shared _animating flag, cleared on
 * spin start when that option is on, lets those timers end early.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;

public class CustomSpineLandSymbolAnimation : MonoBehaviour 
{
	public SymbolValue[] _symbolsToAnimate;
	public bool _ignoreOnQuickStop;
	public bool _dontPlayWhenNoWin;
	public bool _resetOnSpinStart;
	public float _animTime = 1f;

	private List<SymbolAnimation> _animatingSymbols;
	private List<SymbolValue> _symbolsWithLandingAnimations;
	private bool _animating;
	private SlotMachine _slotMachine;

	private void Awake()
	{
		_animatingSymbols = new List<SymbolAnimation>();
		_symbolsWithLandingAnimations = new List<SymbolValue>(_symbolsToAnimate);
		
		_slotMachine = SlotMachine.instance;

		_slotMachine.OnReelStop += OnReelStop;

		if (_resetOnSpinStart)
		{
			_slotMachine.OnSpinStart += OnSpinStart;
		}
	}
	
	private void OnDestroy()
	{
		_slotMachine.OnReelStop -= OnReelStop;

		if (_resetOnSpinStart)
        {
		    _slotMachine.OnSpinStart -= OnSpinStart;
        }

		StopAllCoroutines();
	}
	
	private void OnSpinStart()
	{
		_animating = false;
	}

	private void OnReelStop(int reelId)
	{
		if (_ignoreOnQuickStop && _slotMachine._didQuickStop)
		{
			return;
		}

		_animating = true;
		ReelSymbol[] symbols = ReelManagerView.instance.GetSymbols(reelId);

		for (int i = 0, length = symbols.Length; i < length; i++)
		{
			if (_symbolsWithLandingAnimations.Contains(symbols[i]._SymbolValue))
			{
				// With _dontPlayWhenNoWin set, a listed symbol is skipped unless the model reports
				// it as an important landing symbol on this reel.
				if (_dontPlayWhenNoWin && !_slotMachine._model.HasImportantLandingSymbol(reelId, symbols[i]._SymbolValue))
				{
					continue;
				}
				
				SymbolAnimation anim = ((ReelSymbol2D)symbols[i])._symbolAnimation;
				if (anim._specialAnimatedGameObject2 != null)
				{
					anim.PlaySpecialAnimation2(null, null, reelId);
					StartCoroutine(WaitForAnimCor(anim, _animTime));
				}
				else 
				{
					FC.Debug.LogError("No special 2 animation found");
				}
			}
		}
	}

	private IEnumerator WaitForAnimCor(SymbolAnimation anim, float time)
	{
		float endTime = Time.time + time;
		// Checked once per frame. It ends after the given time, or sooner once a new spin clears
		// _animating; for example, _animTime 1 started at Time.time 5 ends at 6.
		while(Time.time < endTime && _animating)
		{
			yield return 1;
		}
		
		if (anim != null)
		{
			// Pausing and making the symbol static leaves it on its current frame. Rewinding the
			// non-looping Spine children readies them for the next landing.
			anim.Pause();
			anim.MakeStatic();

			if (anim._special2AnimatedChildren != null)
			{
				anim._special2AnimatedChildren.RewindNonLoopingSpineAnimations();
			}
		}
	}
}
