using UnityEngine;

/// <summary>
/// Special custom mechanics that replaces bonus game when normal reels and cheat reels present
/// </summary>
public partial class AlternatingBonusGame
{
  /// <summary>
  /// Set elsewhere when the bonus is triggered; read by the flow when the reels stop.
  /// </summary>
  [HideInInspector]
  public bool _triggered = false;

  [HideInInspector]
  public SymbolValue _bonus3Symbol;
}
