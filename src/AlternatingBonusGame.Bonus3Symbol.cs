using UnityEngine;

/// <summary>
/// Special custom mechanics that replaces bonus game when normal reels and cheat reels present
/// </summary>
public partial class AlternatingBonusGame
{
  [HideInInspector]
  public SymbolValue _bonus3Symbol;
}
