/*
 * Chooses the mini-game prefab for the theme after the reels stop, according to which bonus symbol
 * triggered the alternating bonus mechanics. Init must run before ReelsHaveStopped, which reads
 * the mechanics that Init looks up.
 */
using UnityEngine;
using System.Collections;

public class AlternatingBonusGameFlow : FlowMechanics, IRequireSlotMachine
{
  [SerializeField]
  private GameObject _bonus1;
  [SerializeField]
  private GameObject _bonus2;
  [SerializeField]
  private GameObject _bonus3;

  private AlternatingBonusGame _mechanics;

  #region IRequireSlotMachine implementation

  public SlotMachine _slotMachine { get; set; }

  #endregion

  public override void Init(SlotMachineFlow flow)
  {
    base.Init(flow);

    _slotMachine = _flow._slotMachine;

    _mechanics = _slotMachine._model.GetCustomMechanics<AlternatingBonusGame>();

    if (_mechanics == null)
    {
      FC.Debug.LogError("AlternatingBonusGame: mechanics not found.");
    }
  }

  public override IEnumerator ReelsHaveStopped()
  {
    if (_mechanics._triggered)
    {
      // _bonus1 is the default when the triggered symbol matches none of the three bonus symbols.
      GameObject miniGamePrefab = _bonus1;

      if (_mechanics._triggeredSymbol == _mechanics._bonus1Symbol)
      {
        miniGamePrefab = _bonus1;
      }
      else if (_mechanics._triggeredSymbol == _mechanics._bonus2Symbol)
      {
        miniGamePrefab = _bonus2;
      }
      else if (_mechanics._triggeredSymbol == _mechanics._bonus3Symbol)
      {
        miniGamePrefab = _bonus3;
      }

      // Overwrites the theme's generic mini-game prefab; on a spin with no trigger, the previous
      // value stays.
      _slotMachine._model._themeConfig._genericMiniGamePrefab = miniGamePrefab;
    }

    yield break;
  }
}
