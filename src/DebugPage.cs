/*
 * Spreads a list of debug buttons over two columns of a page. Setup stores the list and parents
 * any unparented button to the left column. Each OnEnable re-parents every non-null button by
 * index, and OnDestroy destroys the buttons' game objects, so they go away with the page.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DebugPage : MonoBehaviour 
{ 
	public int _itemsPerSide = 12;
	public RectTransform _leftSide;
	public RectTransform _rightSide;
	public RectTransform _mid;
	
	List<DebugButton>       _buttons;

	void Awake()
	{  
		if (GameSettings.instance._isSegaOrAtlanta) 
		{ 
			 
		}
	}
	
	public void Setup(List<DebugButton> buttons)
	{
		_buttons = buttons;
		
		if (_buttons != null)
		{
			for (int i = 0, arrLength = _buttons.Count; i < arrLength; i++)
			{
				DebugButton button = _buttons[i];
				if (button.transform.parent == null)
				{
					button.transform.SetParent(_leftSide);
				}
			}			
		}
	}
	
	void OnEnable()
	{
		if (_buttons != null)
		{
			for (int i = 0, arrLength = _buttons.Count; i < arrLength; i++)
			{
				// Indexes 0 through _itemsPerSide inclusive go left and the rest go right; passing
				// false to SetParent keeps local layout values instead of world position.
				RectTransform side = (i <= _itemsPerSide) ? _leftSide : _rightSide;
				DebugButton button = _buttons[i];
				if (button == null) continue;
				button.transform.SetParent(side, false);
			}			
		}
	}
	
	void OnDestroy()
	{
		if (_buttons != null)
		{
			for (int i = 0, arrLength = _buttons.Count; i < arrLength; i++)
			{
				DebugButton button = _buttons[i];
				if (button != null)
				{
					Destroy(button.gameObject);
				}
			}			
		}
	}
}
