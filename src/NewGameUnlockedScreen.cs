/*
 * Every initializer goes through Show, which sets the title and description, shows or hides the
 * buttons, and first hides the chest root and theme title. The new-game and chest paths then turn
 * back on only the part they fill, so one screen can serve any kind of unlock without leftovers
 * from an earlier one.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows what a level-up unlocked: a new game, a pinata, a chest, the tournaments or a free max bet.
/// Each Set/Init picks the title and fills the parts of that kind. _finished turns true once the
/// screen is hidden.
/// </summary>
public class NewGameUnlockedScreen : WindowV2
{
	/// <summary>
	/// Set when the screen finishes hiding and never cleared in this class.
	/// </summary>
	public static bool _finished;

	public TextBoxProxy _title;
	public TextBoxProxy _description;
	public Image _themeTitle;
	public GameObject _buttons;
	public QuestChestInfo.View _chestView;
	public GameObject _chestRoot;

	public string _newGameTitle = "NEW GAME UNLOCKED!";
	public string _pinataTitle = "NEW PINATA UNLOCKED!";
	public string _chestTitle = "NEW CHEST UNLOCKED!";
	public string _tournamentsTitle = "TOURNAMENTS UNLOCKED!";
	public string _freeMaxBetTitle = "FREE MAX BET EARNED!";

	public void Set(string themeId, bool removeButtons, string description, bool showDescriptions)
	{
		// Show hides the theme title first, so it reappears only when a sprite for themeId loads.
		Show(_newGameTitle, showDescriptions ? description : string.Empty, removeButtons);
		if (_themeTitle != null)
		{
			Sprite sprite = ResourcesHelper.LoadUnlockTitle(themeId);
			_themeTitle.sprite = sprite;
			_themeTitle.gameObject.SetActive(sprite != null);
		}
	}

	public void Set(int pinataRank, bool removeButtons)
	{
		// Rank 3 reads "Pinata rank 3".
		Show(_pinataTitle, "Pinata rank " + pinataRank, removeButtons);
	}

	public void InitChestUnlock(QuestChestInfo chestInfo)
	{
		// Buttons always show here; Show hides the chest root, which the next step turns back on.
		Show(_chestTitle, chestInfo._name, false);
		if (_chestRoot != null)
		{
			_chestRoot.SetActive(true);
		}
		if (_chestView != null)
		{
			_chestView.Fill(chestInfo);
		}
	}

	public void InitTournamentsUnlocked(bool removeButtons)
	{
		Show(_tournamentsTitle, string.Empty, removeButtons);
	}

	public void InitFreeMaxBet()
	{
		Show(_freeMaxBetTitle, string.Empty, false);
	}

	void Show(string title, string description, bool removeButtons)
	{
		if (_title != null)
		{
			_title.text = title;
		}
		if (_description != null)
		{
			_description.text = description;
			// An empty description hides its box, as it is for tournaments and free max bet.
			_description.gameObject.SetActive(!string.IsNullOrEmpty(description));
		}
		if (_buttons != null)
		{
			_buttons.SetActive(!removeButtons);
		}
		if (_chestRoot != null)
		{
			_chestRoot.SetActive(false);
		}
		if (_themeTitle != null)
		{
			_themeTitle.gameObject.SetActive(false);
		}
	}

	protected override void OnAfterHide()
	{
		base.OnAfterHide();
		_finished = true;
	}
}
