/*
 * Drives a ring of CasinoLight objects through timed patterns. A caller runs Reset, then
 * AddLights, then one of the Initialize methods, then StartEffects; after that, Update advances
 * the current effect on each updateTime tick, and SetLights redraws every light from the counters.
 * When an effect has run its numberOfUpdates steps or its timeDuration seconds, Update picks a
 * different effect at random from _lightEffects. StartLightEffect jumps straight to a named
 * effect, also searching the special list, and resets the counters and timers that Update and
 * SetLights share.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LightController : MonoBehaviour {
    public enum LightEffectName {
        SLOW_FLASH,
        FAST_FLASH,
        FOUR_LONG_LINES,
        FOUR_LONG_LINES_BACK,
        EIGHT_SMALL_LINES,
        EIGHT_SMALL_LINES_BACK,
        SLOW_FLASH_ALTERNATE
    };

    public struct LightEffect
    {
        public LightEffectName name;
        public float timeDuration; // if LightEffect used as an animation NumberOfUpdates is NumberOfTimes it is updated, else NumberOfUpdates is set to 0 and use timeDuration instead, either of these two will work
        public float updateTime; // How often the animation/update is called
        public int numberOfUpdates; // If this is zero then the LightEffect is only an animation and it is updated for timeDuration seconds
    }


    public List<CasinoLight> _lights;
    public bool _updating = false;

    /// <summary>
    /// Effects that Update may pick at random; entries in _specialLightEffects are reachable only
    /// through StartLightEffect.
    /// </summary>
    List<LightEffect> _lightEffects;
    List<LightEffect> _specialLightEffects;
    LightEffect _currentEffect;

    float _lightSettingTimer = 0f;
    float _lightUpdateTimer = 0f;

    int _currentEffectNum = 0;
    /// <summary>
    /// Step count of the current effect, raised once per tick; it sets the flash parity and the
    /// position of each moving line.
    /// </summary>
    int _effectCounter = 0;
    /// <summary>
    /// Tail length of the line effects, grown by one per SetLights call up to 12 or 5 and cleared
    /// whenever the effect changes.
    /// </summary>
    int _effectCounterTwo = 0;
    /// <summary>
    /// Count of lights added through AddLights; the index math in SetLights and GetLight uses this
    /// rather than _lights.Count, and Reset clears both together.
    /// </summary>
    int _numLights = 0;

    void Start()
    {
    }

    void Update()
    {
        // Both timers run every frame, even while not updating; Reset and each effect change set
        // them back to zero.
        _lightSettingTimer += Time.deltaTime;
        _lightUpdateTimer += Time.deltaTime;

        if (_lightEffects != null && _updating)
        {
            if (_lightUpdateTimer > _currentEffect.updateTime)
            {
                // An effect ends after numberOfUpdates+1 steps, because the counter starts at 0
                // and must exceed the count, or once it has lasted timeDuration seconds. Durations
                // of 0.1 or less count as unset, so an effect with both values zero never ends.
                if ((_currentEffect.numberOfUpdates > 0 && _effectCounter > _currentEffect.numberOfUpdates) || (_currentEffect.timeDuration > 0.1f && _lightSettingTimer > _currentEffect.timeDuration))
                {
                    LightEffect tempEffect = _currentEffect;
                    // Draws until the name differs from the current one, so two entries with the
                    // same name, such as the two SLOW_FLASH entries, act as one choice.
                    while (tempEffect.name == _currentEffect.name)
                    {
                        _currentEffectNum = UnityEngine.Random.Range(0, _lightEffects.Count);
                        tempEffect = _lightEffects[_currentEffectNum];
                    }
                    _currentEffect = tempEffect;
                    _effectCounter = 0;
                    _effectCounterTwo = 0;
                    SetLights(_currentEffect);
                    _lightSettingTimer = 0f;
                    _lightUpdateTimer = 0f;
                } else
                {
                    _effectCounter++;
                    SetLights(_currentEffect);
                    _lightUpdateTimer = 0f;
                }
            }
        }
    }

    /// <summary>
    /// Clears all state and lists, so AddLights and an Initialize method must follow before
    /// StartEffects, which reads _lightEffects[0].
    /// </summary>
    public void Reset()
    {
        _updating = false;

        _lightSettingTimer = 0f;
        _lightUpdateTimer = 0f;

        _effectCounter = 0;
        _effectCounterTwo = 0;
        _currentEffectNum = 0;
        _numLights = 0;

        _lightEffects = new List<LightEffect>();
        _specialLightEffects = new List<LightEffect>();
        _lights = new List<CasinoLight>();
    }

    public void StartEffects()
    {
        _updating = true;

        // Needs at least one effect in _lightEffects, otherwise indexing throws.
        _currentEffect = _lightEffects[_currentEffectNum];
        SetLights(_currentEffect);
    }

    public void AddLights(CasinoLight[] lights)
    {
        for (int i = 0; i < lights.Length; ++i)
        {
            _lights.Add(lights[i]);
            _numLights++;
        }
    }

    /// <summary>
    /// Wraps index+distance into the ring by adding or subtracting _numLights once, which is enough
    /// while the sum lies between minus one and two ring lengths; with 16 lights, index 2 and
    /// distance -5 give -3, then 13.
    /// </summary>
    CasinoLight GetLight(int index, int distance)
    {
        int newIndex = index + distance;
        if (newIndex >= _numLights)
        {
            newIndex -= _numLights;
        }
        if (newIndex < 0)
        {
            newIndex += _numLights;
        }
        return _lights[newIndex];
    }

    /// <summary>
    /// Does not set _updating, so Update keeps advancing this effect only if StartEffects has
    /// already run.
    /// </summary>
    public void StartLightEffect(LightEffectName name)
    {
        _effectCounter = 0;
        _effectCounterTwo = 0;
        _lightSettingTimer = 0f;
        _lightUpdateTimer = 0f;


        for (int i = 0; i < _specialLightEffects.Count; ++i)
        {
            if (_specialLightEffects[i].name == name)
            {
                _currentEffect = _specialLightEffects[i];
                SetLights(_specialLightEffects[i]);
                break;
            }
        }

        // Runs after the special list is searched, so a name found in both lists ends up on the
        // entry from _lightEffects.
        for (int i = 0; i < _lightEffects.Count; ++i)
        {
            if (_lightEffects[i].name == name)
            {
                _currentEffect = _lightEffects[i];
                SetLights(_lightEffects[i]);
                break;
            }
        }

    }

    public void InitializeLightEffectsTournamentSlot(bool collapsedSlot)
    {
        if (collapsedSlot)
        {
            _lightEffects.Add(AddLightEffect(LightEffectName.SLOW_FLASH, 0f, 0.15f, 0));
        }
        else
        {
            _lightEffects.Add(AddLightEffect(LightEffectName.SLOW_FLASH_ALTERNATE, 0f, 0.15f, 0));
        }
    }

    public void InitializeLightEffectsBonusWheel() {
        _lightEffects.Add(AddLightEffect(LightEffectName.SLOW_FLASH, 2f, 0.15f, 0));
        _lightEffects.Add(AddLightEffect(LightEffectName.SLOW_FLASH, 2f, 0.15f, 0));
        // Line effects pass _numLights as their step count, so AddLights must be called first;
        // each such effect then travels one full lap plus one step before Update switches.
        _lightEffects.Add(AddLightEffect(LightEffectName.FOUR_LONG_LINES, 0f, 0.04f, _numLights));
        _lightEffects.Add(AddLightEffect(LightEffectName.FOUR_LONG_LINES_BACK, 0f, 0.04f, _numLights));
        _lightEffects.Add(AddLightEffect(LightEffectName.EIGHT_SMALL_LINES, 0f, 0.04f, _numLights));
        _lightEffects.Add(AddLightEffect(LightEffectName.EIGHT_SMALL_LINES_BACK, 0f, 0.04f, _numLights));

        _specialLightEffects.Add(AddLightEffect(LightEffectName.FAST_FLASH, 50f, 0.07f, 0));
    }

    LightEffect AddLightEffect(LightEffectName name, float duration, float updateTime, int numberOfUpdates)
    {
        return new LightEffect {
            name = name,
            timeDuration = duration, 
            numberOfUpdates = numberOfUpdates,
            updateTime = updateTime};
    }



    void SetLights(LightEffect effect)
    {
        // Every call starts from all lights off, so each pattern only needs to switch on the
        // lights it uses.
        for (int i = 0; i < _numLights; i++)
        {
            _lights[i].Set(false);
        }

        switch (effect.name)
        {
            case LightEffectName.SLOW_FLASH:
            case LightEffectName.FAST_FLASH:
                for (int i = 0; i < _numLights; i++)
                {
                   // Lights whose index parity matches the step parity are lit, so even and odd
                   // lights swap each tick: step 0 lights 0, 2 and 4, and step 1 lights 1, 3 and
                   // 5.
                   if (i % 2 == _effectCounter % 2)
                    {
                        _lights[i].Set(true);
                    }
                }
                break;
            case LightEffectName.SLOW_FLASH_ALTERNATE:
                for (int i = 0; i < _numLights; i++)
                {
                    // The second half of the ring uses the opposite parity: with 8 lights at step
                    // 0, lights 0 and 2 are lit, and so are lights 5 and 7.
                    if (i % 2 == ((i < _numLights / 2) ? (_effectCounter % 2) : ((_effectCounter+1) % 2)))
                    {
                        _lights[i].Set(true);
                    }
                }
                break;
            case LightEffectName.FOUR_LONG_LINES:
                if (_effectCounterTwo < 12)
                {
                    _effectCounterTwo++;
                }
                for (int lineNum = 0; lineNum < 4; lineNum++)
                {
                    // Four heads spaced a quarter ring apart move forward one light per step.
                    _lights[(_effectCounter % _numLights + (lineNum * (_numLights / 4)))%_numLights].Set(true);
                    // The tail runs behind each head (negative distance) and fades linearly from
                    // 0.95 at the head; with a tail value of 4, positions 0 to 4 get 0.95, 0.76,
                    // 0.57, 0.38 and 0.19.
                    for (int i = 0; i < _effectCounterTwo+1; ++i)
                    {
                        GetLight(_effectCounter % _numLights + (lineNum * (_numLights / 4)) % _numLights, -i).Set(true, Mathf.Lerp(0.95f, 0f, i / ((float)_effectCounterTwo + 1f)));
                    }

                }
                break;
            case LightEffectName.FOUR_LONG_LINES_BACK:
                if (_effectCounterTwo < 12)
                {
                    _effectCounterTwo++;
                }
                for (int lineNum = 0; lineNum < 4; lineNum++)
                {
                    // Heads move backward around the ring by counting down from _numLights.
                    _lights[(_numLights - (_effectCounter % _numLights) + (lineNum * (_numLights / 4)))%_numLights].Set(true);
                    for (int i = 0; i < _effectCounterTwo+1; ++i)
                    {
                        // The tail here extends ahead of the head (positive distance), which
                        // trails a head moving backward.
                        GetLight((_numLights - _effectCounter % _numLights + (lineNum * (_numLights / 4))) % _numLights, i).Set(true, Mathf.Lerp(0.95f, 0f, i / ((float)_effectCounterTwo + 1f)));
                    }
                }
                break;
            case LightEffectName.EIGHT_SMALL_LINES:
                if (_effectCounterTwo < 5)
                {
                    _effectCounterTwo++;
                }
                for (int lineNum = 0; lineNum < 8; lineNum++)
                {
                    // Same as the four-line case, with eight heads spaced an eighth of the ring
                    // apart and tails capped at 5.
                    _lights[(_effectCounter % _numLights + (lineNum * (_numLights / 8)))%_numLights].Set(true);
                    for (int i = 0; i < _effectCounterTwo+1; ++i)
                    {
                        GetLight(_effectCounter % _numLights + (lineNum * (_numLights / 8)) % _numLights, -i).Set(true, Mathf.Lerp(0.95f, 0f, i / ((float)_effectCounterTwo + 1f)));
                    }
                }
                break;

            case LightEffectName.EIGHT_SMALL_LINES_BACK:
                if (_effectCounterTwo < 5)
                {
                    _effectCounterTwo++;
                }
                for (int lineNum = 0; lineNum < 8; lineNum++)
                {
                    // Backward counterpart of the eight-line pattern, with tails reaching ahead of
                    // each head.
                    _lights[(_numLights - _effectCounter % _numLights + (lineNum * (_numLights / 8)))%_numLights].Set(true);
                    for (int i = 0; i < _effectCounterTwo + 1; ++i)
                    {
                        GetLight((_numLights - _effectCounter % _numLights + (lineNum * (_numLights / 8))) % _numLights, i).Set(true, Mathf.Lerp(0.95f, 0f, i / ((float)_effectCounterTwo + 1f)));
                    }
                }
                break;



        }
    }
}
