// Stand-in for TextMesh Pro (TMPro): the box a world-space text is laid out in.
using UnityEngine;

namespace TMPro
{
    public class TextContainer : MonoBehaviour
    {
        public float width;
    }
}
