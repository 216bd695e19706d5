/*
 * Draws one payline on a grid of Image parts. Set picks the layout for the reels configuration,
 * shows its root and hides the others, and writes the line's index. It then colors each part the
 * line passes through. Parts are ordered reel by reel, with one part per row.
 */
using UnityEngine;
using UnityEngine.UI;

public class PaytablePayline : MonoBehaviour
{
	[System.Serializable]
	public class Layout
	{
		public ReelsConfig.ReelsConfiguration _config;
		public Image[] _parts;
		public Transform _root;
	}

	public Layout[] _layouts;

	public Image _bg;
	public TextBoxProxy _text;
	public bool _hideSlots;

	[HideInInspector] public Transform _t;

	void Awake()
	{
		_t = transform;
	}

	public void Set(int index, ReelsConfig.ReelsConfiguration reelsConfig, int[] pos, Color color)
	{
		Layout currentLayout = System.Array.FindLast(_layouts, l => l._config == reelsConfig);
		// Layouts other than the match are hidden, and ones sharing the matched root are kept
		// visible.
		foreach (Layout layout in _layouts)
		{
			if (layout._config == reelsConfig)
			{
				currentLayout = layout;
				layout._root.gameObject.SetActive(true);
			}
			else if(currentLayout != null && currentLayout._root != layout._root)
			{
				layout._root.gameObject.SetActive(false);
			}
		}

		if (currentLayout == null)
		{
			ZENLANIX.Debug.LogError("Layout is null or not supported : " + reelsConfig);
			return;
		}

		_text.text = index.ToString();

		// Three rows is the default; only Config4x5 uses four, so any other configuration is read
		// as three rows.
		int reelCount = 3;
		if (reelsConfig == ReelsConfig.ReelsConfiguration.Config3x5 ||
			reelsConfig == ReelsConfig.ReelsConfiguration.Config3x5_3D ||
			reelsConfig == ReelsConfig.ReelsConfiguration.Config3x3 ||
			reelsConfig == ReelsConfig.ReelsConfiguration.Config3x5_Mobius_Stencil)
		{
			reelCount = 3;
		}
		else if (reelsConfig == ReelsConfig.ReelsConfiguration.Config4x5)
		{
			reelCount = 4;
		}

		for (int i = 0; i < currentLayout._parts.Length; i++)
		{
			// With three rows, part 7 is reel 2, row 1, and it takes the color when pos[2] is 1.
			int reel = i / reelCount;
			int row = i % reelCount;

			// pos holds one row per reel, so it needs an entry for every reel the parts cover.
			if (pos[reel] == row)
			{
				currentLayout._parts[i].color = color;
			}
			else if(_hideSlots)
			{
				// With _hideSlots, parts off the line turn fully transparent; without it, they
				// keep whatever color they had.
				currentLayout._parts[i].color = new Color(1, 1, 1, 0);
			}
		}
	}
}
