/*
 * Shows the player's persisted guid on start and lets them copy it to the clipboard. Two buttons
 * open the contact-support flow with a fixed message: one asks for a refund of purchases, the
 * other asks to be allowed to play on this device.
 */
using UnityEngine;
using ZENLANIX;

public class LocationGateScreen : MonoBehaviour
{
    public TextBoxProxy _guid;

    public void Start()
    {
        // Reads the guid once in Start, so DataPersister.instance and its _data must already exist
        // when this screen starts.
        _guid.text = DataPersister.instance._data.guid;
    }

    public void RequestRefund()
    {
        FaqWindow.ContactUs("My device is located in Washington state, and am contacting customer support to request a refund for the purchases I made in DORBETOR Slots. Please advise with necessary next steps. Thank you.");
    }

    public void RequestWhitelist()
    {
        FaqWindow.ContactUs("My device is not located in Washington state and I am requesting the ability to play DORBETOR Slots on this device.  I acknowledge that I am not permitted to play DORBETOR Slots in Washington state. I agree not to play DORBETOR Slots in Washington state or any other location where prohibited under applicable law.");
    }

    public void CopyGuid()
    {
        // Copies the current persisted value, not the text box, so it stays correct even if the
        // displayed text changed.
        UniPasteBoard.SetClipBoardString(DataPersister.instance._data.guid);
    }
}
