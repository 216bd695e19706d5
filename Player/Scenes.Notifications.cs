// Part of the start: the win notifications that the game loads with the lobby (footprint
// winNotifications; WinNotification.instance, which the big-win step and the admin panel call): a
// panel that slides in with the winner's name, picture, theme and coins. A placeholder holding the
// game's own component and the fields it reads.
using UnityEngine;
using UnityEngine.UI;

namespace GamePlayer
{
	public static partial class Scenes
	{
		static void RegisterWinNotifications(PrefabFootprintConfig footprint)
		{
			GameObject go = Template("WinNotifications", typeof(RectTransform));
			WinNotification notification = go.AddComponent<WinNotification>();
			GameObject panel = Child(go, "Panel");
			notification._panel = panel.GetComponent<RectTransform>();
			notification._banner = Child(panel, "Banner", typeof(Image)).GetComponent<Image>();
			notification._bg = Child(panel, "Background", typeof(Image)).GetComponent<Image>();
			notification._guestContainter = Child(panel, "Guest").GetComponent<RectTransform>();
			notification._guestImage = Child(notification._guestContainter.gameObject, "Image", typeof(Image)).GetComponent<Image>();
			notification._fbImage = Child(panel, "FacebookImage", typeof(RawImage)).GetComponent<RawImage>();
			notification._name = Text(panel, "Name");
			notification._theme = Text(panel, "Theme");
			notification._coinAmount = Text(panel, "Coins");
			notification._xHidden = -600f;
			notification._xShown = 0f;
			notification._showTimeSeconds = 5f;
			footprint.winNotifications = Window(go);
		}
	}
}
