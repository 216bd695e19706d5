/// <summary>
/// Three overlay replacement kinds, with None as the zero default.
/// </summary>
public enum OverlayReplacementType
{
	None,
	Special,
	Payline
}
