/*
 * Shows a paylines page whose body is one ready-made string; a wrong argument count or type is
 * logged and leaves the text unchanged.
 */
using UnityEngine;

public class LayoutPaylines1024 : PaytablePage
{
	public Transform _root;
	public TextBoxProxy _caption;
	public TextBoxProxy _text;

	public override void SetData(PaytablePage page, params object[] data)
	{
		if(data == null || data.Length != 1)
		{
			ZENLANIX.Debug.LogError("Wrong arguments.");
			return;
		}

		string bodyText = data[0] as string;
		if(bodyText == null)
		{
			ZENLANIX.Debug.LogError("Wrong argument type.");
			return;
		}
		
		_text.text = bodyText;
	}
	
	/// <summary>
	/// Only details reaches the caption box, and the base fields are left untouched.
	/// </summary>
	public override void SetCaption(string caption, string details = "")
	{
		if(_caption != null)
		{
			_caption.text = details;
		}
	}
}
