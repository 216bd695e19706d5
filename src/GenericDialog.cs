/*
 * A yes/no dialog window. SetData fills the texts and stores a callback; the buttons record the
 * answer and ask the window to hide; after hiding, the callback receives whether yes was pressed.
 * When a response is required, CanHide reports false until a button has been clicked.
 */
using System;

public class GenericDialog : WindowV2
{
    public TextBoxProxy _title1;
    public TextBoxProxy _bodyText;
    public TextBoxProxy _yesButtonText;
    public TextBoxProxy _noButtonText;
    public UnityEngine.GameObject _yesButton;
    public UnityEngine.GameObject _noButton;
    public UnityEngine.GameObject _closeButton;

    public Action<bool > _dialogClosedCb;

    // Mutable
    [UnityEngine.HideInInspector] public bool _canClose;
    bool _yesButtonPressed;

    /// <summary>
    /// Points at the most recently awoken dialog.
    /// </summary>
    public static GenericDialog instance;

    public void Awake()
    {
        instance = this;
    }

    public void SetData(string title, string bodyText, Action<bool> callback, string yesButtonText, string noButtonText, bool requireResponse)
    {
        FC.Debug.Log($"GenericDialog.SetData: title='{title}', body='{bodyText}'");
        _dialogClosedCb = callback;
        _title1.text = title;
        _bodyText.text = bodyText;
        _yesButtonText.text = yesButtonText;
        _canClose = !requireResponse;
        if (!_canClose)
        {
            _closeButton.gameObject.SetActive(false);
        }
        if (string.IsNullOrEmpty(noButtonText))
        {
            _noButton.gameObject.SetActive(false);
            // Move yes button to the middle
            UnityEngine.Vector3 pos = _yesButton.transform.localPosition;
            pos.x = 0;
            _yesButton.transform.localPosition = pos;

        }
        else
        {
            _noButtonText.text = noButtonText;
        }
    }

    protected override bool CanHide()
    {
        return _canClose;
    }

    protected override void OnAfterHide()
    {
        TryCloseCb();
    }

    public void YesButtonClicked()
    {
        // _canClose is set before TryHide so that CanHide reports true even when a response was
        // required.
        _canClose = true;
        _yesButtonPressed = true;
        TryHide(false);
    }

    public void NoButtonClicked()
    {
        _canClose = true;
        _yesButtonPressed = false;
        TryHide(false);
    }

    /// <summary>
    /// The field is cleared before the call, so the callback runs at most once per SetData. A
    /// callback that calls SetData again keeps its new callback.
    /// </summary>
    void TryCloseCb()
    {
        if (_dialogClosedCb != null)
        {
            var closedCB = _dialogClosedCb;
            _dialogClosedCb = null;
            closedCB(_yesButtonPressed);
        }
    }
}
