/*
 * Marks a respin symbol with its jackpot: setup gets the jackpot type for the symbol's position
 * from the mechanic view, shows only the matching name object and reskins each animation to that
 * type's lowercase name.
 */
using System;
using UnityEngine;

public class CustomInstaPayRespinsJackpotPrizes : JackpotSymbolBase
{
    public GameObject[] _jackpotNames;
    public SkeletonAnimation[] _skels;

    private CustomInstaPayRespinsView _mechanicView;

    private void Awake()
    {
        _mechanicView = SlotMachine.instance.GetMechanicsView<CustomInstaPayRespinsView>();
    }

    public override void SetupData(SymbolPosition pos)
    {
        ToggleJackpotNames(pos, true);
    }

    public void ToggleJackpotNames(SymbolPosition position, bool isJackpot)
    {
        // The enum value doubles as the array index, so type value 2 shows only _jackpotNames[2];
        // with isJackpot false, -1 hides every name.
        int index = -1;
        CustomInstaPayRespins.InstaPayJackpotTypes jackpotType = CustomInstaPayRespins.InstaPayJackpotTypes.None;
        if (isJackpot)
        {
            jackpotType = _mechanicView.GetJackpotTypeForPosition(position);
            index = (int)jackpotType;
        }

        for (int i = 0, count = _jackpotNames.Length; i < count; i++)
            _jackpotNames[i].SetActive(i == index);

        if (isJackpot)
        {
            for (int i = 0, count = _skels.Length; i < count; i++)
            {
                _skels[i].initialSkinName = jackpotType.ToString().ToLower();
                // Reset makes the new initial skin take effect.
                _skels[i].Reset();
            }
        }
    }
}
