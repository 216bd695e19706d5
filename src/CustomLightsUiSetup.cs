/*
 * Applies a machine theme's visuals once the reel spin manager reports it is set up for a machine.
 * Each material entry first pushes its texture settings to the reel view. The lights UI then gets
 * the background, laughing head, one reel animation per position, VFX color textures and cabinet
 * style. After _startDelay, the laughing head animation and its sound may play.
 */
using System;
using UnityEngine;
using Sirenix.OdinInspector;

public class CustomLightsUiSetup : MonoBehaviour
{
    public MaterialContainer[] _materials;
    public Sprite _background;
    public GameObject _reelAnimation;
    public Vector2[] _reelAnimationPos;
    public Vector2 _laughingHeadScale = Vector2.one;
    public static bool useReelAnimation;
    public static bool useLaughingHead = false;
    /// <summary>
    /// The HideIf expressions read the static useLaughingHead flag, so these fields show in the
    /// inspector only while that flag is true.
    /// </summary>
    [HideIf("@useLaughingHead == false")] public SkeletonAnimation _laughingHead;
    [HideIf("@useLaughingHead == false")] public Vector2 _laughingHeadPos;
    public Texture2D _machineColors;
    public Texture2D _reelColors;
    public Texture2D _symbolColors;
    public UiManagerLights.Cabinet.Styles _cabinetStyle;
    public bool _playLaughingHeadOnMachineLoad;
    public float _startDelay;

    void Awake()
    {
        // Paired with the removal in OnDestroy; without it the manager would keep calling this
        // handler after the object is destroyed.
        ReelSpinManager.instance.OnReelSpinManagerSetUpForMachine += OnReelSpinManagerSetUpForMachine;
    }

    void OnReelSpinManagerSetUpForMachine()
    {
        for (int i = 0, cnt = _materials.Length; i < cnt; i++)
        {
            MaterialContainer mc = _materials[i];
            mc.SetMaterialSettings();
        }

        UiManagerLights uiManagerLights = UiManagerLights.instance;
        if (uiManagerLights != null)
        {
            uiManagerLights.SetBackground(_background);
            // A missing skeleton is passed on as null rather than dereferenced.
            uiManagerLights.SetLaughingHead(_laughingHead == null ? null : _laughingHead.gameObject,
                _laughingHeadPos, _laughingHeadScale, SlotMachine.instance._themeConfig._laughingHead);

            // Slots are created first so each index passed to SetReelAnimation below exists; two
            // positions give slots 0 and 1.
            uiManagerLights.SetupReelAnimations(_reelAnimationPos.Length);
            for (int i = 0; i < _reelAnimationPos.Length; i++)
            {
                uiManagerLights.SetReelAnimation(_reelAnimation, Vector2.one,
                    SlotMachine.instance._themeConfig._reelAnimation, _reelAnimationPos[i], i);
            }

            uiManagerLights.SetThemeVfx(_machineColors, _reelColors, _symbolColors,
                SlotMachine.instance._themeConfig._vfxColorSecondaryReels);
            uiManagerLights.SetSideCabinets(_cabinetStyle);

            HelperMethods.CallAfterDelay(() =>
            {
                // The flag is read when the delay ends, not when the call is scheduled.
                if (_playLaughingHeadOnMachineLoad)
                {
                    uiManagerLights.PlayLaughingHeadAnimation();
                    // Plays the first clip listed for the laughing head effect.
                    AudioPlayer.instance.PlaySoundEffect(ReelSpinManager.instance._audio._sfxDict[ReelSpinSFX.ThemeLaughingHead][0]);
                }
            }, _startDelay);
        }
        else
        {
            ZENLANIX.Debug.LogError("UiManagerLights is null.");
        }
    }

    void OnDestroy()
    {
        ReelSpinManager.instance.OnReelSpinManagerSetUpForMachine -= OnReelSpinManagerSetUpForMachine;
    }

    [Serializable]
    public class MaterialContainer
    {
        public Mat _material;
        public Texture _texture;
        public Vector2 _offset;
        public Vector2 _tiling = new Vector2(1, 1);

        public void SetMaterialSettings()
        {
            // ReelBg is the only enum value, so every entry sets the reel background.
            switch (_material)
            {
                case Mat.ReelBg:
                    ReelManagerView.instance.SetReelBackground(_texture, _tiling, _offset);
                    break;
            }
        }

        public enum Mat
        {
            ReelBg,
        }
    }
}
