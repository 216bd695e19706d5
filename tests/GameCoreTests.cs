using UnityEngine;
using Xunit;

// Jobs that run on the game's own shared classes (HelperMethods, CallAfterDelayObj, ...).
public class GameCoreTests
{
    // The slot machine's object for delayed calls, as SlotMachine.Awake builds it.
    static CallAfterDelayObj NewMachine()
    {
        var machine = new GameObject("SlotMachine");
        var go = new GameObject();
        go.transform.parent = machine.transform;
        go.name = "CallAfterDelay";
        return go.AddComponent<CallAfterDelayObj>();
    }

    [Fact]
    public void DelayedSetParentMovesItsObjectUnderTheNewParentAfterTheDelay()
    {
        Host.Reset();
        var newParent = new GameObject("Reels").transform;
        var symbol = new GameObject("Symbol");
        symbol.SetActive(false);
        var reparent = symbol.AddComponent<DelayedSetParent>();
        reparent._newParent = newParent;
        reparent._delaySeconds = 0.5f;
        symbol.SetActive(true);

        Host.Run(0.4f);
        Assert.Null(symbol.transform.parent);
        Host.Run(0.2f);
        Assert.Same(newParent, symbol.transform.parent);
    }

    // A symbol's effect comes back after its delay while the machine runs; leaving the machine
    // (UiManager.ShowLobby stops the machine's delayed calls) cancels the pending one.
    [Fact]
    public void LeavingTheMachineCancelsItsPendingDelayedCalls()
    {
        Host.Reset();
        CallAfterDelayObj machineCalls = NewMachine();
        var vfx = new GameObject("Vfx");

        var symbol = new GameObject("GoldenAxe");
        symbol.SetActive(false);
        var controller = symbol.AddComponent<GoldenAxeFreeSpinsSymbolController>();
        controller._vfx = vfx;
        controller._vfxDelay = 0.5f;
        symbol.SetActive(true);
        Assert.False(vfx.activeSelf);
        Host.Run(0.6f);
        Assert.True(vfx.activeSelf);

        symbol.SetActive(false);
        symbol.SetActive(true);
        Assert.False(vfx.activeSelf);
        Host.Run(0.2f);
        machineCalls.StopAllCoroutines();
        Host.Run(0.6f);
        Assert.False(vfx.activeSelf);
    }
}

// The save job: DataPersister uploads through RemoteSaves to the game's server (the stand-in on
// 127.0.0.1), and the answer's callbacks.
public class SaveTests : System.IDisposable
{
    // What a save changes in the game's statics goes back to how a start finds it.
    public void Dispose()
    {
        RemoteSaves._firstSave = true;
        TuningDataManager._data = null;
        TuningDataManager._nextTuningDataCheck = 0;
        System.Environment.SetEnvironmentVariable(RemoteSaves.SERVER_URL_SETTING, null);
    }

    // Frames run while the request is under way on another thread.
    static bool RunUntil(System.Func<bool> done, double seconds = 10)
    {
        var deadline = System.DateTime.UtcNow.AddSeconds(seconds);
        while (!done() && System.DateTime.UtcNow < deadline)
        {
            Host.Frame();
            System.Threading.Thread.Sleep(1);
        }
        return done();
    }

    // What the first scene holds for a save: the server client, and a persister with the data.
    static DataPersister NewPersister(GameServer.Server server)
    {
        System.Environment.SetEnvironmentVariable(RemoteSaves.SERVER_URL_SETTING, server.Url);
        RemoteSaves._firstSave = true;
        new GameObject("RemoteSaves").AddComponent<RemoteSaves>();
        var persister = new DataPersister();
        persister._data = new PersistedData();
        persister._log = new PersistedDataLog();
        return persister;
    }

    [Fact]
    public void FirstSaveGetsAGuidAndTheServerKeepsTheSave()
    {
        Host.Reset();
        using (var server = GameServer.Server.Start())
        {
            DataPersister persister = NewPersister(server);
            persister._data.numCoins = 12345;
            persister.SaveToServer(true, false, false);

            Assert.True(RunUntil(() => !RemoteSaves._firstSave));
            string guid = persister._data.guid;
            Assert.False(string.IsNullOrEmpty(guid));
            Assert.Equal(1, persister._data.versionNumber);

            // Kept as sent: the checksum, then the save's json, encrypted.
            string kept = EncryptedMessage.StaticGetDecryptedMessage(server.GetSave(guid));
            string json = kept.Substring(12);
            Assert.True(ValidatingMessage.ValidateMessage(json, kept.Substring(0, 12)));
            Assert.Equal(12345d, (double)JsonFx.Json.JsonReader.Deserialize<PersistedData>(json).numCoins);
        }
    }

    // A receipt the server does not accept: IAPManager's check of a purchase ends in its fail
    // callback, not in its success one.
    [Fact]
    public void ARefusedReceiptEndsInTheFailCallback()
    {
        Host.Reset();
        using (var server = GameServer.Server.Start())
        {
            DataPersister persister = NewPersister(server);
            persister._data.guid = "player-1";
            var check = new IapSignatureCheck(new TrackingEvent(TrackingEventCategory.purchase, TrackingEventType.None));
            check.AddSignature("{\"orderId\":\"GPA.1\"}", "signature");
            check.AddGooglePurchase(new Prime31.GooglePurchase { orderId = "GPA.1", productId = "coins_1", purchaseToken = "token" });

            string failure = null;
            bool succeeded = false;
            Assert.True(check.Verify(c => succeeded = true, (message, code) => failure = message));
            Assert.True(RunUntil(() => failure != null || succeeded));
            Assert.False(succeeded);
            Assert.Contains("not valid", failure);
        }
    }
}
