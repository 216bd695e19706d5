/*
 * Shows a tk2d sprite as a checked or unchecked box and keeps its button's sprite in step with it.
 * Start looks up both sprite ids by name and only then lets Checked change the sprite.
 */
using UnityEngine;

public class CheckBox : MonoBehaviour
{
    public string _offStateName;
    public string _onStateName;
    public tk2dSprite _sprite;
    public tk2dButton _button;
    public bool _checked = false;

    private bool _setup = false;

    private int _offSpriteId;
    private int _onSpriteId;

    void Start()
    {
        ChangedCollection(_onStateName, _offStateName);

        _setup = true;
        // Setting the property now applies the value stored in the inspector, since _setup is
        // true.
        Checked = _checked;
    }


    /// <summary>
    /// The "on" name comes first, which is the reverse of the field order above.
    /// </summary>
    public void ChangedCollection(string onStateName, string offStateName)
    {
        _offStateName = offStateName;
        _onStateName = onStateName;

        _offSpriteId = _sprite.Collection.GetSpriteIdByName(_offStateName);
        _onSpriteId = _sprite.Collection.GetSpriteIdByName(_onStateName);
    }

    public bool Checked
    {
        get
        {
            return _checked;
        }
        set
        {
            _checked = value;
            // Before Start, only the flag is stored, but the button is still updated with whatever
            // sprite is shown.
            if (_setup)
            {
                if (_checked) 
                {
                    _sprite.spriteId = _onSpriteId;
                }
                else
                {
                    _sprite.spriteId = _offSpriteId;
                }
            }
            _button.UpdateSpriteIds(_sprite.spriteId, _sprite.GetCurrentSpriteDef().name);
        }
    }
}
