/*
 * Chooses a symbol's normal sprite by matching each part's color name against the name of the skin
 * that the overrides singleton returns for _symbol. Returns null when there is no singleton, no
 * skin or no matching part.
 */
using System;
using UnityEngine;

public class SkinnedArtProvider : SymbolArtProvider
{
    public SymbolValue _symbol;

    public NamedColoredPart[] _parts;

    [Serializable]
    public class NamedColoredPart
    {
        public string _color;
        public GameObject _gameObject;
        public Sprite _sprite;
    }

    public override Sprite GetNormalSprite()
    {
        if (SymbolAnimationSkinOverrides.instance == null) return null;

        var skin = SymbolAnimationSkinOverrides.instance.GetSkin(_symbol, string.Empty);
        if (skin == null) return null;

        for (int i = 0; i < _parts.Length; i++)
        {
            var p = _parts[i];
            // The first part whose color matches and that has a sprite wins.
            if (p._color == skin._name && p._sprite != null) return p._sprite;
        }

        return null;
    }
}
