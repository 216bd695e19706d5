/*
 * Sweeps a shared colour once around the hue wheel every cycleTime seconds, at full saturation and
 * value and alpha 0.7. The light chain controllers read this colour every frame.
 */
using UnityEngine;

public class cs_lightChain_cc : MonoBehaviour
{
    public float cycleTime;
    [HideInInspector]
    public static Color currentColor;
    const float s = 1f;
    const float v = 1f;
    private float timer = 0f;
    private float h = 0f;

	void Start () 
	{
        timer = 0f;
        h = 0f;
	}

	void Update () 
	{
        timer += Time.deltaTime;
        if (timer > cycleTime)
        {
            timer -= cycleTime;
        }
        else
        {
            // Hue in degrees, from 0 to 360 over one cycle.
            h = 360f / cycleTime * timer;
        }

        // Converts hue to one of six 60° sectors (i) and a position within it (f); because s is 1,
        // p is always 0.
        h = h / 60;
        int i = (int)Mathf.Floor(h);
        float f = h - i;

        float p = v * (1 - s);
        float q = v * (1 - (s * f));
        float t = v * (1 - (s * (1 - f)));

        float r, g, b;
        // Example: with cycleTime 6 and timer 1.5, h is 90, giving 1.5, so i = 1 and f = 0.5, and
        // the colour is r = 0.5, g = 1, b = 0.
        switch(i)
        {
            case 0: r = v;
                    g = t;
                    b = p;
                    break;
            case 1: r = q;
                    g = v;
                    b = p;
                    break;
            case 2: r = p;
                    g = v;
                    b = t;
                    break;
            case 3: r = p;
                    g = q;
                    b = v;
                    break;
            case 4: r = t;
                    g = p;
                    b = v;
                    break;
            // Covers sector 5, where red returns and blue fades out.
            default: r = v;
                    g = p;
                    b = q;
                    break;
        }
        currentColor.r = r;
        currentColor.g = g;
        currentColor.b = b;
        currentColor.a = 0.7f;
    }

}
