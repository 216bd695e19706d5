/*
 * Font asset mapping characters to sprites. GetLetter scans _letters in order and returns the
 * first entry whose sprite name equals the string, or whose non-empty _character does; otherwise
 * null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

[CreateAssetMenu]
public class SpriteFont : ScriptableObject
{
	[Serializable]
	public class Letter
	{
		public Sprite _image;
		public string _character;
	}
	
	public List<Letter> _letters = new List<Letter>();
	public float _characterSpacing = 1;
	
	public Letter GetLetter(char letter)
	{
		return GetLetter(letter.ToString());
	}

	public Letter GetLetter(string letter)
	{
		for (int i = 0; i < _letters.Count; i++)
		{
			var l = _letters[i];
			if (letter == l._image.name || l._character.IsNotEmpty() && letter == l._character)
			{
				return _letters[i];
			}
		}

		return null;
	}
}
