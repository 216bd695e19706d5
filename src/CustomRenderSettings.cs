/*
 * While its object exists, swaps the scene's global RenderSettings for the configured skybox and
 * ambient values, and fog values too when _useFogSettings is set. Awake snapshots the current
 * values into the same struct types before applying the replacements, and OnDestroy writes the
 * snapshots back.
 */
using UnityEngine;

public class CustomRenderSettings : MonoBehaviour {
    [System.Serializable]
    public struct ReplacementRenderSettings {
        public Material _skybox;
        public UnityEngine.Rendering.AmbientMode _ambientSource;
        public Color _ambientColor;
        public float _ambientIntensity;
    }
    [System.Serializable]
    public struct ReplacementFogSettings {
        public bool _fogEnabled;
        public Color _fogColor;
        public FogMode _fogMode;
        public float _fogDensity;
    }

    public ReplacementRenderSettings _replacementSettings;
    public bool _useFogSettings;
    public ReplacementFogSettings _replacementFogSettings;

    private ReplacementRenderSettings _oldSettings;
    private ReplacementFogSettings _oldFogSettings;

    private void Awake () {

        // The snapshot must be taken before ReplaceSettings runs or the originals would be lost.
        _oldSettings = new ReplacementRenderSettings();
        _oldSettings._skybox = RenderSettings.skybox;
        _oldSettings._ambientSource = RenderSettings.ambientMode;
        _oldSettings._ambientColor = RenderSettings.ambientLight;
        _oldSettings._ambientIntensity = RenderSettings.ambientIntensity;

        _oldFogSettings = new ReplacementFogSettings() { _fogEnabled = RenderSettings.fog, _fogColor = RenderSettings.fogColor, _fogMode = RenderSettings.fogMode, _fogDensity = RenderSettings.fogDensity };

        ReplaceSettings(_replacementSettings);
        // Without this flag the scene's fog is left as it was.
        if (_useFogSettings)
            ReplaceFogSettings(_replacementFogSettings);
    }

    private void OnDestroy () {
        ReplaceSettings(_oldSettings);
        // Fog is restored even when it was never replaced; that just writes back the values
        // captured in Awake, so nothing changes.
        ReplaceFogSettings(_oldFogSettings);
    }

    private void ReplaceFogSettings (ReplacementFogSettings newSettings) {
        RenderSettings.fog = newSettings._fogEnabled;
        RenderSettings.fogColor = newSettings._fogColor;
        RenderSettings.fogMode = newSettings._fogMode;
        RenderSettings.fogDensity = newSettings._fogDensity;
    }

    /// <summary>
    /// Applies every field of the struct, so the whole skybox and ambient group is replaced at
    /// once.
    /// </summary>
    private void ReplaceSettings (ReplacementRenderSettings newSettings) {
        RenderSettings.skybox = newSettings._skybox;
        RenderSettings.ambientMode = newSettings._ambientSource;
        RenderSettings.ambientLight = newSettings._ambientColor;
        RenderSettings.ambientIntensity = newSettings._ambientIntensity;
    }
}
