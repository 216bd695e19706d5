/*
 * Shows multiplier pop-ups over wild symbols once the WildsMultiplier mechanic has triggered.
 * Awake subscribes to the slot machine's reels-stopped, reset and payline events, and OnDestroy
 * removes them. Start also hooks the land-animation filter when a SymbolLandAnimationContainer
 * sits on the same object. After the reels stop, each wild entry gets a WildsMultiplierAnimation
 * instance, and during single-payline display the wilds on that in-a-row payline get another.
 * Spawned instances collect in _instances until the next spin reset destroys them.
 */
using UnityEngine;

using System.Collections.Generic;

public class WildsMultiplierView : MonoBehaviour
{
    public WildsMultiplierAnimation _animationPrefab;
    public MulitplierSound[] _sounds;

    public bool _playAnimations = true;
    public bool _playAnimationsOnPaylines = true;

    SlotMachine _slotMachine;
    WildsMultiplier _wildsMultiplier;
    List<WildsMultiplierAnimation> _instances = new List<WildsMultiplierAnimation>();
    bool _hasSymbolLandAnimations;

    private void Awake()
    {
        _slotMachine = SlotMachine.instance;
        _wildsMultiplier = _slotMachine._model.GetCustomMechanics<WildsMultiplier>();

        _slotMachine.OnReelsStopped += OnReelsStopped;
        _slotMachine.OnResetForSpin += OnResetForSpin;
        _slotMachine.OnPaylineAnimate += OnPaylineAnimate;
    }

    private void Start()
    {
        // Checked once here and reused in OnDestroy, so the handler is removed only when it was
        // added.
        _hasSymbolLandAnimations = GetComponent<SymbolLandAnimationContainer>() != null;
        if (_hasSymbolLandAnimations)
        {
            SymbolLandAnimation.instance.ShouldPlayAnimationForSymbol += ShouldPlayAnimationForSymbol;
        }
    }

    private void OnDestroy()
    {
        _slotMachine.OnReelsStopped -= OnReelsStopped;
        _slotMachine.OnResetForSpin -= OnResetForSpin;
        _slotMachine.OnPaylineAnimate -= OnPaylineAnimate;

        if (_hasSymbolLandAnimations)
        {
            SymbolLandAnimation.instance.ShouldPlayAnimationForSymbol -= ShouldPlayAnimationForSymbol;
        }
    }

    void OnReelsStopped()
    {
        if (_wildsMultiplier != null && _wildsMultiplier._triggered)
        {
            int idx = 0;
            foreach (WildsMultiplier.WildEntry entry in _wildsMultiplier._wilds)
            {
                if (_playAnimations)
                {
                    var symbol = ReelManagerView.instance.GetSymbols(entry._row)[entry._col];
                    PlayMultiplierAnimation(entry._multiplier, symbol._SymbolRoot);
                }
                // After the loop, idx holds the _index of the last wild entry, or 0 when there are
                // none. Every configured sound with that index is then played.
                idx = entry._index;
            }

            if (_sounds.Length > 0)
            {
                for (int k = 0; k < _sounds.Length; ++k)
                {
                    if (_sounds[k]._index == idx && _sounds[k]._sound._audioClip != null)
                    {
                        AudioPlayer.instance.PlaySoundEffect(_sounds[k]._sound);
                    }
                }
            }
        }
    }

    void OnResetForSpin()
    {
        FCUtils.DestroyGameObjects(_instances); 
    }

    void OnPaylineAnimate(PaylineSymbolPositions payline, PaylineController.PaylineAnimationState state, int index)
    {
        if (!_playAnimationsOnPaylines)
        {
            return;
        }

        if (_wildsMultiplier == null || !_wildsMultiplier._triggered)
        {
            return;
        }

        // Handles only the Single phase with a result and only InARow matches. Each wild on that
        // payline spawns a new instance, even while one from OnReelsStopped is still showing.
        if (state._phase == PaylineController.Phase.Single && state._paylineResult != null)
        {
            if (state._paylineResult._match == PaylineResultMatchType.InARow)
            {
                foreach (WildsMultiplier.WildEntry entry in _wildsMultiplier._wilds)
                {
                    if (_playAnimations && state._paylineResult.ContainsPosition(new SymbolPosition(entry._row, entry._col), false))
                    {
                        var symbol = ReelManagerView.instance.GetSymbols(entry._row)[entry._col];
                        PlayMultiplierAnimation(entry._multiplier, symbol._SymbolRoot);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returning false stops the land animation at positions that hold a wild entry. With the
    /// mechanic inactive, every symbol animates.
    /// </summary>
    bool ShouldPlayAnimationForSymbol(int reelId, int col)
    {
        if (_wildsMultiplier == null || !_wildsMultiplier._triggered)
        {
            return true;
        }

        // reelId is matched against the entry's _row, and col against _col.
        WildsMultiplier.WildEntry entry = _wildsMultiplier._wilds.Find(w => w._row == reelId && w._col == col);

        return entry == null;
    }

    void PlayMultiplierAnimation(int multiplier, Transform symbol)
    {
        if (_animationPrefab == null)
        {
            return;
        }

        WildsMultiplierAnimation instance = Instantiate<WildsMultiplierAnimation>(_animationPrefab);
        if (instance != null)
        {
            // The pop-up sits 300 units toward negative z from the symbol. The world position is
            // set after parenting, so it lands exactly there under the slot machine's transform.
            Vector3 pos = symbol.position + new Vector3(0f, 0f, -300f);
            instance._t.parent = _slotMachine._t;
            instance._t.position = pos;
            instance.AnimateX(multiplier, true);

            _instances.Add(instance);
        }
    }

    [System.Serializable]
    public class MulitplierSound
    {
        /// <summary>
        /// Compared with the last wild entry's _index in OnReelsStopped.
        /// </summary>
        public int _index;
        public FCSoundClip _sound;
    }

    /// <summary>
    /// Places the pop-up at world x 512, y 384, keeping the prefab's z, at half scale. The instance
    /// is not added to _instances, so a spin reset does not remove it; when it ends depends on the
    /// prefab's _autoDestruct.
    /// </summary>
    void PlayFreeSpinsAnimation(int fs)
    {
        if (_animationPrefab == null)
        {
            return;
        }

        WildsMultiplierAnimation instance = Instantiate<WildsMultiplierAnimation>(_animationPrefab);
        if (instance != null)
        {
            instance._t.parent = _slotMachine._t;
            Vector3 pos = instance._t.position;
            pos.x = 512f;
            pos.y = 384f;
            instance._t.position = pos;
            instance._t.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            instance.Animate(string.Format("You won {0} free spins", fs), true);
        }
    }
}
