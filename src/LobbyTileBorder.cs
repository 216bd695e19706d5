/*
 * Switches which border child of a tile is visible (normal, locked, or one of two VIP variants)
 * and shows or hides a tagline box with its background. SetUpBorder hides every border for promos,
 * or otherwise moves the borders to the front of the sibling list. SetBorderForTag stores the tag,
 * and ToggleTagline later uses it to keep the tagline hidden for VIP tags.
 */
using UnityEngine;

public class LobbyTileBorder : MonoBehaviour
{
	[SerializeField]
	private Transform _normalBorder;

	[SerializeField]
	private Transform _lockedBorder;

	[SerializeField]
	private Transform _tempVipBorder;

	[SerializeField]
	private Transform _tempVipBorder2;

	[SerializeField]
	private TextBoxProxy _tagLineTextBox;

	[SerializeField]
	private Transform _tagLineTextBoxBg;

	private ThemeSelectorTags.TagType _borderTag;

	public void SetUpBorder(bool isPromo)
	{
		if (isPromo)
		{
			_normalBorder.SafeSetStatus(false);
			_lockedBorder.SafeSetStatus(false);
			_tempVipBorder.SafeSetStatus(false);
			_tempVipBorder2.SafeSetStatus(false);
			return;
		}

		// Each SetAsFirstSibling pushes the item to the front, so the final order is locked,
		// normal, tagline background, tagline, VIP border, VIP platinum border, ahead of any other
		// children.
		if (_tempVipBorder != null)
		{
			_tempVipBorder2.SetAsFirstSibling();
			_tempVipBorder.SetAsFirstSibling();
			if (_tagLineTextBox != null)
			{
				_tagLineTextBox.transform.SetAsFirstSibling();
			}
			if (_tagLineTextBoxBg != null)
			{
				_tagLineTextBoxBg.transform.SetAsFirstSibling();
			}
		}
		
		_normalBorder.SetAsFirstSibling();
		_lockedBorder.SetAsFirstSibling();
	}

	public void ToggleLockedBorder(bool active)
	{
		_normalBorder.SafeSetStatus(!active);
		_lockedBorder.SafeSetStatus(active);
		_tempVipBorder.SafeSetStatus(false);
		_tempVipBorder2.SafeSetStatus(false);
	}

	public void SetBorderForTag(ThemeSelectorTags.TagType tagType)
	{
		_borderTag = tagType;

		// Every border is hidden first, so at most the border of the branch taken is shown; a tag
		// matching no branch leaves all borders off.
		_normalBorder.SafeSetStatus(false);
		_lockedBorder.SafeSetStatus(false);
		_tempVipBorder.SafeSetStatus(false);
		_tempVipBorder2.SafeSetStatus(false);

		if (tagType == ThemeSelectorTags.TagType.ComingSoon)
		{
			_lockedBorder.SafeSetStatus(true);
		}
		else if (tagType == ThemeSelectorTags.TagType.VIPPlatinum)
		{
			_tempVipBorder2.SafeSetStatus(true);
			ToggleTagline(false);
		}
		else if (ThemeSelectorTags.IsVipTag(tagType))
		{
			_tempVipBorder.SafeSetStatus(true);
			ToggleTagline(false);
		}
	}

	public void SetTagLineText(string text)
	{
		_tagLineTextBox.text = text;
	}

	public void ToggleTagline(bool active)
	{
		if (ThemeSelectorTags.IsVipTag(_borderTag))
		{
			active = false;
		}

		_tagLineTextBox.SafeSetStatus(active);
		_tagLineTextBoxBg.SafeSetStatus(active);
	}
}
