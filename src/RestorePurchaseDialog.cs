/*
 * A full-screen prompt whose three actions each disable the Buttons and hide the window; the
 * restore action also asks IAPManager to restore purchases. GetComponents reaches only Buttons on
 * this GameObject, not those on its children.
 */
using UnityEngine;
using UnityEngine.UI;

public class RestorePurchaseDialog : FullScreenWindow
{
	public void RestorePurchase()
	{
		IAPManager.instance.RestorePurchases();
		DisableAllButtons();
		Hide();
	}

	public void NoButtonPressed()
	{
		DisableAllButtons();
		Hide();
	}

	public void Close()
	{
		DisableAllButtons();
		Hide();
	}

	public void EnableAllButtons()
	{
		SetButtonsInteractable();
	}

	public void DisableAllButtons()
	{
		SetButtonsInteractable(false);
	}

	protected void SetButtonsInteractable(bool isInteractable = true)
	{
		System.Linq.Enumerable.ToList(GetComponents<Button>()).ForEach(i => i.interactable = isInteractable);
	}
}
