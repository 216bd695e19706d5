/// <summary>
/// A big symbol of a reel set: one symbol covering _width reels and _height rows, its top left
/// cell at _position on the big symbol strip.
/// </summary>
public class BigSymbolData
{
	public SymbolValue _value;
	public SymbolPosition _position = new SymbolPosition();
	public int _width = 1;
	public int _height = 1;

	public string ToFancyString()
	{
		return string.Format("{0} at {1} size {2}x{3}", _value, _position, _width, _height);
	}
}
