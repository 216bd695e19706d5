/*
 * Prepares the bar's coin balance display when it starts: fast UI updates, a text prefix and a
 * reset.
 */
using ZENLANIX;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class MiniGameTopBar : MonoBehaviour
{
    public CreditBalance _creditBalance;
    public TextBoxProxy _hintText;
    public Image _hintIcon;
    public Image _coinIcon;
    public List<Transform> _prizesTexts = new List<Transform>();

    public string _coinPretext = string.Empty;

    private string _startPreText;


    void Start()
    {

        // A missing balance is only logged, and the bar is otherwise left as set in the editor.
        if (_creditBalance != null)
        {
            _creditBalance._uiUpdateTime = 0.1f;
            _creditBalance._preText = _coinPretext;
            _creditBalance.Reset();
        }
        else
        {
            ZENLANIX.Debug.LogError("Credit balance not set for MiniGameTopBar.");
        }
    }
}
