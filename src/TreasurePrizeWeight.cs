/*
 * Holds one prize entry's type, pick weight, quantity and picked flag.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class TreasurePrizeWeight {
  public TreasurePrizeType _type;

  public int _weight;

  public double _quantity;

  public bool _wasPicked;
}
