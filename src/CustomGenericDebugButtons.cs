/*
 * Adds optional Free Spins and Bonus Game buttons to the first debug options page, switched on by
 * two inspector flags. The page hook stays subscribed from Awake until the object is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class CustomGenericDebugButtons : MonoBehaviour
{
	public bool _freeSpins;
	public bool _bonusGame;

	private void Awake()
	{
		OptionsScreenDebugButtons._debugButtonsFirstPageOverride += AddDebugButtons;
	}

	private void OnDestroy()
	{
		OptionsScreenDebugButtons._debugButtonsFirstPageOverride -= AddDebugButtons;
	}

	#region DebugButtonsStuff
	public void AddDebugButtons(OptionsScreenDebugButtons debug, DebugButtonsHandler h, List<DebugButton> buttons)
	{
		if (_freeSpins)
		{
			buttons.Add(debug.AddButton("Free Spins", h.ForceScatters));
		}
		if (_bonusGame)
		{
			buttons.Add(debug.AddButton("Bonus Game", h.ForceBonusGame));
		}
	}
	#endregion
}
