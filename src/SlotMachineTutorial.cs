/*
 * Shows a spin hint image when a theme loads for a player with zero recorded spins, and fades it
 * out on the next spin start or on a load with spins. The handlers are attached to the SlotMachine
 * singleton in Awake and detached in OnDestroy.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SlotMachineTutorial : MonoBehaviour
{
	[SerializeField]
	private Image _spinTutorial;

	private bool _spinTutorialActive;

	private void Awake()
	{
		SlotMachine.instance.OnSpinStart += OnSpinStart;
		SlotMachine.instance.OnLoad += OnLoad;
	}

	private void OnDestroy()
	{
		SlotMachine.instance.OnSpinStart -= OnSpinStart;
		SlotMachine.instance.OnLoad -= OnLoad;
	}

	public void ShowSpinTutorial()
	{
		_spinTutorial.SafeSetStatus(true);
		_spinTutorialActive = true;
	}

	public void HideSpinTutorial()
	{
		if (_spinTutorialActive)
		{
			_spinTutorial.DOFade(0f, 0.3f).OnComplete(delegate
			{
				_spinTutorial.SafeSetStatus(false);
			});
			// The flag is cleared before the fade ends, so repeated calls don't start a second
			// fade.
			_spinTutorialActive = false;
		}
	}

	private void OnSpinStart()
	{
		HideSpinTutorial();
	}

	private void OnLoad(SlotMachineThemeConfig theme)
	{
		PersistedData pd = Brain.instance._pd;
		if (pd.numSpins == 0)
		{
			ShowSpinTutorial();
		}
		else
		{
			HideSpinTutorial();
		}
	}
}
