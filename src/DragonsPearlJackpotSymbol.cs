/*
 * Draws a jackpot symbol from the DragonsPearlMechanic data for its reel cell: either a multiplier
 * graphic, or a prize-type graphic plus, for coin prizes, a value whose colour shows its size
 * against the bet. SetupData, used by the winline banner, takes the position it is given, while
 * OnAttach, raised by the sibling SymbolAnimation, derives the row from the final board offset.
 * Both then call SetupDataVisual, which obeys the static _hideAll and _showMultipliers switches
 * shared by every instance. Values are scaled by _betAmount, which falls back to the current bet
 * when the last bet is zero.
 */
using UnityEngine;

public class DragonsPearlJackpotSymbol : JackpotSymbolBase
{
    public static bool _hideAll = false;
    public static bool _showMultipliers = true;

    [System.Serializable]
    public class Prize
    {
        public DragonsPearlMechanic.JpSymbolPrizeType _prizeType;
        public GameObject _gameObject;
        public GameObject _blurredObject;
    }

    public TextBoxProxy _coinPrizeText;
    public TextBoxProxy _coinPrizeTextBlurred;
    public Prize[] _prizes;

    /// <summary>
    /// Indexed in parallel with _blurredMultipliers, which must be at least as long.
    /// </summary>
    public GameObject[] _multipliers;
    public GameObject[] _blurredMultipliers;

    public Color[] _faceColors;
    public TextBoxProxy _colorChangeText;

    SlotMachineModel _model;
    DragonsPearlMechanic _mechanic;
    DragonsPearlMechanic.JackpotSymbolData _data;
    SymbolAnimation _symbolAnimation;


    void Awake()
    {
        _model = SlotMachine.instance._model;
        _mechanic = _model.GetCustomMechanics<DragonsPearlMechanic>();

        _symbolAnimation = GetComponent<SymbolAnimation>();
        if (_symbolAnimation != null) _symbolAnimation.OnAttach += OnAttach;

    }

    private void OnDestroy()
    {
        if (_symbolAnimation != null)
            _symbolAnimation.OnAttach -= OnAttach;
    }


    // Mechanics methods
    public bool HasMultiplier()
    {
        // A multiplier of 1 or less counts as none.
        return (_data._multiplier > 1);
    }

    public Sprite GetMultiplierSprite()
    {
        if (HasMultiplier())
        {
            // The multiplier index is expected to be valid whenever the multiplier exceeds 1.
            return _multipliers[_data._multiplierIndex].GetComponent<SpriteRenderer>().sprite;
        }

        return null;
    }

    public void HideMultiplier()
    {
        // Only the sharp multiplier objects are hidden; the blurred ones keep their state.
        foreach (GameObject o in _multipliers)
        {
            o.SetActive(false);
        }
    }


    /* This is the entry point used by the winline banner animation */
    public override void SetupData(SymbolPosition pos)
    {
        base.SetupData(pos);

        _data = _mechanic.GetJpSymbolData(pos._reel, pos._position);

        SetupDataVisual();
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    void OnAttach(SymbolAnimation anim, ReelSymbol symbol)
    {
        // This one is trickier because we have to get the y value from the final board positions array
        int finalBoardOffset = _model._symbolCollectionManagerModel.GetFinalBoardPositionOffset(symbol._ReelId);
        // The row used for data lookup is one less than the final board offset for this reel.
        int y = finalBoardOffset - 1;

        _data = _mechanic.GetJpSymbolData(symbol._ReelId, y);

        SetupDataVisual();
    }

    void SetupDataVisual()
    {
        // _hideAll overrides every other display choice.
        if (_hideAll)
        {
            HideAll();
            return;
        }

        // Clear multipliers first
        for (int i = 0, n = _multipliers.Length; i < n; i++)
        {
            _multipliers[i].SetActive(false);
            _blurredMultipliers[i].SetActive(false);
        }

        bool showingMultiplier = false;
        // An index out of range, such as -1, means no multiplier, so the base prize is shown
        // instead.
        if (_showMultipliers && _data._multiplierIndex >= 0 && _data._multiplierIndex < _multipliers.Length)
        {
            showingMultiplier = true;
            _multipliers[_data._multiplierIndex].SetActive(true);
            _blurredMultipliers[_data._multiplierIndex].SetActive(true);
        }
        
        ShowBaseValue(showingMultiplier);
    }

    public void ShowBaseValue(bool showingMultiplier)
    {
        // Show the found value
        foreach (Prize p in _prizes)
        {
            // A prize object is shown only when its type matches the data and no multiplier is
            // shown.
            p._gameObject.SetActive(!showingMultiplier && p._prizeType == _data._prizeType);
            p._blurredObject.SetActive(!showingMultiplier && p._prizeType == _data._prizeType);
        }

        // Only coin prizes get a number, and it is the base value without any multiplier.
        if (!showingMultiplier && _data._prizeType == DragonsPearlMechanic.JpSymbolPrizeType.CoinValue)
        {
            SetPrizeAmount(_data.GetBaseValue(_betAmount));
        }
    }

    public void ShowFinalValue()
    {
        HideAll();
        // Unlike ShowBaseValue, this shows the full prize value with only the coin text left
        // visible.
        SetPrizeAmount(_data.GetPrizeValue(_betAmount));
        _coinPrizeText.gameObject.SetActive(true);
    }

    public double _betAmount
    {
        get
        {
            CodeStage.AntiCheat.ObscuredTypes.ObscuredDouble bet = _model._lastBetAmount;
            // A zero last bet, such as before any spin, falls back to the current bet.
            if ((double)bet == 0.0f)
            {
                bet = (double)_model._currentBetAmount;
            }

            return (double)bet;
        }
    }

    public void SetPrizeAmount(double amount)
    {
        string amountStr = HelperMethods.ConvertToShortNumberNotation3(amount, true);
        _coinPrizeText.text = _coinPrizeTextBlurred.text = amountStr;

        var betAmount = HelperMethods.GetLetterIndex(_betAmount);
        var pickedAmount = HelperMethods.GetLetterIndex(amount);

        // The colour index is the prize's letter index minus the bet's, clamped to the array; bet
        // 1 and prize 3 pick colour 2, and prizes below the bet use colour 0.
        var colorIndex = Mathf.Clamp(pickedAmount - betAmount, 0, _faceColors.Length - 1);
        _colorChangeText.color = _faceColors[colorIndex];
    }

    public double GetFinalPrize()
    {
        return _data.GetPrizeValue(_betAmount);
    }

    // Helpers

    public void HideAll()
    {
        // Blurred multipliers are not touched here.
        foreach (Prize p in _prizes)
        {
            p._gameObject.SetActive(false);
            p._blurredObject.SetActive(false);
        }

        foreach (GameObject o in _multipliers)
        {
            o.SetActive(false);
        }
    }
}
