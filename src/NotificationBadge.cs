/*
 * Shows a count on a badge: a positive number turns the backgrounds white and writes the digits,
 * while zero or a negative number clears both background colours and the text. Awake starts the
 * badge hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class NotificationBadge : MonoBehaviour
{
	[SerializeField]
	private SpriteRenderer spriteBg;
	[SerializeField]
	private Image imageBg;
	[SerializeField]
	private TextBoxProxy text;


	private void Awake()
	{
		SetBadgeNumber(0);
	}


	public void SetBadgeNumber(int number)
	{
		if (number <= 0)
		{
			HideBadge();
			return;
		}

		TextBoxProxy.SafeSetText(text, number.ToString());
		ShowBadge();

	}


	private void HideBadge()
	{
		if (spriteBg != null)
			spriteBg.color = Color.clear;
		if (imageBg != null)
			imageBg.color = Color.clear;
		TextBoxProxy.SafeSetText(text, string.Empty);
	}

	private void ShowBadge()
	{
		if (spriteBg != null)
			spriteBg.color = Color.white;
		if (imageBg != null)
			imageBg.color = Color.white;
	}
}
