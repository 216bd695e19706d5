/*
 * Alternates between two messages in a cycle lasting _message1Time plus _message2Time seconds. The
 * text is written only when the shown message changes, or on the first update after StartRotation.
 * Messages go to _letters and _digitsOnly is cleared. Enabling or disabling the object clears both
 * text boxes.
 */
using UnityEngine;

public class TextMessageRotator : MonoBehaviour
{
    public string _message1;
    public string _message2;

    public float _message1Time = 3.0f;
    public float _message2Time = 3.0f;

    float _currentTime = 0;
    
    public TextBoxProxy _letters;
    public TextBoxProxy _digitsOnly;

    bool	_warmStart;

    /// <summary>
    /// Resets the cycle and sets _warmStart, so the direct Update call shows the first message at
    /// once instead of waiting for the next change.
    /// </summary>
    public void StartRotation(string m1, float t1, string m2, float t2)
    {
        _warmStart     = true;
        _currentTime   = 0;
        _message1 	   = m1;
        _message1Time  = t1;
        _message2 	   = m2;
        _message2Time  = t2;

        Update();
    }
    
    // Use this for initialization
    void Start()
    {

    }
    
    void OnEnable()
    {
        if(_letters      != null)
        {
            _letters.text = string.Empty;
        }

        if(_digitsOnly != null)
        {
            _digitsOnly.text = string.Empty;
        }
    }

    void OnDisable()
    {
        // Clears both text boxes in the same way as enabling does.
        OnEnable();
    }

    // Update is called once per frame
    void Update()
    {
        // The message index is compared before and after advancing the clock. For example, with 3
        // s each, going from 2.99 to 3.01 switches from message 1 to message 2. Passing 6 wraps
        // the clock to 0, which maps back to message 1.
        int startM = TimeToMessage(_currentTime);
        _currentTime += Time.deltaTime;
        if(_currentTime > _message1Time + _message2Time)
        {
            _currentTime = 0;
        }
        int endM = TimeToMessage(_currentTime);

        // Text is written only on a change, not every frame.
        if(startM != endM || _warmStart)
        {
            _warmStart = false;
            string m = (endM == 0) ? _message1 : _message2;
            if(ContainsLetter(m))
            {
                if(_letters != null)
                {
                    _letters.text = m;
                }

                if(_digitsOnly != null)
                {
                    _digitsOnly.text = string.Empty;
                }
            }
            else
            {
                if(_letters      != null)
                {
                    _letters.text = m;
                }

                if(_digitsOnly != null)
                {
                    _digitsOnly.text = string.Empty;
                }
            }
        }
    }

    /// <summary>
    /// Returns 0 for times below _message1Time, 1 from _message1Time up to the end of the cycle,
    /// and 0 for anything else, including exactly 0.
    /// </summary>
    int TimeToMessage(float t)
    {
        if(t > 0 && t < _message1Time)
        {
            return 0;
        }
        else if(t >= _message1Time && t < _message1Time + _message2Time)
        {
            return 1;
        }

        return 0;
    }

    /// <summary>
    /// Uses char.IsLetter, so any Unicode letter counts, and a message of only digits and symbols
    /// returns false.
    /// </summary>
    bool ContainsLetter(string msg)
    {
        for(int i=0; i<msg.Length; i++)
        {
            char c = msg[i];
            if(char.IsLetter(c))
            {
                return true;
            }
        }
        return false;
    }
}
