// Stand-in for TextMesh Pro (TMPro): the graphic that draws a text's inline sprites from its
// texture.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class InlineGraphic : MaskableGraphic
    {
        public Texture texture;
    }
}
