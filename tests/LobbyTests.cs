using System;
using GamePlayer;
using UnityEngine;
using Xunit;

// The lobby's and events' screens, opened from the Player's start (TestScene.FirstStart) as a
// player opens them.
public class LobbyTests : IDisposable
{
    GameServer.Server _server;

    public void Dispose()
    {
        TestScene.Unload(_server);
    }

    // Back in the lobby, the level map has loaded its zone and its node of the player's level is
    // the active one, showing the level.
    [Fact]
    public void TheLevelMapOpensAtThePlayersLevel()
    {
        Host.Reset();
        _server = TestScene.FirstStart();
        Assert.True(TestScene.BackToLobby());
        Assert.True(Scenes.Run(() => UILobbyMap.instance != null && UILobbyMap.instance._loaded, 10f));

        int level = (int)DataPersister.instance._data.xpLevel;
        UILobbyMapEvent node = UILobbyMap.instance._currentZone._eventPositions[level - 1].GetComponentInChildren<UILobbyMapEvent>();
        Assert.Equal(level.ToString(), node._levelText.text);
        Assert.True(node._activeState._spinButton.gameObject.activeInHierarchy);
    }
}
