/*
 * Maps an aspect ratio to a 0 to 1 position between a low and a high config, then blends their
 * scale and offset by it. CalcRatio must run first, because both Lerp methods read the stored
 * ratio.
 */
using FC;
using UnityEngine;

public class AspectRatioConfigLerper
{
	public AspectRatioConfig _low;

	public AspectRatioConfig _high;

	public float _ar { get; private set; }

	public float _ratio { get; private set; }

	public override string ToString()
	{
		return $"ar={_ar.ToString("N4")} ratio={_ratio.ToString("N4")} low={_low} high={_high}";
	}

	public void CalcRatio(float ar)
	{
		_ar = ar;
		if (_high._ar == _low._ar)
		{
			_ratio = 1f;
			return;
		}
		float range = _high._ar - _low._ar;
		float offset = ar - _low._ar;
		// Example: low 1.5, high 2.0, ar 1.75 gives 0.25 / 0.5 = 0.5, while ar 2.2 clamps to 1.
		_ratio = Mathf.Clamp01(offset / range);
	}

	public Vector3 LerpScale()
	{
		return Vector3.Lerp(_low._scale, _high._scale, _ratio);
	}

	public Vector3 LerpOffset()
	{
		return Vector3.Lerp(_low._offset, _high._offset, _ratio);
	}
}
