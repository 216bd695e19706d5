/*
 * PropertyAttribute holding divider settings: a color name, a line thickness, a width fraction and
 * a space value. Each constructor overload sets a subset of these and leaves the rest at their
 * field defaults.
 */
using UnityEngine;

public class Divider : PropertyAttribute
{
	/// <summary>
	/// Defaults for any overload that omits a value: space 45, color "white", thickness 1, widthPct
	/// 0.85.
	/// </summary>
	public readonly float space = 45f;
	public readonly string col = "white";
	public readonly float thickness = 1;
	//the width percent of the divider width to the max width
	public float widthPct = .85f;

	public Divider(string col, float thickness, float widthPct, float space)
	{
		this.col = col;
		this.thickness = thickness;
		this.widthPct = widthPct;
		this.space = space;
	}

	public Divider(string col, float thickness, float widthPct)
	{
		this.col = col;
		this.thickness = thickness;
		this.widthPct = widthPct;
	}

	public Divider(string col, float thickness)
	{
		this.col = col;
		this.thickness = thickness;
	}

	public Divider(string col)
	{
		this.col = col;
	}

	/// <summary>
	/// The float-only overloads take widthPct first, while the string overloads put thickness right
	/// after col.
	/// </summary>
	public Divider(float widthPct, float thickness, float space)
	{
		this.widthPct = widthPct;
		this.thickness = thickness;
		this.space = space;
	}

	public Divider(float widthPct, float thickness)
	{
		this.widthPct = widthPct;
		this.thickness = thickness;
	}

	public Divider(float widthPct)
	{
		this.widthPct = widthPct;
	}

	public Divider()
	{
	}
}
