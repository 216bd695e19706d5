using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class PinballPrize : MonoBehaviour
{
	public TreasurePrizeType _prizeType;
	public float _value;
	public float _secondaryValue;

	public float _valueOnOther = -1f;
	
	public string _groupName;
	
	public float _activationTime = 2f;
	
	public bool _active {get; set;}
	public Transform _t{get; private set;}
	public int _numOfCollisions {get;private set;}
	
	private float _countDown;
	
	private void Awake()
	{
		_active = true;
		_t = transform;
	}

	private void Update()
	{
		if (!_active)
		{
			_countDown -= Time.deltaTime;
			if (_countDown <= 0)
			{
				_active = true;
			}
		}
	}

	public void CountDown()
	{
		_countDown = _activationTime;
	}

	public void IncNumberOfCollisions()
	{
		_numOfCollisions++;
	}

	public float GetValue()
	{
		if (_valueOnOther > -1 && _numOfCollisions > 1)
		{
			return _valueOnOther;
		}

		return _value;
	}
}
