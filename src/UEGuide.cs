/*
 * Shows a higher-bet tutorial window when the bet changes and updates its value on later changes.
 * It hides the window on spin start, on destroy, or after three seconds with no bet change.
 */
using UnityEngine;

public class UEGuide : MonoBehaviour
{
    private const float HIDE_TIME = 3;

    public UEGuideWindow _higherBetTutorialPrefab;
    public UEGuideWindow _higherBetTutorialTabletPrefab;

    private float _hideTimer = 0;
    private UEGuideWindow _higherBetTutorial = null;
    private SlotMachine _sm;
    private SlotMachineModel _smModel;
    /// <summary>
    /// The first bet change received is ignored, so the guide appears only from the second change
    /// onward.
    /// </summary>
    private bool _warmStart = true;

    private void Awake()
    {
        _sm = SlotMachine.instance;
        _smModel = _sm._model;
        _sm.OnBetAmountChange += OnBetAmountChange;
        _sm.OnSpinStart += OnSpinStart;
    }

    private void OnDestroy()
    {
        HideGuide();
        _sm.OnBetAmountChange -= OnBetAmountChange;
        _sm.OnSpinStart -= OnSpinStart;
    }

    private void Update()
    {
        float prevTimer = _hideTimer;
        _hideTimer += Time.deltaTime;
        // Comparing the old and new timer calls HideGuide only on the frame that crosses
        // HIDE_TIME, not on every frame after.
        if (prevTimer < HIDE_TIME && _hideTimer > HIDE_TIME)
        {
            HideGuide();
        }
    }

    private void OnBetAmountChange(double newBet)
    {
        if (_warmStart)
        {
            _warmStart = false;
            return;
        }

        // If no prefab exists for the current screen type, _higherBetTutorial stays null and Fill
        // is skipped.
        if (_higherBetTutorial == null)
        {
            ShowGuide();
        }
        if (_higherBetTutorial != null)
        {
            _higherBetTutorial.Fill(newBet);
        }
        _hideTimer = 0;
    }

    private void OnSpinStart()
    {
        HideGuide();
    }

    private void ShowGuide()
    {
        UEGuideWindow prefab = Brain._widescreen ? _higherBetTutorialPrefab : _higherBetTutorialTabletPrefab;
        if (prefab != null)
        {
            _higherBetTutorial = Instantiate(prefab);
            // The value shown is the current bet divided by ten.
            _higherBetTutorial._containerValue.text = HelperMethods.ConvertToShortNumberNotation3(_smModel._currentBetAmount / 10d, true);
        }
    }

    private void HideGuide()
    {
        if (_higherBetTutorial != null)
        {
            _higherBetTutorial.Hide();
        }
    }
}
