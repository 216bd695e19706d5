/*
 * Renders a string as one UI Image per character, created as children of this object. Each text
 * change destroys the previous images and creates new ones named by character index; characters
 * the font lacks are skipped and leave no gap. With no font assigned nothing changes, not even the
 * stored text. The context menu entries set sample strings from the inspector.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SpriteFontTextMesh : MonoBehaviour
{
	public SpriteFont _font;
	public Material _imageMat;
	public bool _preserveAspect;
	
	private List<Image> _letters = new List<Image>();
	private string __text;
	
	public string _text
	{
		get { return __text; }
		set { UpdateText(value); }
	}

	public void UpdateText(string newVal)
	{
		if (_font == null)
		{
			return;
		}

		foreach (var img in _letters)
		{
			Destroy(img.gameObject);
		}
		
		_letters.Clear();
			
		__text = newVal;

		for (int i=0; i<__text.Length; i++)
		{
			var c = __text[i];
			var sprite = _font.GetLetter(c);
			if (sprite != null)
			{
				var go = new GameObject(i.ToString());
				var img = go.AddComponent<Image>();
				img.sprite = sprite._image;

				if (_imageMat != null)
				{
					img.material = _imageMat;
				}

				img.preserveAspect = _preserveAspect;
				go.transform.SetParent(transform, false);
				_letters.Add(img);
			}
		}
	}

	[ContextMenu("Set text \"Test\"")]
	public void TextTest() {
		_text = "Test";
	}
	
	[ContextMenu("Set text \"7\"")]
	public void Text7() {
		_text = "7";
	}
	
	[ContextMenu("Set text \"10\"")]
	public void Text10() {
		_text = "10";
	}
	
	[ContextMenu("Clear")]
	public void TextClear() {
		_text = string.Empty;
	}
}
