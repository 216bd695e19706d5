/*
 * Fills an image in whole-bar steps. The value is clamped to the range, turned into a fraction (0
 * when the range has zero width) and floored to a multiple of 1/_barsCount.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressBarControlStepped : ProgressBarControlBase
{
	public Image _barImage;
	public int _barsCount = 10;
	
	float _rangeMin;
	float _rangeMax;

	float _value;
	
	public void Awake()
	{
		
	}


	public override void SetValueRange(float minVal, float maxVal)
	{
		_rangeMin = minVal;
		_rangeMax = maxVal;
	}

	public override void SetValue(float newValue, bool immediate = false, float overrideDelay = 0f)
	{
		_value = Mathf.Clamp(newValue, _rangeMin, _rangeMax);

		float percent = 0;

		if (!Mathf.Approximately(_rangeMax - _rangeMin, 0))
		{
			percent = (_value - _rangeMin) / (_rangeMax - _rangeMin);
		}

		// Truncating keeps only whole bars: with 10 bars, 0.57 becomes 5 / 10 = 0.5.
		float stepVal = ((int)(percent * _barsCount)) / (float)_barsCount;

		if (_barImage != null)
		{
			_barImage.fillAmount = stepVal - 
				0.02f; //compensation for an anti-aliased scaling of a filled bar
		}
	}
}
