/*
 * Shows and hides a win-area highlight. Play enables objects, starts particles, grows the indent
 * and picks which of the free-spins or bet area is visible. Stop and StopInstant only arm a
 * countdown. Update counts it down in unscaled time and, at zero, tweens the indent back and hides
 * everything again. Slot machine events keep _countingUpFS in step with the free-spins count-up.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class WinAreaAnimator : MonoBehaviour
{
	public const string LAST_WIN_PRE_TEXT = "Last Win ";
	public const string WIN_PRE_TEXT = "";
	public const string TOTAL_PRE_TEXT = "Total ";

	[SerializeField]
	private GameObject[] _objects;

	[SerializeField]
	private GameObject[] _disableObjects;

	[SerializeField]
	private ParticleSystem[] _particles;

	[SerializeField]
	private LayoutElement _indent;

	[SerializeField]
	private float _targetIndentSize;

	[SerializeField]
	private bool _disableNormalMessageBar = true;

	[SerializeField]
	private bool _animateOnEndOfFreeSpins = true;

	[SerializeField]
	private bool _animateOnSmallWinsOnly;

	private Vector2 _preferredSize;

	private float _countDown;

	private bool _countingUpFS;

	private SlotMachine _slotMachine;

	/// <summary>
	/// The value is 0 when idle and -1 while Play holds the area open with no timer. It is positive
	/// while a hide is pending, so the property is true both while open and while pending.
	/// </summary>
	public bool _isAnimating => _countDown != 0f;

	private void Awake()
	{
		_slotMachine = SlotMachine.instance;
		_slotMachine.OnBeforeFreeSpinsCountUp += OnBeforeFreeSpinsCountUp;
		_slotMachine.OnResetForSpin += OnResetForSpin;
		if ((bool)_indent)
		{
			// This starting size is the one the hide tween restores.
			_preferredSize = new Vector2(_indent.preferredWidth, _indent.preferredHeight);
		}
	}

	private void OnDestroy()
	{
		// Relies on Awake having set _slotMachine.
		_slotMachine.OnBeforeFreeSpinsCountUp -= OnBeforeFreeSpinsCountUp;
		_slotMachine.OnResetForSpin -= OnResetForSpin;
	}

	private void OnBeforeFreeSpinsCountUp()
	{
		_countingUpFS = true;
	}

	private void OnResetForSpin()
	{
		_countingUpFS = false;
	}

	public void TurnOnFreeSpinsCountUp()
	{
		if (_animateOnEndOfFreeSpins)
		{
			_slotMachine._uiManagerSlotMachine.SetFSAreaAlpha(1f);
			_slotMachine._uiManagerSlotMachine.SetBetAreaAlpha(0f);
		}
	}

	private void Update()
	{
		// Zero and the -1 set by Play are skipped, so nothing hides until Stop or StopInstant sets
		// a positive value.
		if (!(_countDown <= 0f))
		{
			// Clamping to exactly 0 makes _isAnimating false. Example: after Stop sets 2, about 2
			// seconds of frames bring it to 0 regardless of Time.timeScale.
			_countDown = Mathf.Max(0f, _countDown - Time.unscaledDeltaTime);
			if (!(_countDown > 0f))
			{
				// Kills any tween with this id, such as the grow started by Play, so it cannot
				// fight the shrink.
				DG.Tweening.DOTween.Kill(GetInstanceID());
				// Everything is hidden in OnStart, so the hide waits for the indent tween to
				// begin; without an indent a plain tween of the same length is used.
				Tweener hideTween = (_indent == null) ? DOVirtual.Float(0f, 0f, 0.2f, delegate(float v) { }) : _indent.DOPreferredSize(_preferredSize, 0.2f);
				hideTween.SetId(GetInstanceID()).OnStart(delegate
				{
					FCUtils.DisableGameObjects(_objects);
					FCUtils.EnableGameObjects(_disableObjects);
					if (_disableNormalMessageBar)
					{
						FCUtils.EnableGameObjects(_slotMachine._uiManagerSlotMachine._midPanelBgImages);
					}
					ParticleSystem[] particles = _particles;
					foreach (ParticleSystem particleSystem in particles)
					{
						particleSystem.Stop(withChildren: true);
						particleSystem.Clear();
					}
					CreditBalance instanceLastWin = CreditBalance.instanceLastWin;
					if ((bool)instanceLastWin)
					{
						instanceLastWin.SetPreText(LAST_WIN_PRE_TEXT, updateText: true);
						instanceLastWin.SetText(string.Empty);
					}
					CreditBalance instanceFreeSpin = CreditBalance.instanceFreeSpin;
					if ((bool)instanceFreeSpin)
					{
						instanceFreeSpin.SetText(string.Empty);
					}
				}).OnComplete(delegate
				{
					// Once the hide ends, the free-spins area comes back if free spins are still
					// running.
					if (_slotMachine._isFreeSpinningOrWonFreeSpins && !_slotMachine._doneFreeSpinning)
					{
						_slotMachine._uiManagerSlotMachine.SetFSAreaAlpha(1f);
						_slotMachine._uiManagerSlotMachine.SetBetAreaAlpha(0f);
					}
				});
			}
		}
	}

	public void Play()
	{
		if (_animateOnSmallWinsOnly && _slotMachine._model._gotBigWin)
		{
			return;
		}
		// Here nothing is shown. Both areas are hidden, and the 0.01 countdown makes the next
		// Update run the normal hide.
		if (!_animateOnEndOfFreeSpins && _countingUpFS)
		{
			_countDown = 0.01f;
			_slotMachine._uiManagerSlotMachine.SetFSAreaAlpha(0f);
			_slotMachine._uiManagerSlotMachine.SetBetAreaAlpha(0f);
			return;
		}
		// The area stays open until Stop or StopInstant arms a positive countdown.
		_countDown = -1f;
		if ((bool)_indent)
		{
			DG.Tweening.DOTween.Kill(GetInstanceID());
			// Only the height moves to the target, and the width is kept.
			_indent.DOPreferredSize(new Vector2(_preferredSize.x, _targetIndentSize), 0.2f).SetId(GetInstanceID());
			CreditBalance instanceLastWin = CreditBalance.instanceLastWin;
			if ((bool)instanceLastWin)
			{
				instanceLastWin.SetPreText(string.Empty, updateText: true);
			}
			CreditBalance instanceFreeSpin = CreditBalance.instanceFreeSpin;
			if ((bool)instanceFreeSpin)
			{
				instanceFreeSpin.SetPreText(TOTAL_PRE_TEXT, updateText: true);
			}
			if (_countingUpFS)
			{
				_slotMachine._uiManagerSlotMachine.SetFSAreaAlpha(1f);
				_slotMachine._uiManagerSlotMachine.SetBetAreaAlpha(0f);
			}
			else
			{
				_slotMachine._uiManagerSlotMachine.SetFSAreaAlpha(0f);
				_slotMachine._uiManagerSlotMachine.SetBetAreaAlpha(1f);
			}
		}
		FCUtils.EnableGameObjects(_objects);
		FCUtils.DisableGameObjects(_disableObjects);
		ParticleSystem[] particles = _particles;
		foreach (ParticleSystem particleSystem in particles)
		{
			particleSystem.Play();
		}
		// These images are enabled again by the hide in Update when _disableNormalMessageBar is
		// set.
		if (_disableNormalMessageBar && _animateOnSmallWinsOnly && !_slotMachine._gotBigWin)
		{
			FCUtils.DisableGameObjects(_slotMachine._uiManagerSlotMachine._midPanelBgImages);
		}
	}

	public void Stop()
	{
		// The hide starts 2 seconds later, while StopInstant waits only 0.1 seconds.
		_countDown = 2f;
	}

	public void StopInstant()
	{
		_countDown = 0.1f;
	}
}
