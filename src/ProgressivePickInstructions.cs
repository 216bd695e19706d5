/*
 * Opens the instruction panel by growing its x scale from zero to its set scale over half a
 * second. It closes by shrinking x back to zero and then raising OnClose with itself.
 */
using System;
using Holoville.HOTween;
using UnityEngine;

public class ProgressivePickInstructions : MonoBehaviour
{
    [Serializable]
    public struct PrizeDescriptionView
    {
        public TextBoxProxy _name;
        public TextBoxProxy _description;
        public tk2dSprite _icon;
    }

    public TextBoxProxy _title;
    public TextBoxProxy _description;
    public PrizeDescriptionView[] _prizeViews;
    public event Action<ProgressivePickInstructions> OnClose;
    private bool _closing;

    void Awake()
    {
        // Open
        Vector3 scale = transform.localScale;
        Vector3 newScale = new Vector3(0, scale.y, scale.z);
        transform.localScale = newScale;
        HOTween.To(transform, 0.5f, new TweenParms().Prop("localScale", scale)
            .OnComplete(() => { }));
    }

    void CloseButtonPressed()
    {
        // Further presses during the closing tween are ignored, so OnClose fires only once.
        if (_closing)
            return;

        _closing = true;
        Vector3 scale = transform.localScale;
        Vector3 newScale = new Vector3(0, scale.y, scale.z);
        HOTween.To(transform, 0.5f, new TweenParms().Prop("localScale", newScale)
            .OnComplete(() =>
        {
            if (OnClose != null)
                OnClose(this);
        }));
    }
}
