using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestScene;

// All Star Racing, a 4x4 theme's race: run from its component as the theme's prefab holds it, over
// the machine scene the bonus games are run in (MiniGamesTests.BonusScene), with the lobby's top
// bar and the machine's 4x4 reels it reads.
public class RacingTests : System.IDisposable
{
    public void Dispose()
    {
        Core.ClearRaw();
    }

    // Each stop of the reels pays the groups of 3 or more alike symbols by the payout table (the
    // base of 100 times the group size's multiplier) into the race's balance and moves the player
    // on; when the player's racer is through, the race pays its balance to the player's coins.
    [Fact]
    public void ARacePaysTheGroupsOfEachStopWhenThePlayerFinishes()
    {
        Host.Reset();
        SlotMachineModel model = MiniGamesTests.BonusScene();
        SlotMachine machine = SlotMachine.instance;
        machine._reelsHolder = new GameObject("Reels").transform;
        var machineUi = new GameObject("UiManagerSlotMachine");
        machineUi.SetActive(false);
        machine._uiManagerSlotMachine = machineUi.AddComponent<UiManagerSlotMachine>();
        machine._uiManagerSlotMachine._rootCanvasGroup = machineUi.AddComponent<CanvasGroup>();
        var topBar = new GameObject("LobbyTopBar");
        topBar.SetActive(false);
        LobbyTopBar.instance = topBar.AddComponent<LobbyTopBar>();
        LobbyTopBar.instance._rootCanvasGroup = topBar.AddComponent<CanvasGroup>();

        // The 4x4 reels as they stopped: two columns of Low1 and two of Low2, groups of 8.
        var reelsGo = new GameObject("ReelManagerView");
        reelsGo.SetActive(false);
        ReelManagerView.instance = reelsGo.AddComponent<ReelManagerView>();
        var reels = new ReelController[4];
        var board = new SymbolSpriteData[4][];
        for (int x = 0; x < 4; x++)
        {
            reels[x] = MiniGamesTests.Part<ReelController>("reel " + x, reelsGo.transform);
            var symbols = new ReelSymbol[4];
            board[x] = new SymbolSpriteData[4];
            for (int y = 0; y < 4; y++)
            {
                symbols[y] = MiniGamesTests.Part<ReelSymbol>("symbol " + y, reels[x].transform);
                board[x][y] = new SymbolSpriteData(x < 2 ? SymbolValue.Low1 : SymbolValue.Low2);
            }
            typeof(ReelController).GetProperty("_symbolsVisible").SetValue(reels[x], symbols);
        }
        SetField(ReelManagerView.instance, "_reels", reels);

        AllStarRacing race = RacePrefab();
        Object.Instantiate(race.gameObject);
        Host.Frame();
        AllStarRacing running = Object.FindObjectOfType<AllStarRacing>();
        double coins = CreditBalance.instanceTotalCredits._actualCredits;

        // Two stops take the player through: each pays 100 x 1.5 for the Low1 group and 100 x 2.5
        // for the Low2 group.
        for (int stop = 0; stop < 2; stop++)
        {
            SetField(model._symbolCollectionManagerModel, "__finalBoard", board);
            machine.EmitOnReelsStopped();
            Host.RunUntil(() => false, 1f);
        }
        Assert.Equal(800d, (double)running._totalBalance._actualCredits);
        Assert.True(Host.RunUntil(() => !running._spinButton.interactable, 20f));
        Assert.Equal(coins + 800, (double)CreditBalance.instanceTotalCredits._actualCredits);
    }

    // The race as a 4x4 theme's prefab holds it: the character select, the track (its path and a
    // racer for the player and one for the computer), the payout table for groups of 3 to 16, the
    // race's balance, timer, spin button and floating win text.
    static AllStarRacing RacePrefab()
    {
        AllStarRacing race = MiniGamesTests.Part<AllStarRacing>("All Star Racing");
        GameObject go = race.gameObject;
        race._characterSelect = MiniGamesTests.Part<AllStarRacingCharacterSelect>("character select");
        race._track = MiniGamesTests.Part<AllStarRacingTrack>("track", go.transform);
        race._track._path = MiniGamesTests.Part<DOTweenPath>("path", race._track.transform);
        race._track._path.wps.Add(Vector3.zero);
        race._track._path.wps.Add(new Vector3(1000f, 0f, 0f));
        race._track._path.autoPlay = false;
        race._track._path.autoKill = false;
        race._track._trackStep = 0.5f;
        race._track._slowMod = 10f;
        race._track._accel = 10f;
        race._track._minAiTime = 1f;
        race._track._maxAiTime = 2f;
        race._track._racers = new AllStarRacingTrackRacer[2];
        for (int i = 0; i < 2; i++)
        {
            race._track._racers[i] = MiniGamesTests.Part<AllStarRacingTrackRacer>("racer " + i, race._track.transform);
            race._track._racers[i]._image = MiniGamesTests.Part<Image>("image", race._track._racers[i].transform);
        }
        race._payoutData = new TextAsset("Low1\t0.5\t0.5\t0.5\t0.5\t0.5\t1.5\t2\t2\t2\t2\t2\t2\t2\t2\n" +
            "Low2\t0.5\t0.5\t0.5\t0.5\t0.5\t2.5\t3\t3\t3\t3\t3\t3\t3\t3");
        race._minGroupSizeForPayout = 3;
        race._tempEffect = MiniGamesTests.Part<Transform>("effect").gameObject;
        race._timeLimit = 60f;
        race._timerText = MiniGamesTests.Part<TextBoxProxy>("timer", go.transform);
        race._spinButton = MiniGamesTests.Part<Button>("spin", go.transform);
        race._totalBalance = MiniGamesTests.Part<CreditBalance>("race coins", go.transform);
        race._totalBalance._type = CreditBalance.CreditBalanceType.Other;
        race._floatingText = MiniGamesTests.Part<TextBoxProxy>("floating text", go.transform);
        race._floatingTextDuration = 0.5f;
        return race;
    }
}
