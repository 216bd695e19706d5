/*
 * Shows a symbol's static sprite on this object's Image by taking the symbol's animation from the
 * pool and copying its sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialSymbol : MonoBehaviour
{
    public SymbolValue _value;

    public void GrabSymbol(float animTime)
    {
        SymbolAnimation symbolAnimation = SymbolPoolManager.GetFromPool(new SymbolSpriteData(SlotMachine.instance._model._symbolCollectionManagerModel.GetSymbol(_value), false)._symbolAnimationPrefab);
        SMBCustomSymbolAnimationSkin custom = symbolAnimation.GetComponent<SMBCustomSymbolAnimationSkin>();
        // The optional skin runs before the sprite is read, so the copied sprite reflects its
        // changes.
        if (custom != null)
        {
            custom.OnPaytableCreate(symbolAnimation, _value);
        }

        Sprite sprite = symbolAnimation._staticAnimationSR.sprite;
        // An Image is added first if the object lacks one.
        transform.GetOrAddComponent<Image>().sprite = sprite;
    }

    public void RestoreSymbol(float animTime)
    {
    }
}
