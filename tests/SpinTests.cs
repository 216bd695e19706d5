using UnityEngine;
using Xunit;
using static TestScene;

// A spin's payout: the "classic" theme's tuning (Resources/tuning - classic.txt) is loaded into the
// slot machine model as UiManager does when a theme opens, a board is made from its base reel strips
// at given stops, and the model evaluates it as a spin's mid outcome does
// (SymbolCollectionManagerModel.GetSpinResultSummaryForIndexes).
public class SpinTests
{
    [Fact]
    public void BoardFromTheReelsPaysWhatThePaytableSays()
    {
        Host.Reset();
        SlotMachineModel model = LoadClassicTheme();
        Assert.Equal(20, model._spinResolver._numPayLines);

        SymbolSpriteData[][] board;
        SpinResultSummary win = model._symbolCollectionManagerModel.GetSpinResultSummaryForIndexes(new[] { 2, 14, 13, 24, 6 }, out board);
        // The middle row (payline 1) is Low3 Low3 Low3 Low4 Low1: three Low3 pay 10 line bets of 20.
        Assert.Equal(new[] { SymbolValue.Low3, SymbolValue.Low3, SymbolValue.Low3, SymbolValue.Low4, SymbolValue.Low1 },
            new[] { board[0][1]._symbolValue, board[1][1]._symbolValue, board[2][1]._symbolValue, board[3][1]._symbolValue, board[4][1]._symbolValue });
        Assert.Equal(10.0 / 20 * BET, win._totalPayout, 6);
        Assert.Equal(3, win._highestOak);
        Assert.Equal(0, win._freeSpins);

        SpinResultSummary nothing = model._symbolCollectionManagerModel.GetSpinResultSummaryForIndexes(new[] { 22, 16, 23, 21, 8 }, out board);
        Assert.Equal(0, nothing._totalPayout);
        Assert.False(nothing._containsAnyWin);
    }

    // A board made from the reel strips carries each symbol's art, as the theme's symbols give it,
    // so a mechanic that redraws the reels from the board shows the symbols that landed.
    [Fact]
    public void BoardCellsCarryTheArtOfTheirSymbols()
    {
        Host.Reset();
        SlotMachineModel model = LoadClassicTheme();
        var artGo = new GameObject("Low3 static");
        artGo.SetActive(false);
        SymbolAnimation low3Art = artGo.AddComponent<SymbolAnimation>();
        model._symbolCollectionManagerModel.GetSymbol(SymbolValue.Low3)._symbolStatic = low3Art;
        model._symbolCollectionManagerModel.LoadSymbols(model._themeConfig.GetSymbols(false));

        SymbolSpriteData[][] board;
        model._symbolCollectionManagerModel.GetSpinResultSummaryForIndexes(new[] { 2, 14, 13, 24, 6 }, out board);
        Assert.Equal(SymbolValue.Low3, board[0][1]._symbolValue);
        Assert.Same(low3Art, board[0][1].GetAnimationPrefab());
    }

    [Fact]
    public void WildStandsInForTheLineAndThreeScattersAwardFreeSpins()
    {
        Host.Reset();
        SlotMachineModel model = LoadClassicTheme();

        SymbolSpriteData[][] board;
        SpinResultSummary summary = model._symbolCollectionManagerModel.GetSpinResultSummaryForIndexes(new[] { 16, 7, 17, 9, 4 }, out board);
        // Payline 14 (rows 0 1 1 1 0) reads Low3 Low3 Hi_Wild Mid3 Mid1: the wild makes three Low3
        // (10 line bets). Three Hi_Scatter anywhere pay 40 line bets and award the free spins.
        Assert.Equal(SymbolValue.Hi_Wild, board[2][1]._symbolValue);
        Assert.Equal((10.0 + 40.0) / 20 * BET, summary._totalPayout, 6);
        Assert.Equal(SlotMachineModel.FREE_SPINS, summary._freeSpins);
        Assert.Single(summary._freeSpinsPaylines);
        Assert.Equal(3, summary._freeSpinsPaylines[0]._symbolPositions.Length);
    }
}
