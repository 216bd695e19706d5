/*
 * Button that, once initialized with Data and an FAQ window, either passes a message to the window
 * or opens a URL when clicked while interactable. Init copies the data, applies its position and
 * size to the RectTransform and shows its caption.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class LinkButton : MonoBehaviour {
    [Serializable]
    public class Data {
        public enum Style {
            Transparent,
            Normal
        };

        public string _url;
        public string _message;
        public string _caption;
        public Style _style;
        public Vector2 _position;
        public Vector2 _size;

        public Data Clone() {
            var d = new Data();
            d._url = _url;
            d._message = _message;
            d._caption = _caption;
            d._size = _size;
            d._position = _position;
            d._style = _style;
            return d;
        }
    };

    [SerializeField]
    TextBoxProxy _text;

    Button _button = null;
    Data _data = null;
    FaqWindow _window = null;
	
    void Start() {
        _button = GetComponent<Button>();
        _button.onClick.AddListener(OnClick);
    }

    void OnClick() {
        if (_button.interactable) {
            // A non-empty message takes priority; the URL opens only when the message is null or
            // empty.
            if (!string.IsNullOrEmpty(_data._message)) {
                if (_window != null) {
                    _window.SendMessage(_data._message);
                }
            }
            else {
                Application.OpenURL(_data._url);
            }
        }
    }

    /// <summary>
    /// Must run before any click, since OnClick reads _data without a null check.
    /// </summary>
    public void Init(Data data, FaqWindow wnd) {
        _window = wnd;
        // Keeps its own copy so later changes to the caller's Data don't affect this button.
        _data = data.Clone();
        var rect = transform as RectTransform;
        if (rect != null) {
            rect.anchoredPosition = _data._position;
            rect.sizeDelta = _data._size;
        }
        if (_text != null) {
            _text.text = data._caption;
        }
    }
	
}
