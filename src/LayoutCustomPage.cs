/*
 * Fills a custom paytable page from a single CustomPageInfo argument: it checks the argument,
 * wires the optional close button to hide the page's paytable, then shows the info's sprite
 * through SetImage.
 */
using UnityEngine;
using UnityEngine.UI;

public class LayoutCustomPage : PaytablePage
{
    public Transform _root;
    public Image _image;
    public Button _closeButton;

    public override void SetData(PaytablePage page, params object[] data)
    {
        if (data == null || data.Length != 1)
        {
            ZENLANIX.Debug.LogError("Wrong arguments.");
            return;
        }

        var info = data[0] as Paytable.CustomPageInfo;
        if (info == null)
        {
            ZENLANIX.Debug.LogError("Wrong argument type.");
            return;
        }

        if (_closeButton != null)
        {
            // The lambda captures page, which is this instance when called through
            // SetData(Paytable, ...), so its _paytable is already set; each SetData call adds one
            // more listener.
            _closeButton.onClick.AddListener(() => page._paytable.TryHide());
        }

        SetImage(info._sprite);
    }

    public void SetImage(Sprite sprite)
    {
        // A missing image is skipped without a log, unlike bad arguments.
        if (_image != null)
        {
            _image.sprite = sprite;
        }
    }

}
