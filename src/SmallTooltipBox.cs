/*
 * Shows small tooltips keyed by an id, loading each from a prefab asynchronously and tracking live
 * ones in a static dictionary. A repeated request for the same id toggles the existing tooltip
 * instead of loading another. Showing scales it up and schedules an automatic hide after two
 * seconds; hiding scales it down, then destroys it and removes its entry.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class SmallTooltipBox : MonoBehaviour
{
	public Transform _t;
	public TextBoxProxy _txt;
	private      System.Action                            _onClick;
	private      string                                   _uniqueId;
	private      bool                                     _isShown;
	/// <summary>
	/// Holds one live tooltip per id; entries are added when the load finishes and removed when the
	/// hide tween completes.
	/// </summary>
	private static Dictionary<string, SmallTooltipBox> _instances = new Dictionary<string, SmallTooltipBox>();

	public static void SetupAndShow(string uniqueId, string txt, System.Action<GameObject> setPosition, System.Action onClick)
	{
		if (_instances.TryGetValue(uniqueId, out SmallTooltipBox instance))
		{
			instance.Toggle();
			return;
		}

		AsynchronousLoadingManager._instance.RequestGameObjectLoad(GameSettings.instance._footprint.tooltip, true, (go) =>
		{
			var smallTooltip = go.GetComponent<SmallTooltipBox>();
			_instances.Add(uniqueId, smallTooltip);
			setPosition(go);
			smallTooltip._txt.text = txt;
			smallTooltip._onClick  = onClick;
			smallTooltip._uniqueId = uniqueId;

			// Scale starts at zero so Show grows it from nothing.
			smallTooltip._t.transform.localScale = Vector3.zero;
			smallTooltip.Show();
		});
			
	}

	public void OnClick()
	{
		_onClick?.Invoke();
		Hide();
	}
	

	void Toggle()
	{

		if (_isShown)
		{
			Hide();
		}
		else
		{
			Show();
		}
	}

	void Show()
	{
		_isShown = true;
		// All tweens use the id, so this kill cancels a pending auto-hide or a running shrink
		// before growing again.
		DOTween.Kill(_uniqueId);
		_t.DOScale(Vector3.one, 0.3f).SetId(_uniqueId).OnComplete(() =>
		{
			// Two seconds after fully growing, the tooltip hides itself.
			DOVirtual.DelayedCall(2, Hide).SetId(_uniqueId);
		});
	}

	void Hide()
	{
		_isShown = false;
		DOTween.Kill(_uniqueId);
		_t.DOScale(Vector3.zero, 0.3f).SetId(_uniqueId).OnComplete(()=>
		{
			// Removing the entry lets the next request with this id load a new tooltip.
			Destroy(gameObject);
			_instances.Remove(_uniqueId);
		});
	}
}
