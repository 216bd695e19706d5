/*
 * Defines the kinds of theme card tags and their inspector-editable art, with a test for the VIP
 * tags.
 */
using System;
using UnityEngine;

public class ThemeSelectorTags
{
	public static bool IsVipTag(ThemeSelectorTags.TagType tag)
	{
		// Values 12 to 19 are VIPGold through VIPAmethyst, so reordering the enum changes this
		// test.
		return (int)tag >= 12 && (int)tag <= 19;
	}

	public enum TagType
	{
		None,
		New,
		BonusXp,
		LimitedTime,
		Paylines1024,
		ProgressiveBonus,
		NeedsMoreKeys,
		ComingSoon,
		UnlockLevel,
		UnlockNow,
		Hot,
		Featured,
		VIPGold,
		VIPPlatinum,
		VIPDiamond,
		VIPRuby,
		VIPEmerald,
		VIPSapphire,
		VIPTopaz,
		VIPAmethyst
	}

	[Serializable]
	public class ThemeSelectorTagArt
	{
		public ThemeSelectorTags.TagType _tagType;

		public string _text;

		public Transform _tagPrefab;

		public Sprite _sprite;

		public Sprite _background;
	}
}
