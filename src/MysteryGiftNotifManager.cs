/*
 * Slides a next-mystery-gift banner on screen and back off. The first Show loads the banner prefab
 * from the footprint path asynchronously and caches its view, and later calls reuse it. The
 * coroutine runs on Brain and holds _shown for its whole run so overlapping calls return early.
 * Nothing is shown when no next gift exists.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public static class MysteryGiftNotifManager
{
	private static MysteryGiftNotification 	_view;
	private static GameObject				_viewGo;
	private static bool						_loading;
	private static bool						_shown;

	public static void Show()
	{
		if(_loading)	return;
		if((int)MysteryGiftModel._nextGift.lvl <= 0) return;

		if(_view == null)
		{
			if(!string.IsNullOrEmpty( GameSettings.instance._footprint.mysteryGiftNotif )) 
			{
				AsynchronousLoadingManager._instance.RequestGameObjectLoad( GameSettings.instance._footprint.mysteryGiftNotif, true, OnViewCreated, null );
			}
		}
		else if(!_shown)
		{
			Brain.instance.StartCoroutine( ShowCor() );
		}
	}

	private static void OnViewCreated(GameObject go)
	{
		_viewGo 	= go;
		_view 		= go.GetComponentInChildren<MysteryGiftNotification>();
		_viewGo.gameObject.SetActive(false);
		_loading = false;
		Brain.instance.StartCoroutine(ShowCor());
	}

	private static IEnumerator ShowCor()
	{
		if(_shown) yield break;
		if((int)MysteryGiftModel._nextGift.lvl <= 0) yield break;

		// Show.
		_shown = true;

		// Waits until any level-up animation has ended, checking every two frames, then pauses one
		// more second.
		while(LevelUpAnimationBase._shown)
		{
			yield return 1;
			yield return 1;
		}
		
		yield return new WaitForSeconds(1f);

		_viewGo.gameObject.SetActive(true);
		// Puts the panel at its off-screen x first, so the tween slides it in to the on-screen x,
		// holds it for _onScreenTime, then slides it back out.
		_view._rootPanel.anchoredPosition = new Vector2(_view._offScreenXPos, _view._rootPanel.anchoredPosition.y);
		_view.SetLevel((int)MysteryGiftModel._nextGift.lvl);
		
		Tween tween = DOTween.To(()=> _view._rootPanel.anchoredPosition, x=> _view._rootPanel.anchoredPosition = x, new Vector2(_view._onScreenXPos, _view._rootPanel.anchoredPosition.y), _view._showTime)
			.SetEase(_view._showEase);
		
		yield return tween.WaitForCompletion();
		
		yield return new WaitForSeconds(_view._onScreenTime);
		
		tween = DOTween.To(()=> _view._rootPanel.anchoredPosition, x=> _view._rootPanel.anchoredPosition = x, new Vector2(_view._offScreenXPos, _view._rootPanel.anchoredPosition.y), _view._hideTime)
			.SetEase(_view._hideEase);
		
		yield return tween.WaitForCompletion();
		
		_viewGo.gameObject.SetActive(false);

		_shown = false;
	}
}
