/*
 * Drives the pinball control panel. SetMode swaps between the plunger and flipper panels, and
 * setters show power, multiplier and free spins. Button down and up handlers latch pressed state
 * into read-only properties.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public class PinballUI : MonoBehaviour
{
    public enum Mode
    {
        Plunger = 0,
        Flipper = 1
    }

    [SerializeField] GameObject _flippersPanel;
    [SerializeField] Button _left;
    [SerializeField] Button _right;

    [SerializeField] GameObject _plungerPanel;
    [SerializeField] Slider _powerSlider;
    [SerializeField] Button _plungerButton;

    [SerializeField] TextBoxProxy _freeSpins;
    [SerializeField] TextBoxProxy _multiplier;
    
    public bool _leftStatus {get; private set;}
	public bool _rightStatus {get; private set;}
	public bool _plungerButtonStatus {get; private set;}
    public CreditBalance _creditBalance;
    private Mode _mode;


    public void SetMode(Mode mode)
    {
        _mode = mode;
        // Exactly one panel is active after this call; any mode other than Plunger shows the
        // flippers.
        if(_mode == Mode.Plunger)
        {
            _plungerPanel.SetActive(true);
            _flippersPanel.SetActive(false);
        }
        else
        {
            _plungerPanel.SetActive(false);
            _flippersPanel.SetActive(true);
        }

    }

    public void SetPower(float power)
    {
        _powerSlider.value = power;
    }

    public void SetMulitplier(ObscuredDouble mult)
    {
        // Two fixed decimals, e.g. 1.5 shows as "x1.50".
        _multiplier.text = "x" + mult.ToString("0.00");
    }

    public void SetFreeSpins(ObscuredDouble fs)
    {
        // N0 shows a whole number, e.g. 7.6 shows as 8.
        _freeSpins.text = fs.ToString("N0");
    }


    /// <summary>
    /// Each status stays true from its down handler until the matching up handler.
    /// </summary>
    public void GUIOnLeftDown()
	{
		_leftStatus = true;
	}

	public void GUIOnLeftUp()
	{
		_leftStatus = false;
	}

	public void GUIOnRightDown()
	{
		_rightStatus = true;
	}

	public void GUIOnRightUp()
	{
		_rightStatus = false;
	}

	public void GUIOnPlungerDown()
	{
		_plungerButtonStatus = true;
	}

	public void GUIOnPlungerUp()
	{
		_plungerButtonStatus = false;
    }


}
