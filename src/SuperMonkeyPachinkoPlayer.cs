/*
 * Holds one player's score and in-game state; SetActive only hides the bucket and greys the monkey
 * rather than disabling the object, and inactive players ignore added points.
 */
using UnityEngine;
using UnityEngine.UI;

public class SuperMonkeyPachinkoPlayer : MonoBehaviour
{
    public SuperMonkeyPachinko _bonus;
    public TextBoxProxy _pointsText;
    public Image _monkey;
    public SpriteRenderer _bucket;
    
    public double _points { get; private set; }
    public bool _active { get; private set; }

    void Start()
    {
        // A player starts active only if its GameObject was.
        _active = gameObject.activeSelf;
    }

    public void TryAddPoints(double points)
    {
        if (_active)
        {
            _points += points;
            _pointsText.text = _points.ToString("N0");
        }
    }

    public void SetActive(bool active)
    {
        _active = active;
        _bucket.enabled = active;
        var c = active ? Color.white : Color.grey;
        _monkey.color = c;
    }
}
