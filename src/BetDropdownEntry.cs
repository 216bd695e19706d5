/*
 * A list entry that, when GUIOnClick runs, raises OnClick with itself so the dropdown can read its
 * _index.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BetDropdownEntry : MonoBehaviour
{
    public RectTransform _rt;
    public Toggle _toggle;
    public TextBoxProxy _text;
    public Button _button;

    public int _index { get; set; }

    public void GUIOnClick()
    {
        if (OnClick != null)
        {
            OnClick(this);
        }
    }

    public event Action<BetDropdownEntry> OnClick;
}
