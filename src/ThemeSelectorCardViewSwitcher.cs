/*
 * Turns on only the card view whose style matches _style. On Awake the serialized value is used;
 * InitFromSettings replaces it when settings are given.
 */
using UnityEngine;

public class ThemeSelectorCardViewSwitcher : MonoBehaviour 
{
	public enum Style { Square, Tall };

	[System.Serializable]
	public class StyleView
	{
		public GameObject _view;
		public Style _style;
	}

	public Style 		_style;
	public StyleView[] 	_views;

	// Set cards art
	public void InitFromSettings(LobbyCardSettings cardSettings)
	{
		if (cardSettings != null)
		{
			_style = cardSettings._style;
		}

		for (int i = 0; i < _views.Length; i++)
		{
			StyleView sv = _views[i];
			// Null entries are skipped, and every view with a different style is deactivated.
			if (sv == null) continue;
			sv._view.SetActive(sv._style == _style);
		}
	}

	void Awake () 
	{
		InitFromSettings( null );
	}
}
