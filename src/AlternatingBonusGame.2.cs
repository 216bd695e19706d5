using UnityEngine;

/// <summary>
/// Special custom mechanics that replaces bonus game when normal reels and cheat reels present
/// </summary>
public class AlternatingBonusGame : CustomMechanics
{
  /// <summary>
  /// Set elsewhere when the bonus is triggered; read by the flow when the reels stop.
  /// </summary>
  [HideInInspector]
  public bool _triggered = false;

  [HideInInspector]
  public string _triggeredSymbol;
  [HideInInspector]
  public string _bonus1Symbol;
  [HideInInspector]
  public string _bonus2Symbol;
  [HideInInspector]
  public string _bonus3Symbol;
}
