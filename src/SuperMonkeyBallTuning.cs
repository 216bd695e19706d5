/*
 * A tuning asset for the monkey ball bonus: team colour, peg point modifiers, cannon angle and
 * speed with variance, and per-round info.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class SuperMonkeyBallTuning : ScriptableObject {
  [Header("Bonus Game")]
  public Color _teamColor;
  public bool _showCollisionNormals;

  public float _pegTeamMod;
  public float _pegIndividualMod;
  
  public float _cannonAngle;
  public float _cannonAngleVariance;

  public float _cannonInitialSpeed;
  public float _cannonInitialSpeedVariance;

  public int _numRounds;
  public SuperMonkeyBonusPeg.RoundInfo[] _roundInfo;
  /// <summary>
  /// Set from SuperMonkeyBonus.Awake to that bonus's tuning asset.
  /// </summary>
  public static SuperMonkeyBallTuning instance;
}
