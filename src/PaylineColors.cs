/*
 * Context-menu tools for a payline palette: GenerateColors steps hues by a fixed fraction from a
 * random start, wrapping at 1, and SetAlpha sets every entry's alpha to 0.65.
 */
using UnityEngine;

public class PaylineColors : MonoBehaviour
{
    public Color[] _colors;
    public Color[] _colors8;
    public int _numColors = 30;

    [ContextMenu("Generate Colors")]
    void GenerateColors()
    {
        _colors = new Color[_numColors];

        float hue = Random.value;
        for (int i = 0; i < _colors.Length; ++i)
        {
            hue += 0.618034f;
            hue = hue % 1f;
            // Saturation fades from 1 toward 0.5 across the list; with 30 colors, entry 15 gets
            // 0.75.
            _colors[i] = Color.HSVToRGB(hue, Mathf.Lerp(1f, 0.5f, (float)i / (float)_colors.Length), 1f);
        }
    }

    [ContextMenu("Set Alpha 0.65")]
    void SetAlpha()
    {
        for (int i = 0; i < _colors.Length; ++i)
        {
            var c = _colors[i];
            c.a = 0.65f;
            _colors[i] = c;
        }
    }
}
