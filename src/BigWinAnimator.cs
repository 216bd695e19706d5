/*
 * Base class for big-win animation phases. In, Idle and Out are coroutines that end at once, and
 * the skip and count-up hooks do nothing. Subclasses override them and read the auto-close, score
 * and free-spins delay settings.
 */
using static BigWinText;
using System.Collections;
using UnityEngine;

public class BigWinAnimator : MonoBehaviour
{
	public bool _autoClose;

	public bool _animateScore = true;

	public float _autoCloseDelay = 1f;

	public FloatOvr _freeSpinsStartDelay = new FloatOvr();

	public virtual IEnumerator In(CustomBigWin.Message msg, Transform bigWinT)
	{
		yield break;
	}

	public virtual IEnumerator Idle(CustomBigWin.Message msg, Transform bigWinT, bool clicked)
	{
		yield break;
	}

	public virtual IEnumerator Out(CustomBigWin.Message msg, Transform bigWinT, float animTime)
	{
		yield break;
	}

	public virtual void OnSkip()
	{
	}

	public virtual void OnCountUpFinished()
	{
	}
}
