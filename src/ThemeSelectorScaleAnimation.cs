/*
 * Zooms a copy of the chosen lobby card to fullscreen behind black layers, then waits for the slot
 * machine to load before fading out and destroying its own game object. PlayAnimation starts the
 * coroutine only while the _animation handle is empty. The coroutine clones the card into the
 * popup sorting layer and tweens it with DOTween while fading both black layers in. It then holds
 * until the theme, and the paytable if configured, are ready, and finally fades the front layer to
 * clear.
 */
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ThemeSelectorScaleAnimation : ThemeSelectorAnimation
{
	public Image _backBlackLayer;

	public Image _frontBlackLayer;

	private Coroutine _animation;

	private bool _machineLoaded;

	public override void PlayAnimation(Transform newCard, SlotMachineLobbyConfig config)
	{
		if (this._animation == null)
		{
			this._animation = base.StartCoroutine(this.PlayAnimationCor(newCard));
		}
	}

	private IEnumerator PlayAnimationCor(Transform lobbyCard)
	{
		this._machineLoaded = false;
		this._backBlackLayer.color = Vector4.zero;
		this._frontBlackLayer.color = Vector4.zero;
		Transform newCard = GameObject.Instantiate(lobbyCard.gameObject).transform;
		newCard.SetParent(base.transform, false);
		newCard.position = lobbyCard.transform.position;
		Renderer[] renderers = newCard.GetComponentsInChildren<Renderer>();
		for (int i = 0; i < renderers.Length; i++)
		{
			renderers[i].sortingLayerName = "Popup";
			renderers[i].sortingOrder = -1;
		}
		SkeletonAnimation[] skeletonAnims = newCard.GetComponentsInChildren<SkeletonAnimation>();
		for (int j = 0; j < skeletonAnims.Length; j++)
		{
			skeletonAnims[j].enabled = true;
		}
		ThemeSelectorCard theme = lobbyCard.GetComponentInChildren<ThemeSelectorCard>();
		if (theme != null)
		{
			// Hides the original card's own animation while its copy is shown.
			theme._animationRoot.gameObject.SetActive(false);
		}
		DOTween.To(() => newCard.position, delegate(Vector3 pos)
		{
			newCard.position = pos;
		}, new Vector3(511.42f, 216.2f, 0f), 1f);
		DOTween.To(() => newCard.localScale, delegate(Vector3 scale)
		{
			newCard.localScale = scale;
		}, newCard.localScale * 6f, 1f);
		DOTween.To(() => this._backBlackLayer.color, delegate(Color bColor)
		{
			this._backBlackLayer.color = bColor;
		}, Color.black, 0.5f);
		DOTween.To(() => this._frontBlackLayer.color, delegate(Color bColor)
		{
			this._frontBlackLayer.color = bColor;
		}, Color.black, 1f).OnComplete(delegate
		{
			// The copy is destroyed once the 1 s front fade ends; the 1.1 s wait below covers all
			// of these tweens.
			UnityEngine.Object.Destroy(newCard.gameObject);
		});
		yield return new WaitForSeconds(1.1f);
		while (SlotMachine.instance == null || !SlotMachine.instance._themeLoaded)
		{
			yield return 1;
		}
		if (SlotMachine.instance._themeConfig._showPaytableOnStart)
		{
			// Stops waiting for the paytable after 5 s or as soon as a fullscreen window is open;
			// the check runs after each one-frame yield.
			DateTime safety = DateTime.UtcNow.AddSeconds(5.0);
			while (Paytable.instance == null || !Paytable.instance._isShown)
			{
				yield return 1;
				if (UiManager.instance._currentFullScreenWindow != null || DateTime.UtcNow > safety)
				{
					break;
				}
			}
		}
		this._backBlackLayer.gameObject.SetActive(false);
		DOTween.To(() => this._frontBlackLayer.color, delegate(Color bColor)
		{
			this._frontBlackLayer.color = bColor;
		}, Color.clear, 0.5f);
		yield return new WaitForSeconds(0.5f);
		this._animation = null;
		UnityEngine.Object.Destroy(base.gameObject);
		yield break;
	}
}
