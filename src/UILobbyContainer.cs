using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(global::UILobby))]
public class UILobbyContainer : MonoBehaviour
{
	/// <summary>
	/// Caches the UILobby that RequireComponent guarantees on this object, and on non-widescreen
	/// screens swaps the panel size for the tablet size.
	/// </summary>
	private void Awake()
	{
		this._lobby = base.GetComponent<global::UILobby>();
		if (!Brain._widescreen)
		{
			this._mainPanel.sizeDelta = this._tabletSizeDelta;
		}
	}

	private void OnDisable()
	{
		// Passing true lets hiding go through even mid state transition, so disabling always
		// releases the window block and escape handler.
		this.Hide(true);
	}

	private void GoBack()
	{
		this.Hide(false);
	}

	public void Show()
	{
		if (WindowManager.instance.IsBlocked())
		{
			return;
		}
		UiManager.instance._escapeKeyOverrideCb += new Action(this.GoBack);
		this._fader.gameObject.SetActive(true);
		this._shown = true;
		WindowManager.instance.AddWindowBlock("Showing fake window lobby");
		Vector3 upSize = Vector3.one * 1.02f;
		upSize.z = 1f;
		Vector3 downSize = Vector3.one * 0.99f;
		upSize.z = 1f;
		// Three chained linear tweens pop the panel: 1.02 over about 0.067s, 0.99 over 0.1s, back
		// to 1 over about 0.083s, then the lobby is shown.
		this._mainPanel.DOScale(upSize, 0.06667f).SetEase(Ease.Linear).OnComplete(delegate()
		{
			this._mainPanel.DOScale(downSize, 0.1f).SetEase(Ease.Linear).OnComplete(delegate
			{
				this._mainPanel.DOScale(Vector3.one, 0.0833f).SetEase(Ease.Linear).OnComplete(delegate
				{
					this._lobby.Show();
					Canvas.ForceUpdateCanvases();
				});
			});
		});
	}

	public void Hide(bool fromDisable = false)
	{
		// Keeps block and escape-callback removal paired with Show, so a repeated Hide does
		// nothing.
		if (!this._shown)
		{
			return;
		}
		// Escape-key or caller hides are ignored while the UI is transitioning.
		if (!fromDisable && UiManager.instance._inStateTransition)
		{
			return;
		}
		this._fader.gameObject.SetActive(false);
		this._shown = false;
		WindowManager.instance.RemoveWindowBlock("Hiding fake window lobby");
		UiManager.instance._escapeKeyOverrideCb -= new Action(this.GoBack);
	}

	public void ToggleCloseButton(bool active)
	{
		this._closeButton.SetActive(active);
	}

	public Image _fader;

	public RectTransform _mainPanel;

	public Vector2 _tabletSizeDelta;

	public GameObject _closeButton;

	private global::UILobby _lobby;

	private bool _shown;
}
