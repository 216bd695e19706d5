// Stand-in for TextMesh Pro (TMPro): a set of sprites, cut from one sprite sheet, that text can
// show inline.
using UnityEngine;

namespace TMPro
{
    public class SpriteAsset : ScriptableObject
    {
        public Texture spriteSheet;
    }
}
