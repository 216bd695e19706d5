using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One slice of a bonus wheel: its prize (coins, free spins, a respin, the jackpot, ...), its
/// colour, and the effects played when the wheel lands on it. Multiplying the prizes raises the
/// shown value, counted up or at once.
/// </summary>
public class BonusWheelSlice : MonoBehaviour
{
	public Transform _t;
	public Image _background;
	public TextBoxProxy _amountTextNormal;
	public TextBoxProxy _amountTextGold;
	public GameObject _jackpotRoot;
	public ParticleSystem _vfx;
	public GameObject _normalLandVFX;
	public GameObject _jackpotVFX;

	public bool _isJackpotSlice { get; private set; }
	public double _value { get; private set; }
	public BonusWheelPrizeType _type { get; private set; }
	public bool _gold { get; private set; }

	private Tween _valueTween;

	void Awake()
	{
		if (_t == null)
		{
			_t = transform;
		}
	}

	public void SetData(int index, Color color, double value, BonusWheelPrizeType type, bool gold)
	{
		_type = type;
		_gold = gold;
		if (_background != null)
		{
			_background.color = color;
		}
		SetActive(_jackpotRoot, type == BonusWheelPrizeType.Jackpot);
		SetValue(value);
	}

	public void SetAsJackpotSlice()
	{
		_isJackpotSlice = true;
		SetActive(_jackpotRoot, true);
	}

	public void SetValue(double value)
	{
		_value = value;
		ShowValue(value);
	}

	public void IncreaseValueNoAnimation(double multiplier)
	{
		SetValue(_value * multiplier);
	}

	/// <summary>
	/// Counts the shown value up to value times multiplier over animTime, after delay.
	/// </summary>
	public void IncreaseValueAnimation(double multiplier, float animTime, float delay)
	{
		double from = _value;
		_value *= multiplier;
		KillTweens(false);
		_valueTween = DOVirtual.Float((float)from, (float)_value, animTime, v => ShowValue(v)).SetDelay(delay);
	}

	/// <summary>
	/// With complete, the count-up jumps to its end.
	/// </summary>
	public void KillTweens(bool complete)
	{
		if (_valueTween != null)
		{
			_valueTween.Kill(complete);
			_valueTween = null;
		}
		if (complete)
		{
			ShowValue(_value);
		}
	}

	public void PlayNormalLandVFX()
	{
		SetActive(_normalLandVFX, true);
	}

	public void ResetNormalLandVFX()
	{
		SetActive(_normalLandVFX, false);
	}

	public void PlayJackpotVFX()
	{
		SetActive(_jackpotVFX, true);
	}

	void ShowValue(double value)
	{
		string amountText;
		switch (_type)
		{
			case BonusWheelPrizeType.CoinValue:
				amountText = value.ToString("N0");
				break;
			case BonusWheelPrizeType.Jackpot:
				amountText = string.Empty;
				break;
			default:
				amountText = value.ToString("0.##");
				break;
		}
		if (_amountTextNormal != null)
		{
			_amountTextNormal.text = amountText;
			_amountTextNormal.gameObject.SetActive(!_gold);
		}
		if (_amountTextGold != null)
		{
			_amountTextGold.text = amountText;
			_amountTextGold.gameObject.SetActive(_gold);
		}
	}

	static void SetActive(GameObject go, bool active)
	{
		if (go != null)
		{
			go.SetActive(active);
		}
	}
}
