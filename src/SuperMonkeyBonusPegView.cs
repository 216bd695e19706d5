/*
 * Holds a peg's look: a color and sprite per hit stage, plus hit effects and sounds handed to the
 * peg. GetPattern flattens nested views depth-first, returning leaves only. SetPegView applies the
 * entry for a stage index. SetPegViewEffects is called once from the peg's Start.
 */
using System.Collections.Generic;
using UnityEngine;

public class SuperMonkeyBonusPegView : MonoBehaviour
{
    [SerializeField]
    private Color[] _colors;
    [SerializeField]
    private Sprite[] _sprites;
    [SerializeField]
    private SuperMonkeyBonusPegView[] _pattern;

    [SerializeField]
    private Transform _onHitPlayerEffect;
    [SerializeField]
    private Transform _onHitNormalEffect;
    [SerializeField]
    private FCSoundClip[] _onHitSounds;
    [SerializeField]
    private bool _noSpeedBasedVolume;

    public SuperMonkeyBonusPegView[] GetPattern()
    {
        if(_pattern != null && _pattern.Length > 0)
        {
            List<SuperMonkeyBonusPegView> pattern = new List<SuperMonkeyBonusPegView>();
            for (int i = 0; i < _pattern.Length; i++)
            {
                pattern.AddRange(_pattern[i].GetPattern());
            }
            return pattern.ToArray();
        }
        //Return self in array
        else
        {
            return new SuperMonkeyBonusPegView[] { this };
        }
    }

    public void SetPegView(SpriteRenderer sr, int index)
    {
        if(_colors.Length > 0)
        {
            // An index past the end reuses the last entry; e.g. 3 colors and index 5 give
            // colors[2].
            sr.color = _colors[index < _colors.Length ? index : _colors.Length - 1];
        }

        if(_sprites != null && _sprites.Length > 0)
        {
            sr.sprite = _sprites[index < _sprites.Length ? index : _sprites.Length - 1];
        }
    }

    public void SetPegViewEffects(SuperMonkeyBonusPeg peg)
    {
        if(_onHitNormalEffect != null)
        {
            peg._onHitNormalEffect = _onHitNormalEffect;
        }

        if (_onHitPlayerEffect != null)
        {
            peg._onHitPlayerEffect = _onHitPlayerEffect;
        }

        if (_onHitSounds != null && _onHitSounds.Length > 0)
        {
            peg._onHitSounds = _onHitSounds;
        }

        // This is always written, while the effects and sounds above overwrite the peg's values
        // only when set here.
        peg._useSpeedBasedVolume = !_noSpeedBasedVolume;
    }
}
