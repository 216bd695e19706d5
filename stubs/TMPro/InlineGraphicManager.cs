// Stand-in for TextMesh Pro (TMPro): gives a text component the sprite asset its inline sprites
// come from, and the graphic that shows them.
using UnityEngine;

namespace TMPro
{
    public class InlineGraphicManager : MonoBehaviour
    {
        public SpriteAsset spriteAsset;
        public InlineGraphic inlineGraphic;

        void Awake()
        {
            if (inlineGraphic == null) inlineGraphic = GetComponentInChildren<InlineGraphic>();
        }

        public void ClearSpriteAsset()
        {
            spriteAsset = null;
        }
    }
}
