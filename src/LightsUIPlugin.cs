/*
 * Hands this prefab's bonus-area widgets (credit, multiplier and total texts, image, particle
 * effects and root) to the UiManagerLights singleton once the reel spin manager is set up for a
 * machine, then hides that area. Unplugging clears those references from the singleton again. The
 * setup event is subscribed in Start and unsubscribed in OnDestroy.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class LightsUIPlugin : UIPlugin, IRequireReelSpinManager
{
    public ReelSpinManager _reelSpinManager { get; set; }
    public UiManagerLights _ui { get; private set; }

    public TextBoxProxy _bonusCredits;
    public TextBoxProxy _bonusMultiplier;
    public TextBoxProxy _bonusTotal;
    public Image _bonusImage;
    public ParticleSystem[] _bonusImageVfx;
    public GameObject _bonusRoot;

    protected override void Start()
    {
        _reelSpinManager = ReelSpinManager.instance;
        _reelSpinManager.OnReelSpinManagerSetUpForMachine += OnReelSpinManagerSetUpForMachine;
    }

    protected override void OnDestroy()
    {
        _reelSpinManager.OnReelSpinManagerSetUpForMachine -= OnReelSpinManagerSetUpForMachine;
    }

    void OnReelSpinManagerSetUpForMachine()
    {
        _ui = UiManagerLights.instance;
        // When the singleton is missing, _ui stays null, so OnUnPlug later has nothing to clear.
        if(_ui == null)
        {
            FC.Debug.LogError("UiManagerLights is null.");
            return;
        }

        _ui._bonusCredits = _bonusCredits;
        _ui._bonusMultiplier = _bonusMultiplier;
        _ui._bonusTotal = _bonusTotal;
        _ui._bonusImage = _bonusImage;
        _ui._bonusImageVfx = _bonusImageVfx;
        _ui._bonusRoot = _bonusRoot;

        _ui.HideBonusArea();
    }

    protected override void OnPlug() {}

    protected override void OnUnPlug()
    {
        if(_ui == null)
            return;

        _ui._bonusCredits = null;
        _ui._bonusMultiplier = null;
        _ui._bonusTotal = null;
        _ui._bonusImage = null;
        _ui._bonusImageVfx = null;
        _ui._bonusRoot = null;
    }
}
