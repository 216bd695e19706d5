/*
 * A pickable option that raises OnClick with itself at most once per StartPick; clicks before
 * StartPick, after EndPick or after an earlier click are ignored.
 */
using UnityEngine;
using System;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;

public class OptionPickScreenButton : MonoBehaviour
{
	#region Public Members

	public event Action<OptionPickScreenButton> OnClick;
	public string _pickOptionId;
    public FreeSpinsWithMultipliers.Multipliers _multiplier;	

	#endregion

	#region Private Members

	private bool _readyForPicking;	

	#endregion

	#region Methods

	public void OnClickEvent()
	{
		if (!_readyForPicking)
		{
			return;
		}

		// Cleared before raising the event, so a repeated click during the handlers does not fire
		// again.
		_readyForPicking = false;

		if (OnClick != null)
		{
			OnClick(this);
		}
	}

    public void StartPick()
    {
        _readyForPicking = true;
    }

    public void EndPick()
    {
        _readyForPicking = false;
    }	

	#endregion
}
