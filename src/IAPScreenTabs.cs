/*
 * Switches between tab pages. The chosen page's root is activated and its button image fades in
 * over _animTime, while every other page is deactivated and fades out. Start opens index 1 when
 * IAPScreenV2._showGems is set, otherwise index 0, with no fade.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class IAPScreenTabs : MonoBehaviour
{
	[System.Serializable]
	public class Page
	{
		public GameObject		_root;
		public Image			_buttonImage;
	}
	
	public Page[]				_pages;

	public float				_animTime;
	
	// Use this for initialization
	void Start ()
	{
		ShowTab(IAPScreenV2._showGems ? 1 : 0, true);
	}

	public void ShowTab(int index)
	{
		ShowTab(index, false);
	}
	
	public void ShowTab(int index, bool instant)
	{
		for (int i = 0; i < _pages.Length; ++i)
		{
			bool	show	= i == index;
			Page	page	= _pages[i];
			
			page._root.SetActive(show);
			
			// When instant is set, a zero duration is passed, so the fade applies at once.
			page._buttonImage.DOFade(show ? 1f : 0f, instant ? 0 : _animTime);
		}
	}
}
