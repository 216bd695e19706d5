/*
 * Shows the prize on a jackpot symbol during the respin feature. Prize data comes from the
 * mechanic for the symbol's cell, either through SetupData or when the symbol animation attaches
 * to a board symbol. That data then decides which prize objects, text, colours and spine skins are
 * visible. ShowFinalValue and GetFinalPrize use the final prize value at the current bet.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System;

/// <summary>
/// Base for symbol components that receive their board position; SetupData does nothing here.
/// </summary>
public class JackpotSymbolBase : MonoBehaviour {
    public virtual void SetupData(SymbolPosition pos) { }
}

public class SingleSymbolReelJackpotSymbol : JackpotSymbolBase {

    [Serializable]
    public class Prize {
        public CustomSingleSymbolReelJackpotRespins.JpSymbolPrizeType _prizeType;
        public GameObject _gameObject;
        public GameObject _blurredObject;
    }

    /// <summary>
    /// Static, so setting it affects every instance: while it is true, each data refresh hides all
    /// prize objects instead of showing the base value.
    /// </summary>
    public static bool _hideAll = false;

    public TextBoxProxy _coinPrizeText;
    public TextBoxProxy _coinPrizeTextBlurred;
    public Prize[] _prizes;
    public Color[] _faceColors;
    public TextBoxProxy _colorChangeText;

    private SlotMachineModel _model;
    private CustomSingleSymbolReelJackpotRespins _mechanic;
    private CustomSingleSymbolReelJackpotRespins.JackpotSymbolData _data;
    private SymbolAnimation _symbolAnimation;

    private void Awake()
    {
        _model = SlotMachine.instance._model;
        _mechanic = _model.GetCustomMechanics<CustomSingleSymbolReelJackpotRespins>();
        _symbolAnimation = GetComponent<SymbolAnimation>();
        if (_symbolAnimation != null)
        {
            _symbolAnimation.OnAttach += OnAttach;
        }
    }

    private void OnDestroy()
    {
        if (_symbolAnimation != null)
        {
            _symbolAnimation.OnAttach -= OnAttach;
        }
    }

    public override void SetupData(SymbolPosition pos) {
        base.SetupData(pos);
        _data = _mechanic.GetJpSymbolData(pos._reel, pos._position);

        SetupDataVisual();
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Refreshes the data whenever the animation attaches to a board symbol. The row comes from the
    /// reel's final board position offset minus one, not from the symbol's own row.
    /// </summary>
    private void OnAttach(SymbolAnimation anim, ReelSymbol symbol) {
        // Need to adjust for delay caused by offset positioning of symbol
        int symbolPos = _model._symbolCollectionManagerModel.GetFinalBoardPositionOffset(symbol._ReelId) - 1;
        _data = _mechanic.GetJpSymbolData(symbol._ReelId, symbolPos);

        SetupDataVisual();
    }

    private void SetupDataVisual() {
        if (_hideAll) {
            HideAll();
            return;
        }

        ShowBaseValue();
    }

    /// <summary>
    /// Shows only the prize objects matching the data's prize type. It sets the spine skin to the
    /// lower-case prize type name, or to "default" with the coin amount filled in for coin prizes;
    /// resetting each animation applies the skin.
    /// </summary>
    public void ShowBaseValue() {
        for (int i = 0; i < _prizes.Length; i++) {
            _prizes[i]._gameObject.SetActive(_prizes[i]._prizeType == _data._prizeType);
            _prizes[i]._blurredObject.SetActive(_prizes[i]._prizeType == _data._prizeType);
        }

        string skin = _data._prizeType.ToString().ToLower();
        if (_data._prizeType == CustomSingleSymbolReelJackpotRespins.JpSymbolPrizeType.CoinValue) {
            SetPrizeAmount(_data.GetBaseValue(_betAmount));
            skin = "default";
        }

        if (_symbolAnimation != null) {
            var anims = _symbolAnimation._special1AnimatedChildren._animations;
            for (int i = 0, n = anims.Count; i < n; i++) {
                if (anims[i] != null) {
                    anims[i].initialSkinName = skin;
                    anims[i].Reset();
                }
            }
        }
    }

    /// <summary>
    /// Hides every prize object and shows only the coin text, set to the final prize value.
    /// </summary>
    public void ShowFinalValue() {
        HideAll();
        SetPrizeAmount(_data.GetPrizeValue(_betAmount));
        _coinPrizeText.gameObject.SetActive(true);
    }

    /// <summary>
    /// Prefers the last bet amount and falls back to the current bet when that is zero.
    /// </summary>
    public double _betAmount {
        get {
            double betAmount = _model._lastBetAmount; // Jump straight to last bet amount
            if (betAmount == 0) {
                betAmount = (ObscuredDouble)_model._currentBetAmount;
            }
            return betAmount;
        }
    }

    public void SetPrizeAmount(double amount) {
        TextBoxProxy amountField = _coinPrizeText;
        string newValue = HelperMethods.ConvertToShortNumberNotation3(amount, true);
        _coinPrizeTextBlurred.text = newValue;
        amountField.text = newValue;

        // The text colour depends on how many letter steps the amount is above the bet. For
        // example, a value index of 3 against a bet index of 1 picks _faceColors[2]; amounts at or
        // below the bet's index use the first colour, and large gaps use the last.
        int originIndex = HelperMethods.GetLetterIndex(_betAmount);
        int valueIndex = HelperMethods.GetLetterIndex(amount);
        int index = Mathf.Clamp(valueIndex - originIndex, 0, _faceColors.Length - 1);
        _colorChangeText.color = _faceColors[index];
    }

    public double GetFinalPrize() {
        return _data.GetPrizeValue(_betAmount);
    }

    public void HideAll()
    {
        for (int i = 0; i < _prizes.Length; i++)
        {
            _prizes[i]._gameObject.SetActive(false);
            _prizes[i]._blurredObject.SetActive(false);
        }
    }
}
