using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Scene-wide lookup from tag type to tag art, exposed through the static instance.
/// </summary>
public class ThemeTagsArtProvider : MonoBehaviour
{
	public ThemeSelectorTags.ThemeSelectorTagArt[]		_art;
	public static ThemeTagsArtProvider					instance;
	public MasteryStarsView _masterStarsPrefab;
	public bool _alwaysShowMasterStars = true;
	
	public GameObject _middleLocked;
	
	private Dictionary< ThemeSelectorTags.TagType, ThemeSelectorTags.ThemeSelectorTagArt > _themeArtDict;
	
	private void Awake()
	{
		instance					= this;
		
		// Prepare a dictionary over tag art anyway so that all config can be contained in the provider
		
		int len						= _art.Length;
		_themeArtDict				= new Dictionary< ThemeSelectorTags.TagType, ThemeSelectorTags.ThemeSelectorTagArt >(len);
		
		for( int i = 0, n = len; i < n; ++i )
		{
			// Dictionary.Add throws if two art entries share the same _tagType, so each tag type
			// may appear only once.
			_themeArtDict.Add(_art[i]._tagType, _art[i]);

		}
	}

	// Hook up tag, show us what we should show
	public ThemeSelectorTags.ThemeSelectorTagArt GetTag( ThemeSelectorTags.TagType tag )
	{
		ThemeSelectorTags.ThemeSelectorTagArt tagArt = null;
		// Returns null for tag types that have no art configured, so callers must handle a missing
		// tag.
		if ( _themeArtDict.TryGetValue(tag, out tagArt) )
		{
			return tagArt;
		}
		else 
		{
			return null;
		}
	}
}
