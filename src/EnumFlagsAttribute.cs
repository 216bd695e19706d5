using UnityEngine;

/// <summary>
/// Marker used to draw [Flags] enums in the inspector; it holds no state.
/// </summary>
public class EnumFlagsAttribute : PropertyAttribute
{
    /// <summary>
    /// Add this attribute before the declaration of any [Flags] enums
    /// you wish to show properly in the inspector.
    /// </summary>
    public EnumFlagsAttribute() { }
}
