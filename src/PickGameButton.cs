/*
 * Forwards a Button click to OnClick, passing this component so a listener can tell which of
 * several buttons was pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class PickGameButton : MonoBehaviour {

    public System.Action<PickGameButton> OnClick;

    public Button _button { get; private set; }

	void Awake ()
	{
	    _button = GetComponent<Button>();
	    _button.onClick.AddListener(EvtOnClick);
	}

    void EvtOnClick()
    {
        if (OnClick != null)
            OnClick(this);
    }
}
