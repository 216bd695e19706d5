/*
 * Shows a Texture2D in a RawImage and sizes it to the texture's aspect ratio. Awake loads a
 * texture assigned in the inspector, and LoadTexture raises OnLoad after each load. OnDestroy
 * destroys the texture only when _textureOwner is set, and LoadTexture clears that flag.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FCQuadSprite : MonoBehaviour
{
	public RawImage _image;
	public Texture2D _tex;
	public float _texWidth;
	public float _texHeight;
	protected bool _textureOwner = false;
	
	public event Action OnLoad;
	
	protected virtual void Awake()
	{
		if (_tex != null)
		{
			LoadTexture(_tex, _texWidth, _texHeight);
		}
	}
	
	public void LoadTexture(Texture2D tex, float width = 0, float height = 0, bool preserveAspectRatio = true, bool useNativeSize = false)
	{
		if (tex == null)
		{
			ZENLANIX.Debug.LogError("FCQuadSprite: LoadTexture: texture is null! " + gameObject.name);
		}
		_tex = tex;
		_textureOwner = false;
		_texWidth = _tex.width;
		_texHeight = _tex.height;
		
		_image.texture = tex;
		if (useNativeSize)
		{
			_image.SetNativeSize();
		}
		else
		{
			RectTransform rt = _image.GetComponent<RectTransform>();
			if (preserveAspectRatio)
			{
				// Height is kept and width scaled: a 200x100 texture in a rect 50 high gets width
				// 100.
				rt.sizeDelta = new Vector2(_texWidth / _texHeight * rt.sizeDelta.y, rt.sizeDelta.y);
			}
		}
		if (OnLoad != null)
		{
			OnLoad();
		}
	}
	
	protected virtual void OnDestroy()
	{
		if (_tex != null)
		{
			if (_textureOwner)
			{
				Destroy(_tex);
			}
			_tex = null;
		}
	}
}
