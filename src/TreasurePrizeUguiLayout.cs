/*
 * Fills a uGUI prize panel. Init writes the amount with group separators and no decimals, then
 * looks up the sprite for the prize type.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TreasurePrizeUguiLayout : MonoBehaviour 
{
    [System.Serializable]
    public class TreasurePrizeSprites
    {
        public TreasurePrizeType _type;
        public Sprite _sprite;
    }

    public TreasurePrizeSprites[] _prizeSprites;
    public TextMeshProUGUI _prizeAmount;
    public Image _prizeImage;

    public Sprite GetPrizeSprite(TreasurePrizeType type)
    {
        // A linear scan where the first entry with a matching type wins.
        for (int i = 0; i < _prizeSprites.Length; i++)
        {
            TreasurePrizeSprites s = _prizeSprites[i];
            if (s._type == type)
            {
                return s._sprite;
            }
        }
        // With no match, Init sets the image's sprite to null.
        return null;
    }

    public void Init(TreasurePrizeType type, double amount)
    {
        _prizeAmount.text = amount.ToString("N0");
        _prizeImage.sprite = GetPrizeSprite(type);
    }
}
