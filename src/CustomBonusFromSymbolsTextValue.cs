/*
 * Shows the per-symbol reward, the last bet divided by the trigger count. It refreshes on Start
 * and whenever the object is enabled again after Start has found the mechanics.
 */
using UnityEngine;

public class CustomBonusFromSymbolsTextValue : MonoBehaviour
{
	public TextBoxProxy _text;
	private CustomBonusFromSymbols _mechanics;

	void Start ()
	{
		_mechanics = SlotMachine.instance._model.GetCustomMechanics<CustomBonusFromSymbols>();
		SetText();
	}
	void OnEnable()
	{
		if (_mechanics == null) return;
		SetText();
	}

	private void SetText()
	{
		_text.text = HelperMethods.ConvertToShortNumberNotation3(SlotMachine.instance._model._lastBetAmount / _mechanics._pointsForTrigger);
	}
}
