using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sets a sprite on a UI Image and/or a SpriteRenderer, and text on a text box, logging an error
/// when the needed target is missing.
/// </summary>
public class ImageAndTextBox : MonoBehaviour
{
	public Image _image;
	public SpriteRenderer _sprite;
	public TextBoxProxy _text;

	public void Set(Sprite sprite)
	{
		if(_image != null)
		{
			_image.sprite = sprite;
		}

		if(_sprite != null)
		{
			_sprite.sprite = sprite;
		}

		// The sprite goes to every target that is set, and an error is logged only when both
		// targets are missing.
		if(_sprite == null && _image == null)
		{
			ZENLANIX.Debug.LogError ("Image is null", this);
		}
	}

	public void Set(string text)
	{
		if(_text != null)
		{
			_text.text = text;
		}
		else
		{
			ZENLANIX.Debug.LogError ("Textbox is null", this);
		}
	}

	public void Set(Sprite sprite, string text)
	{
		Set(sprite);
		Set(text);
	}
}
