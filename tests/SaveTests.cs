using System;
using System.IO;
using GamePlayer;
using UnityEngine;
using Xunit;

// The player's saves on the device (Save_0.exe to Save_4.exe, each its checksum then its JSON, and
// Save_Log.exe naming the newest), as the game writes them from a first start as the Player makes
// it, and as it loads them again.
public class SaveLoadTests : IDisposable
{
    GameServer.Server _server;

    public void Dispose()
    {
        TestScene.Unload(_server);
    }

    // A first start as the Player makes it, in the first machine once its first save is on the
    // server; then the game goes to the background, which writes the next slot, as a device tells
    // it: the newest slot's file, and its number of actions.
    string NewestSlot(out int numActions)
    {
        _server = TestScene.FirstStart();
        Assert.True(Scenes.Run(() => TestScene.InFirstMachine() && !RemoteSaves._firstSave, 40f));
        BrainForPausing.instance.gameObject.SendMessage("OnApplicationPause", true);
        DataPersister persister = DataPersister.instance;
        numActions = persister._data.numActions;
        Assert.True(numActions >= 2);
        return string.Format("{0}/Save_{1}.exe", Application.persistentDataPath, persister._log.fileId);
    }

    // A slot whose JSON has one character changed fails its checksum: the load that a second start
    // runs (GameLoadingManager starting DataPersister) scans the other slots and takes the previous
    // one, with one action less.
    [Fact]
    public void ADamagedNewestSlotLoadsThePreviousSlot()
    {
        Host.Reset();
        string newest = NewestSlot(out int numActions);
        string save = File.ReadAllText(newest);
        int at = save.IndexOf("\"guid\":\"") + 8;
        File.WriteAllText(newest, save.Substring(0, at) + (save[at] == '0' ? '1' : '0') + save.Substring(at + 1));

        DataPersister.instance.Start();

        Assert.Equal(numActions - 1, DataPersister.instance._data.numActions);
    }

    // A save downloaded for the player's guid whose checksum does not match its JSON is refused,
    // and the working save is loaded back: the player keeps the actions and coins they had.
    [Fact]
    public void ADownloadedSaveWithABadChecksumKeepsTheWorkingSave()
    {
        Host.Reset();
        string newest = NewestSlot(out int numActions);
        PersistedData pd = DataPersister.instance._data;
        double coins = pd.numCoins;
        string download = "AAAAAAAAAAAA" + File.ReadAllText(newest).Substring(12);

        UiManager.instance.GotExistingGuidSoShowDialogAndLoadExistingSave(pd.guid, true, download, 0);

        Assert.True(Scenes.Run(() => !UiManager.instance._getNewestSave, 10f));
        Assert.Equal(numActions, DataPersister.instance._data.numActions);
        Assert.Equal(coins, (double)DataPersister.instance._data.numCoins);
    }
}
