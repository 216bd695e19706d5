// Stand-in for Unity UI Extensions (UnityEngine.UI.Extensions): snaps a horizontal scroll rect
// to whole pages, one page a child of its content.
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
	public class HorizontalScrollSnap : MonoBehaviour
	{
		private ScrollRect _scroll_rect;
		private int _screens = 1;

		void Start()
		{
			Refresh();
		}

		/// <summary>
		/// Counts the pages again, after children were added to or taken from the content.
		/// </summary>
		public void Refresh()
		{
			_scroll_rect = GetComponent<ScrollRect>();
			_screens = _scroll_rect != null && _scroll_rect.content != null ? Mathf.Max(1, _scroll_rect.content.childCount) : 1;
		}

		/// <summary>
		/// The page nearest the scroll position.
		/// </summary>
		public int CurrentScreen()
		{
			if (_scroll_rect == null || _screens <= 1) return 0;
			return Mathf.Clamp(Mathf.RoundToInt(_scroll_rect.horizontalNormalizedPosition * (_screens - 1)), 0, _screens - 1);
		}
	}
}
