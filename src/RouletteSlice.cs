/*
 * One wheel slice, configured from a tab-separated tuning line. Column 2 marks AllWin, column 3
 * holds the multiplier, column 4 the weight and the optional column 5 a bonus type name. The prize
 * is the multiplier times the base value, and SetValid decides whether GetWinnings pays that prize
 * or zero.
 */
using System;
using UnityEngine;

public class RouletteSlice : MonoBehaviour
{
    public enum BonusType
    {
        None,
        Progress,
        AllProgress
    }

    public TextBoxProxy _prizeText, _descriptionText;
    public BonusType _bonus { get; private set; }

    double _prizeAmount;
    bool _active;
    public float _multiplier { get; private set; }
    public int _weight { get; private set; }
    public bool _allWin { get; private set; }

    public void Init(string tuningData, double baseValue)
    {
        try
        {
            string[] parsedTokens = tuningData.Split('\t');
            _allWin = (parsedTokens[2] == "AllWin");            
            // Invariant culture makes "2.5" parse the same way on any system locale.
            _multiplier = float.Parse(parsedTokens[3], System.Globalization.CultureInfo.InvariantCulture);
            _weight = Int32.Parse(parsedTokens[4]);
            // A missing or empty sixth column means no bonus; any other text must exactly match a
            // BonusType name, or Enum.Parse throws and the catch below handles it.
            _bonus = (parsedTokens.Length < 6 || string.IsNullOrEmpty(parsedTokens[5])) ? BonusType.None : (BonusType)Enum.Parse(typeof(BonusType), parsedTokens[5]);
        }
        catch (Exception ex)
        {
            Debug.LogError("RouletteSlice: Error parsing slice: " + ex.Message);
            // After a parse failure the prize stays 0 and neither text is updated, although fields
            // parsed before the failing column keep their values.
            return;
        }

        _prizeAmount = _multiplier * baseValue;
        _prizeText.text = _prizeAmount.ToString("N0");
        _descriptionText.text = _bonus == BonusType.None ? string.Empty : _bonus.ToString();
    }      
        
    public void SetValid(bool playerActive)
    {        
        // AllWin slices stay payable even after the player ball is out.
        _active = playerActive || _allWin;
        if (!_active)
        {
            _prizeText.color = new Color(1, 1, 1, 0.5f);
            _descriptionText.color = new Color(1, 1, 1, 0.5f);
        }
    }

    public double GetWinnings()
    {
        // A slice pays only once SetValid has marked it active; before that, GetWinnings returns
        // 0.
        return _active ? _prizeAmount : 0;
    }
}
