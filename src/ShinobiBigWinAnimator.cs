/*
 * Plays a simple big win. In hides the outro object and the last-win text, then waits 0.8 s, and
 * Idle waits 0.5 s. Out shows the outro, shrinks _animatedT to zero over 0.3 s with an InBack
 * ease, waits 0.7 s and fades the last-win text back in.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class ShinobiBigWinAnimator : BigWinAnimator
{
	[SerializeField]
	private GameObject _outroObject;

	[SerializeField]
	private Transform _animatedT;

	public override IEnumerator In(BigWinText.CustomBigWin.Message msg, Transform bigWinT)
	{
		FCUtils.SafeSetStatus(this._outroObject, false);
		if (CreditBalance.instanceLastWin._textBox != null)
		{
			CreditBalance.instanceLastWin._textBox.FadeColor(0f, 0f, false);
		}
		yield return new WaitForSeconds(0.8f);
		yield break;
	}

	public override IEnumerator Idle(BigWinText.CustomBigWin.Message msg, Transform bigWinT, bool clicked)
	{
		yield return new WaitForSeconds(0.5f);
	}

	public override IEnumerator Out(BigWinText.CustomBigWin.Message msg, Transform bigWinT, float animTime)
	{
		FCUtils.SafeSetStatus(this._outroObject, true);
		this._animatedT.DOScale(0f, 0.3f).SetEase(Ease.InBack);
		yield return new WaitForSeconds(0.7f);
		if (CreditBalance.instanceLastWin._textBox != null)
		{
			CreditBalance.instanceLastWin._textBox.FadeColor(1f, 0.3f, false);
		}
		yield break;
	}
}
