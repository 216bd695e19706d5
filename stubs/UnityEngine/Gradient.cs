// Stand-in for UnityEngine.Gradient, GradientColorKey and GradientAlphaKey (colour ramps with blend evaluation).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        /// <summary>
        /// These are public array fields here, so changing an element in place changes the
        /// gradient; in Unity they are properties whose getters return copies, so such a change has
        /// no effect.
        /// </summary>
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        /// <summary>
        /// Always blends linearly between neighbouring keys; Unity also honours the gradient's
        /// mode, where Fixed steps from key to key without blending.
        /// </summary>
        public Color Evaluate(float time)
        {
            Color c = Color.white;
            if (colorKeys != null && colorKeys.Length > 0)
            {
                GradientColorKey[] k = colorKeys;
                if (time <= k[0].time) c = k[0].color;
                else if (time >= k[k.Length - 1].time) c = k[k.Length - 1].color;
                else
                    for (int i = 0; i < k.Length - 1; i++)
                        if (time <= k[i + 1].time)
                        {
                            float span = k[i + 1].time - k[i].time;
                            c = Color.Lerp(k[i].color, k[i + 1].color, span > 0f ? (time - k[i].time) / span : 1f);
                            break;
                        }
            }
            if (alphaKeys != null && alphaKeys.Length > 0)
            {
                GradientAlphaKey[] k = alphaKeys;
                if (time <= k[0].time) c.a = k[0].alpha;
                else if (time >= k[k.Length - 1].time) c.a = k[k.Length - 1].alpha;
                else
                    for (int i = 0; i < k.Length - 1; i++)
                        if (time <= k[i + 1].time)
                        {
                            float span = k[i + 1].time - k[i].time;
                            c.a = Mathf.Lerp(k[i].alpha, k[i + 1].alpha, span > 0f ? (time - k[i].time) / span : 1f);
                            break;
                        }
            }
            return c;
        }
    }
}
