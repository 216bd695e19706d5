// Stand-in for TextMesh Pro (TMPro): the ids of the text shaders' material properties.
using UnityEngine;

namespace TMPro
{
    public static class ShaderUtilities
    {
        public static readonly int ID_FaceColor = Shader.PropertyToID("_FaceColor");
    }
}
