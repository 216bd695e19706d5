/*
 * Runs the bonus wheel's prize logic. Init turns the serialized slice list into runtime prizes.
 * Each RandomizePrizes call picks a landing slice, collects one prize per active survivor slot and
 * applies it at once, adding credits, spins or a new survivor. The caller seeds _credits, _spins,
 * _winnings, _playerSurvivorId and the player's slot in _survivorsActivated before the first roll,
 * then reads _currentDestination and _winningPrizes to animate. Once every slot is active, all
 * Teamup slices become Jackpot until Init rebuilds the prizes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class SurvivorsBonusWheelMechanic : CustomMechanics
{
    public const int STARTING_SPINS = 3;

    [Serializable]
    public struct WheelSliceInfo
    {
        public BonusWheelPrizeType type;
        public double value;
    }

    public BonusWheelPrize[] _slicePrizes;
    public WheelSliceInfo[] _slices = new WheelSliceInfo[0];

    /// <summary>
    /// Offset of each survivor slot from the landing slice, indexed by slot like
    /// _survivorsActivated.
    /// </summary>
    [NonSerialized] public int[] _survivorOffsets = { 3, 1, -1, -3 };
    /// <summary>
    /// Maps a player survivor id to the slot index used in _survivorsActivated and on the wheel;
    /// for example, id 0 uses slot 3.
    /// </summary>
    [NonSerialized] public int[] _survivorsVisualMap = { 3, 0, 2, 1 };

    [NonSerialized] public int _playerSurvivorId;
    [NonSerialized] public bool[] _survivorsActivated = new bool[4];

    public int _currentDestination { get; private set; }
    public BonusWheelPrize[] _winningPrizes { get; private set; }

    public double _winnings { get; set; }
    public int _spins { get; set; }
    public double _credits { get; set; }

    private double _jackPot = 1000000;

    protected override void Init()
    {
        // New prize objects are built here, so ReplacePrizes changes only these and leaves _slices
        // as authored.
        _slicePrizes = new BonusWheelPrize[_slices.Length];
        for (int i = 0; i < _slices.Length; i++)
        {
            _slicePrizes[i] = new BonusWheelPrize(_slices[i].type, _slices[i].value);
        }
    }

    public override void Unload()
    {

    }

    public void RandomizePrizes()
    {
        _currentDestination = Random.Range(0, _slicePrizes.Length);
        _winningPrizes = GetWinningPrizes(_currentDestination);

        // Prizes are applied in slot order. A Teamup here only affects later rolls, since
        // _winningPrizes is already fixed.
        for (int i = 0; i < _winningPrizes.Length; i++)
        {
            switch (_winningPrizes[i]._type)
            {
                case BonusWheelPrizeType.CoinValue:
                    // Coin slices multiply the seeded bonus credits: value 5 with _credits 200
                    // adds 1000.
                    var coinValue = _winningPrizes[i]._value * _credits;
                    AddCredits(coinValue);
                    break;
                case BonusWheelPrizeType.Jackpot:
                    AddCredits(_jackPot);
                    break;
                case BonusWheelPrizeType.Teamup:
                    Teamup();
                    break;
                case BonusWheelPrizeType.ExtraWheelSpins:
                    _spins += (int)_winningPrizes[i]._value;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

    public BonusWheelPrize[] GetWinningPrizes(int bearingSlice)
    {
        var prizes = new List<BonusWheelPrize>();

        for (int i = 0; i < _survivorsActivated.Length; i++)
        {
            if (!_survivorsActivated[i]) continue;

            // With 12 slices and landing slice 1, slot 0 reads slice 4, and slot 3 reads 1-3=-2,
            // which wraps to 10.
            var index = bearingSlice + _survivorOffsets[i];
            var wrappedIndex = Wrap(index, _slicePrizes.Length);

            var prize = _slicePrizes[wrappedIndex];
            prizes.Add(prize);
        }

        return prizes.ToArray();
    }

    private void AddCredits(double credits)
    {
        _winnings += credits;

        // update credits balance
        Brain.instance._credits.AddCredits(credits, false, CreditBalanceModel.Giver.SlotMachineWin, 0d, false);

        // Payout is set to the running bonus total rather than this prize, and it is written
        // before HandleBigWin is called.
        SlotMachine.instance._model._currentSpinResultSummary._totalPayout = _winnings;
        // notify for big coin wins
        SlotMachine.instance._model.HandleBigWin();
    }

    private void Teamup()
    {
        // The search starts at the player's own slot and walks forward with wrap-around. Slot 3
        // checks 3, 0, 1, 2 and activates the first inactive one, so a Teamup adds at most one
        // slot.
        var offset = _survivorsVisualMap[_playerSurvivorId];

        for (int i = 0; i < _survivorsActivated.Length; i++)
        {
            var index = offset + i;
            var wrappedIndex = Wrap(index, _survivorsActivated.Length);

            if (_survivorsActivated[wrappedIndex]) continue;

            _survivorsActivated[wrappedIndex] = true;
            break;
        }

        if (AreAllSurvivorsActivated())
        {
            ReplacePrizes(BonusWheelPrizeType.Teamup, BonusWheelPrizeType.Jackpot);
        }
    }

    public bool AreAllSurvivorsActivated()
    {
        var count = 0;
        for (int i = 0; i < _survivorsActivated.Length; i++)
        {
            if (_survivorsActivated[i]) count++;
        }
        return count == _survivorsActivated.Length;
    }

    private void ReplacePrizes(BonusWheelPrizeType from, BonusWheelPrizeType to)
    {
        for (int i = 0; i < _slicePrizes.Length; i++)
        {
            if (_slicePrizes[i]._type == from)
            {
                _slicePrizes[i]._type = to;
            }
        }
    }

    /// <summary>
    /// Keeps negative input in range: index -2 with length 12 gives (-2 % 12 + 12) % 12 = 10. A
    /// length of 0 throws DivideByZeroException.
    /// </summary>
    public static int Wrap(int index, int length)
    {
        return (index % length + length) % length;
    }
}
