/*
 * Shows a title and body in a full-screen window and reports which button closed it through a
 * one-shot callback. Hide() with a callback still pending is routed to ButtonClicked("cancel"), so
 * closing the window without pressing a button still reports "cancel".
 */
using System;
using UnityEngine;

public class MessageBoxDialog : FullScreenWindow
{
	public TextBoxProxy _title1;
	public TextBoxProxy _bodyText;

	public TextBoxProxy _yesButtonText;
	public TextBoxProxy _noButtonText;


	Action<string> _dialogClosedCb;

	public MessageBoxDialog()
	{
	}

	public override void Awake()
	{
		base.Awake();
	}


	public override void Start()
	{
		base.Start();
		DoneLoading();
	}


	public void SetData(string title, string bodyText, Action<string> callback = null)
	{
		if (_title1 != null)
		{
			_title1.text = title;
		}

		if (_bodyText != null)
		{
			_bodyText.text = bodyText;
		}

		_dialogClosedCb = callback;

	}
	public override void Hide()
	{
		if (_dialogClosedCb != null)
		{
			ButtonClicked("cancel");
			return;
		}

		base.Hide();
	}

	public void ButtonClicked(string buttonId)
	{
		if (_dialogClosedCb != null)
		{
			// The field is cleared before the callback runs, so a Hide or click made from inside
			// the callback can't deliver it a second time.
			Action<string> cb = _dialogClosedCb;
			_dialogClosedCb = null;
			cb(buttonId);
		}
		Hide(true);
	}
}
