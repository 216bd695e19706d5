// Stand-in for Unity's UnityEngine.UI.Slider: a value kept between its minimum and maximum.
namespace UnityEngine.UI
{
	public class Slider : Selectable
	{
		float _value;
		float _minValue;
		float _maxValue = 1f;

		public float maxValue
		{
			get { return _maxValue; }
			set { _maxValue = value; this.value = _value; }
		}

		public float value
		{
			get { return _value; }
			set { _value = Mathf.Clamp(value, _minValue, _maxValue); }
		}
	}
}
