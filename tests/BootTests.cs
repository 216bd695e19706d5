using GamePlayer;
using UnityEngine;
using Xunit;

// The start: the game boots in the engine stand-in as the Player starts it.
public class BootTests
{
    // The Player's part (the stand-in server, the first scene, the host loop); the game's own code
    // loads the rest: the loading chain ends with the loading screen gone, the lobby shown and the
    // first save held by the server.
    [Fact]
    public void TheGameBootsToTheLobbyWithItsSaveOnTheServer()
    {
        Host.Reset();
        int exceptions = 0;
        Application.LogCallback count = (message, stackTrace, type) =>
        {
            if (type == LogType.Exception)
            {
                exceptions++;
            }
        };
        Application.logMessageReceived += count;
        ZENLANIX.Debug._handleLogCallback += count.Invoke;
        GameServer.Server server = null;
        try
        {
            server = TestScene.FirstStart();
            Assert.True(Scenes.Run(() => GameLoadingManager._allLoadingDone && LoadingBackgroundController._instance == null, 30f));

            Assert.True(Brain._fullyLoaded);
            Assert.Equal(UiState.Lobby, UiManager.instance._state);
            Assert.True(UILobby.instance.gameObject.activeInHierarchy);
            string guid = DataPersister.instance._data.guid;
            Assert.False(string.IsNullOrEmpty(guid));
            Assert.NotNull(server.GetSave(guid));
            Assert.Equal(0, exceptions);
        }
        finally
        {
            ZENLANIX.Debug._handleLogCallback -= count.Invoke;
            TestScene.Unload(server);
        }
    }

    // A player last seen 40 days ago, with play days before that in the save's play-day history
    // (lpds, a bit a day): the tuning that the next save's answer brings starts today's history
    // afresh, with only today in it.
    [Fact]
    public void APlayerBackAfterFortyDaysHasOnlyTodayInThePlayDayHistory()
    {
        Host.Reset();
        GameServer.Server server = null;
        try
        {
            server = TestScene.FirstStart();
            Assert.True(Scenes.Run(TestScene.InFirstMachine, 40f));
            PersistedData save = DataPersister.instance._data;
            System.DateTime today = save.lpd;
            save.lpd = today.AddDays(-40);
            save.lpds = 0b1011;

            TuningDataManager.instance.GotTuningData(TuningDataManager._data);
            Assert.True(Scenes.Run(() => save.lpd == today, 10f));
            Assert.Equal(1, save.lpds);
        }
        finally
        {
            TestScene.Unload(server);
        }
    }
}
