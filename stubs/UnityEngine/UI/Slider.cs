// Stand-in for Unity's UnityEngine.UI.Slider: a value kept between its minimum and maximum; setting it
// to a new value runs onValueChanged.
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Slider : Selectable
	{
		[System.Serializable]
		public class SliderEvent : UnityEvent<float>
		{
		}

		float _value;
		float _minValue;
		float _maxValue = 1f;

		public float maxValue
		{
			get { return _maxValue; }
			set { _maxValue = value; this.value = _value; }
		}

		public SliderEvent onValueChanged { get; set; } = new SliderEvent();

		public float value
		{
			get { return _value; }
			set
			{
				float clamped = Mathf.Clamp(value, _minValue, _maxValue);
				if (_value == clamped)
				{
					return;
				}
				_value = clamped;
				onValueChanged.Invoke(clamped);
			}
		}
	}
}
