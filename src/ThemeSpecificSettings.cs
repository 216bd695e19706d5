/*
 * Holds a theme's unlock settings. The condition is a flag set, so keys and level can both be
 * required, and each is tested with a bitwise mask.
 */
using System;
using UnityEngine;

[Serializable]
public class ThemeSpecificSettings
{
	public SlotMachineLobbyConfig _theme;

	[SerializeField]
	[EnumFlags]
	public UnlockCondition _unlockCondition = UnlockCondition.KeyCount;

	public int _unlockLevel;

	public int _unlockKeys;

	public bool RequiresKeys()
	{
		return (_unlockCondition & UnlockCondition.KeyCount) != 0;
	}

	public bool RequiresLevel()
	{
		return (_unlockCondition & UnlockCondition.Level) != 0;
	}
}
