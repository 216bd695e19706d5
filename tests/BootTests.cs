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
}
