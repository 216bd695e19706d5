/// <summary>
/// Holds a primary and a secondary integer tag; ToString joins them with a space, so (3, 7) gives
/// "3 7".
/// </summary>
public class ThemeTagData
{
	public int _primaryTag;

	public int _secondaryTag;

	public ThemeTagData()
	{
	}

	public ThemeTagData(int primaryTag, int secondaryTag)
	{
		this._primaryTag = primaryTag;
		this._secondaryTag = secondaryTag;
	}

	public override string ToString()
	{
		return string.Format("{0} {1}", this._primaryTag, this._secondaryTag);
	}
}
