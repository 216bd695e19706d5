/*
 * Shared settings for the single-symbol reel respin mechanics, including whether bonus reels
 * apply.
 */
using UnityEngine;

public class SingleSymbolReelRespinsBase : CustomMechanics {

    public const string SPIN_TAG = "special-respins";

    public int _freeSpinsAmount;
    [HideInInspector]
    public bool _useBonusRespinReels;
    [HideInInspector]
    public bool _usedBonusReels;
}
