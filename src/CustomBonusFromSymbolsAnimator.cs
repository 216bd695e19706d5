/*
 * Moves one spawned symbol to a target point and destroys it when the tween ends. With a Spine
 * animation, the move starts on that animation's event; without one, it starts right away in
 * Start. SetAnimationValues must run before Start so the target, timing and source reel symbol are
 * set. The reel symbol that was hidden for the flight is shown again as static when the flight
 * starts, or at the next spin start.
 */
using UnityEngine;

using DG.Tweening;

public class CustomBonusFromSymbolsAnimator : MonoBehaviour
{
	private const SymbolValue _flyingSymbol = SymbolValue.Low1;

	[SerializeField] private SkeletonAnimation _anim;
	[SerializeField] private TextBoxProxy _text;
	[SerializeField] private GameObject _nonFlyingObjects;

	private Transform _t;
	private Vector3 _finalPos;
	private float _animTime;
	private float _delay;
	private ReelSymbol2D _symbol;

	void Awake()
	{
		SlotMachine.instance.OnSpinStart += OnSpinStart;
	}
	void Start()
	{
		if (_anim != null)
		{
			_t = _anim.transform;
			_anim.state.Event += delegate(Spine.AnimationState animationState, int index, Spine.Event e)
			{
				ShowSymbol();
				Animate();
			};
		}
		else
		{
			_t = transform;
			ShowSymbol();
			Animate();
		}
	}
	void OnDestroy()
	{
		SlotMachine.instance.OnSpinStart -= OnSpinStart;
	}

	private void OnSpinStart()
	{
		_nonFlyingObjects.SetActive(false);
		ShowSymbol();
		// Clearing the symbol makes a later Spine event's ShowSymbol do nothing. The handler then
		// unsubscribes itself, so each instance reacts to only one spin start.
		_symbol = null;

		SlotMachine.instance.OnSpinStart -= OnSpinStart;
	}
	private void ShowSymbol()
	{
		if (_symbol != null)
		{
			if (_symbol._SymbolValue == _flyingSymbol)
			{
				_symbol._symbolAnimation.MakeStaticSpecial();
				_symbol.ShowSymbol();
			}
			else
			{
				FC.Debug.LogErrorFormat("View not synced with model. Value = {0}, expected = {1}", _symbol._SymbolValue, _flyingSymbol);
				_symbol.ShowSymbol();
			}
		}
	}

	public void SetAnimationValues(Vector3 finalPos, float animTime, ReelSymbol symbol, string coinsText, float delay)
	{
		_finalPos = finalPos;
		_animTime = animTime;
		_delay = delay;
		_symbol = (ReelSymbol2D)symbol;

		TextBoxProxy.SafeSetText(_text, coinsText);
	}

	private void Animate()
	{
		_t.DOMove(_finalPos, _animTime).SetDelay(_delay).OnComplete(delegate()
		{
			Destroy(gameObject);
		});
	}
}
