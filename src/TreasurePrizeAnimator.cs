/// <summary>
/// Displays a prize's sprite, amount label and highlight particles. The label is hidden in Awake;
/// the first ShowText call activates it and fades its colour in from zero alpha over 0.1 s through
/// HOTween, and later calls only replace the text. The double overload formats with N0, so 1234.6
/// shows as 1,235 with comma grouping. Highlight plays the particle effect, and StopHighlight stops
/// and clears it, when it is assigned.
/// </summary>
public class TreasurePrizeAnimator : UnityEngine.MonoBehaviour
{
    public TreasurePrizeType    _type;
    public UnityEngine.ParticleSystem   _highlightFx;

    public UnityEngine.SpriteRenderer _sprite;
    public TextBoxProxy         _amount;

    private void Awake()
    {
        if (_amount != null)
        {
            _amount.gameObject.SetActive(false);
        }
    }//Awake()

    public void Highlight()
    {
        if (_highlightFx != null)
        {
            _highlightFx.Play();
        }
    }//Highlight()

    public void StopHighlight()
    {
        if (_highlightFx != null)
        {
            _highlightFx.Stop(true);
            _highlightFx.Clear(true);
        }
    }//StopHighlight()

    public void ShowText(string str, string suffix = "")
    {
        if (_amount != null)
        {
            if (!_amount.gameObject.activeSelf)
            {
                _amount.gameObject.SetActive(true);
                var oldColor   = _amount.color;
                var newColor   = new UnityEngine.Color(oldColor.r, oldColor.g, oldColor.b, 0);
                var fadeParams = new Holoville.HOTween.TweenParms()
                    .Prop("color", newColor);
                Holoville.HOTween.HOTween.From(_amount, 0.1f, fadeParams);
            }
            _amount.text = str + suffix; //need to be consistent with this in all slot games!
        }
    }

    public void ShowText(double amt, string suffix = "")
    {
        ShowText(amt.ToString("N0"), suffix);
    }
}
