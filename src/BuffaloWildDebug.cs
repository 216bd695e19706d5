/*
 * Shows the static Buffalo Wilds debug text in a box parented under the lobby top bar. It
 * refreshes the box at the start of each spin and removes itself when the slot-machine UI unloads.
 */
using UnityEngine;

public class BuffaloWildDebug : MonoBehaviour
{
    public GameObject _root;
    public TextBoxProxy _text;

    void Awake()
    {
        gameObject.SetActive(false);

        SlotMachine.instance.OnSpinStart += OnSpinStart;
        SlotMachine.instance.OnUnloadUi += OnUnloadUi;
    }

    void Start()
    {
        transform.SetParent(LobbyTopBar.instance.transform);
        // The offset is applied after reparenting, so it is measured from the top bar's anchors.
        GetComponent<RectTransform>().anchoredPosition = new Vector2(-6, -60);
    }

    void OnUnloadUi(UiManagerSlotMachine uiManagerSlotMachine)
    {
        // Unsubscribes before destroying the object so the singleton's events no longer call into
        // it.
        SlotMachine.instance.OnSpinStart -= OnSpinStart;
        SlotMachine.instance.OnUnloadUi -= OnUnloadUi;
        Destroy(gameObject);
    }

    void OnSpinStart()
    {
        // Null and empty text both hide the root and clear the label.
        if (string.IsNullOrEmpty(CustomBuffaloWilds._debugText))
        {
            _root.SetActive(false);
            _text.text = "";
        }
        else
        {
            _root.SetActive(true);
            _text.text = CustomBuffaloWilds._debugText;
        }
    }
}
