// Stand-in for UnityEngine.RenderSettings: the scene's skybox, ambient light and fog, kept as values (nothing is drawn).
using UnityEngine.Rendering;

namespace UnityEngine
{
    public static class RenderSettings
    {
        public static Material skybox { get; set; }
        public static AmbientMode ambientMode { get; set; } = AmbientMode.Skybox;
        public static Color ambientLight { get; set; } = new Color(0.212f, 0.227f, 0.259f, 1f);
        public static float ambientIntensity { get; set; } = 1f;
        public static bool fog { get; set; }
        public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
        public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
        public static float fogDensity { get; set; } = 0.01f;
    }
}
