/*
 * Wraps text in TextMeshPro vertical-offset tags at a random height each time it is set, then
 * pushes the result to every configured text target. Once no new value arrives for 0.3 seconds, it
 * restores the plain text.
 */
using UnityEngine;
using System;

[ExecuteInEditMode]
public class ShakingTextBoxProxy : TextBoxProxy
{
    string _originalValue;
    float _changeTime;
    [UnityEngine.SerializeField]
    float _defaultAmplitude = 0.2f;
    float _amplitude = 0.2f;

    void Update()
    {
        // Re-setting the original with zero amplitude gives an offset of 0.00, so no tags are
        // added; amplitude then stays zero until the next OnEnable.
        if(UnityEngine.Time.time - _changeTime >= 0.3f)
        {
            _amplitude = 0;
            text = _originalValue;
        }
    }

    void OnEnable()
    {
        _amplitude = _defaultAmplitude;
    }

    override public string text
    {
        get {
            return _value;
        }
        set {            
            _changeTime = UnityEngine.Time.time;
            _originalValue = value;
            _value = value;
            
            float randomHeight = UnityEngine.Random.Range(-_amplitude, _amplitude);
            string startString = "<voffset=" + randomHeight.ToString("0.00") + "em>";
            string endString = "</voffset>";

            // Commas are kept outside the tags. With offset 0.13, the text 1,500 becomes two
            // tagged pieces, 1 and 500, with an unshifted comma between them.
            if(startString != "<voffset=0.00em>")
            {                                                                                    
                _value = startString + _value + endString;                        
                _value = _value.Replace(",", endString + "," + startString);
            }

            if(!_initialized)
            {                    
                // Before initialization the formatted value is kept and flagged to be applied
                // later.
                _waitingForTextSet = true;
            }
            else 
            {                    
                if(_useChildTexts && _childTexts != null)
                {
                    for(int i = 0; i < _childTexts.Length; i++)
                    {
                        if(_childTexts[i] != null)
                            _childTexts[i].text = _value;                        
                    }
                }
                if(_tmpro != null)
                    _tmpro.text = _value;
                if(_tmProUGUI != null)
                    _tmProUGUI.text = _value;
                if(_sf != null)
                    _sf._text = _value;
            }
        }
    }
}
