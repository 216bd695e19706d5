using UnityEngine;

/// <summary>
/// Just a symbol and some text.
/// </summary>
public class PaytableHighSymbol : MonoBehaviour
{
	public tk2dSprite _symbol;
	public TextBoxProxy _title;
	public TextBoxProxy _desc;

	/// <summary>
	/// Only the texts are filled; the sprite is left as set in the prefab.
	/// </summary>
	public void LoadSymbol(Symbol symbol)
	{
		_title.text = symbol._name.ToUpper();
		_desc.text = symbol._desc;
	}
}
