/*
 * Recolours named groups of text boxes and sprites. ApplyColor finds the group with the given name
 * and sets the colour of its non-null members. ApplyDefaults applies each default entry whose name
 * isn't excluded, so a caller can apply its own settings first and let defaults fill in the
 * remaining groups.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using UnityEngine;

public class CustomSlotMachineParts : MonoBehaviour
{
	[Serializable]
	public class GroupSettings
	{
		public string _name;
		public Color _color;
	}

	[Serializable]
	public class ColorGroup
	{
		public string _name;
		public List<TextBoxProxy> _texts = new List<TextBoxProxy>();
		public List<SpriteRenderer> _sprites = new List<SpriteRenderer>();
	}

	public List<ColorGroup> _groups = new List<ColorGroup>();
	public List<GroupSettings> _defaultSettings = new List<GroupSettings>();

	public void ApplyColor(string groupName, Color color)
	{
		foreach (ColorGroup group in _groups) {
			if (group._name == groupName) {
				foreach (TextBoxProxy text in group._texts) {
					if (text != null) {
						text.color = color;
					}
				}
				foreach (SpriteRenderer sprite in group._sprites) {
					if (sprite != null) {
						sprite.color = color;
					}
				}
				// Stops at the first match, so a later group with the same name is never coloured.
				break;
			}
		}
	}

	public void ApplySettings(GroupSettings settings)
	{
		ApplyColor(settings._name, settings._color);
	}

	public void ApplyDefaults(List<string> exclude)
	{
		foreach (GroupSettings defaultSetting in _defaultSettings) {
			if (!exclude.Contains(defaultSetting._name)) {
				ApplySettings(defaultSetting);
			}
		}
	}
}
