/*
 * Shows one jackpot's current prize as the bet times the mechanic's base value, refreshed whenever
 * the bet changes.
 */
using UnityEngine;

public class InstaPayJackpotValueDisplay : MonoBehaviour
{
	public TextBoxProxy _textBox;
	public CustomInstaPayRespins.InstaPayJackpotTypes _jackpotType;

	private double _prizeBase;

	private void Awake()
	{
		CustomInstaPayRespins mechanic = SlotMachine.instance._model.GetCustomMechanics<CustomInstaPayRespins>();
		_prizeBase = mechanic.GetJackpotSymbolValue( _jackpotType );

		if( _prizeBase == 0 )
		{
			ZENLANIX.Debug.LogError( "InstaPayJackpotValueDisplay.Awake: No prize base for jackpot type: " + _jackpotType );
		}

		SlotMachine.instance.OnBetAmountChange += UpdateJackpotAmount;
		UpdateJackpotAmount( SlotMachine.instance._model._currentBetAmount );
	}

	private void OnDestroy()
	{
		SlotMachine.instance.OnBetAmountChange -= UpdateJackpotAmount;
	}

	private void UpdateJackpotAmount( double betAmount )
	{
		// Formats with no decimals and group separators; e.g. bet 2.5 and base 40 show 100.
		_textBox.text = ( betAmount * _prizeBase ).ToString( "N0" );
	}
}
