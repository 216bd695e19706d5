/*
 * Plays click feedback for the OptionPickScreenButton on the same GameObject: each click
 * instantiates up to two effect prefabs under their parents and plays the symbol animation,
 * skipping any reference left unassigned.
 */
using UnityEngine;
using Holoville.HOTween;

public class OptionPickScreenButtonAnimator : MonoBehaviour 
{
    public Transform _pickFxPrefab;
    public Transform _fxParent;

    public Transform _pickFxPrefab2;
    public Transform _fxParent2;

    public SymbolAnimation _animation;

    void Start () 
	{
        OptionPickScreenButton button = GetComponent<OptionPickScreenButton>();
		if (button != null)
		{
            // Subscribed in Start; without a button on this object no effects ever play.
            button.OnClick += OnClick;
		}
	}

    void OnClick(OptionPickScreenButton btn)
    {
        if (_pickFxPrefab != null)
        {
            FCUtils.InstantiateAsChild(_pickFxPrefab, _fxParent, true);
        }

        if (_pickFxPrefab2 != null)
        {
            FCUtils.InstantiateAsChild(_pickFxPrefab2, _fxParent2, true);
        }

        if (_animation != null)
        {
            _animation.Play(null, null);
        }
    }
}
