/*
 * A tappable pinata that breaks on its third counted tap. Init supplies the data and owning
 * window, and Reset must follow it before tapping, since Reset reads both to set the break timer
 * and coin pool. Each OnTap plays a tap or break animation, spawns a random effect at the pointer,
 * and reports the coin reward, broken flag and effect config through _onTap. HidePinata and
 * ShowPinata tween the pinata's local Y and track the Hidden flag.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;

public class HourlyBonusPinata : MonoBehaviour
{
	private const int TAPS_NEEDED = 3;
	public SkeletonAnimation _pinata;
	public Transform[] _tapEffects;
	public Transform[] _explosionEffects;
	public string[] _tapAnims;
	public string _breakAnim;
	public string _breakAnimEpic;
	public Transform _t;
	private HourlyBonusPinataWindow _window;
	private PinataData _data;
	public Action<double, bool, List<KeyValuePair<int, int>>> _onTap;
	private int _tapsToBreak;
	private float _timeToBreak;
	private float _breakTime;
	private float _maxBreakTimeReduction;
	private int _tapsTotal;
	private int _tapsOverNeeded;
	private int _timeReductionsApplied;
	private float _timeReductionApplied;
	private bool _broken;
	private double _coinsLeft;
	private double _coinTotal;
	public bool Epic { get; private set; }
	public bool Clickable { get; set; }
	public bool Hidden { get; private set; }

	public double CoinsPerTap
	{
		get { return _data.CoinsPerTap; }
	}

	void Awake()
	{
		_t = transform;
	}

	public void Init(PinataData data, HourlyBonusPinataWindow window, bool epic, bool clickable)
	{
		_window = window;
		_data = data;
		Clickable = clickable;
		Epic = epic;
	}

	public void InitStatic()
	{
		Clickable = false;
	}

	/// <summary>
	/// Re-arms the pinata. The break time comes from the window and is scaled by the window's
	/// reduction fraction to give the maximum reduction, so a 10 second break time with a fraction
	/// of 0.5 allows up to 5 seconds.
	/// </summary>
	public void Reset()
	{
		_timeToBreak = _window.GetPinataBreakTime();
		_maxBreakTimeReduction = _timeToBreak*_window._timeReductionMax;
		_tapsToBreak = TAPS_NEEDED;
		_breakTime = Time.time + _timeToBreak;
		_tapsTotal = 0;
		_tapsOverNeeded = 0;
		_timeReductionApplied = 0f;
		_timeReductionsApplied = 0;
		_broken = false;
		// Epic selects the larger coin pool, and that whole pool is paid out on break.
		_coinTotal = Epic ? _data.EpicCoinValue : _data.NormalCoinValue;
		_coinsLeft = _coinTotal;
	}

	public void OnTap()
	{
		if (!Clickable || _broken)
		{
			return;
		}

		var anim = UnityEngine.Random.Range(0, _tapAnims.Length);
		_tapsTotal++;
		_window._totalTaps++;

		// Taps one and two play tap animations, and tap three sets _broken, which blocks any later
		// taps.
		if (_tapsTotal >= _tapsToBreak)
		{
			_broken = true;
		}

		var breakReward = 0d;
		Transform[] effects = null;

		if (_broken)
		{
			// Only the breaking tap pays coins; the other taps report a reward of 0.
			breakReward = _coinsLeft;
			_pinata.state.SetAnimation(0, Epic ? _breakAnimEpic : _breakAnim, false);
			effects = _explosionEffects;
		}
		else
		{
			_pinata.state.SetAnimation(0, _tapAnims[anim], false);
			effects = _tapEffects;
		}

		if (effects != null && effects.Length > 0)
		{
			var effect = effects[UnityEngine.Random.Range(0, effects.Length)];
			// Converts the mouse position through the UI camera and sets z to 0 so the effect sits
			// on the UI plane.
			Vector3 mPos = CameraLocator.instance._ui.ScreenToWorldPoint(Input.mousePosition);
			var part = FCUtils.InstantiateAsChild(effect, _t, true);
			part.position = new Vector3(mPos.x, mPos.y, 0f);
		}

		if (_onTap != null)
		{
			_onTap(breakReward, _broken, GetVfxConfig(_broken));			
		}
	}

	private List<KeyValuePair<int, int>> GetVfxConfig(bool broken)
	{
		return broken ? _data.GetBreakEffects(Epic) : _data.TapEffects;
	}

	/// <summary>
	/// Skips the Clickable and _broken checks that OnTap makes.
	/// </summary>
	public void ToolHitPinata(double coinAmount)
	{
		var anim = UnityEngine.Random.Range(0, _tapAnims.Length);
		_pinata.state.SetAnimation(0, _tapAnims[anim], false);
		_coinTotal -= coinAmount;
	}

	public void HidePinata(float position, bool immediately = false, bool destroy = false)
	{
		if (immediately)
		{
			_t.localPosition = new Vector3(_t.localPosition.x, position);
		}
		else
		{
			// The destroy option only works on the tweened path; an immediate hide never destroys
			// the object.
			_t.DOLocalMoveY(position, 0.5f).OnComplete(
				delegate
					{
						if (destroy)
						{
							Destroy(gameObject);
						}
					});
		}

		// Hidden is set straight away, before the tween ends.
		Hidden = true;
	}

	public void ShowPinata()
	{
		_t.DOLocalMoveY(0f, 0.5f);
		Hidden = false;
	}
}
