/*
 * Spin button handling for the map bonus wheel. Awake hides the prompt, locks the button and turns
 * UI physics on. ShowComplete unlocks the button. A press locks it again and spins to the preset
 * slice, then plays the landing effect. After that it either re-enables spinning in debug mode or
 * triggers Hide after 3 seconds. DestroyAfterHide removes the wheel and turns physics off.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

public class MapProgressBonusWheel : BonusWheelBaseV2
{
    public Animator _animator;

    public GameObject _spinButtonVfx;

    public bool _debugSpin;

    public CanvasGroup _tapToSpinText;
    public Button _spinButton;

    private void Awake()
    {
        _tapToSpinText.alpha = 0;
        _spinButton.interactable = false;

        UiManager._needsPhysics = true;
        UiManager.instance.SetPhysicsSettings();
    }

    public void SpinButtonPressed()
    {
        // Locking first stops a second press from starting another spin.
        _spinButton.interactable = false;
        _spinButtonVfx.SetActive(false);

        _tapToSpinText.DOFade(0, 0.3f);

        StartCoroutine(SpinCor());
    }

    private IEnumerator SpinCor()
    {
        yield return StartCoroutine(DoSpin());

        _slices[_targetSliceIndex].PlayNormalLandVFX();

        // In debug mode the wheel stays up and can be spun again without hiding.
        if (_debugSpin)
        {
            _spinButton.interactable = true;
        }
        else
        {
            yield return new WaitForSeconds(3);
            _animator.SetTrigger("Hide");
        }
    }

    public void ShowComplete()
    {
        _tapToSpinText.DOFade(1, 0.3f);
        _spinButton.interactable = true;
    }

    public void DestroyAfterHide()
    {
        Destroy(gameObject);

        UiManager._needsPhysics = false;
        UiManager.instance.SetPhysicsSettings();
    }
}
