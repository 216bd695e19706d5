using UnityEngine;

/// <summary>
/// Allowed (helpful) type of symboltype for lifetime of a spin.
/// </summary>
public enum SymbolType
{
	/// <summary>
	/// Declared ascending as Low 0, Mid 1, Hi 2, so numeric comparison follows this order.
	/// </summary>
	Low, 
	Mid,
	Hi
}
