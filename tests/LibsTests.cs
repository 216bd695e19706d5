using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

// Jobs that run through the outside libraries' stand-ins (JsonFx, Anti-Cheat, UnityRandom).
public class LibsTests
{
    static TextMeshProUGUI Text(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go.AddComponent<TextMeshProUGUI>();
    }

    // The debug save-slots window as its scene holds it: a GUID text, the node prefab with its
    // five texts, and the list's root.
    static SaveGameWindow NewSaveGameWindow()
    {
        var nodePrefab = new GameObject("SaveGameNode");
        var node = nodePrefab.AddComponent<SaveGameNode>();
        node._guid = Text(nodePrefab, "Guid");
        node._timestamp = Text(nodePrefab, "Timestamp");
        node._credits = Text(nodePrefab, "Credits");
        node._level = Text(nodePrefab, "Level");
        node._slot = Text(nodePrefab, "Slot");

        var windowObject = new GameObject("SaveGameWindow");
        var window = windowObject.AddComponent<SaveGameWindow>();
        window._guid = Text(windowObject, "Guid");
        window._nodePrefab = nodePrefab;
        window._nodeRoot = new GameObject("Nodes").transform;
        return window;
    }

    // Saving a slot writes the slot list as JSON (JsonFx's writer) and the window reads it back
    // (JsonFx's reader) into its nodes; saving again under the same guid overwrites that slot,
    // and a window opened later shows the list from the file.
    [Fact]
    public void SaveGameWindowWritesItsSlotListAndReadsItBack()
    {
        Host.Reset();
        string dir = Application.persistentDataPath;
        if (Directory.Exists(Path.Combine(dir, "Saves")))
        {
            Directory.Delete(Path.Combine(dir, "Saves"), true);
        }
        // The save log and the server's last answer, as an earlier run left them.
        File.WriteAllText(Path.Combine(dir, "Save_Log.exe"), "{}");
        File.WriteAllText(Path.Combine(dir, "Cache.exe"), "{}");

        // The persister, made as LoadingBackgroundController makes it, holds the loaded save; its
        // own loading (Start) is not part of this job.
        var persister = new DataPersister();
        persister._data = new PersistedData { guid = "guid-1", numCoins = 1234567, xpLevel = 12 };

        SaveGameWindow window = NewSaveGameWindow();
        Host.Frame();
        Assert.Equal(0, window._nodeRoot.childCount);

        window.SaveGame();
        persister._data.numCoins = 2500;
        window.SaveGame();
        Host.Frame();

        Assert.Equal(1, window._nodeRoot.childCount);
        SaveGameNode shown = window._nodeRoot.GetChild(0).GetComponent<SaveGameNode>();
        Assert.Equal("GUID: guid-1", shown._guid.text);
        Assert.Equal("Credits: " + 2500.ToString("N0"), shown._credits.text);
        Assert.Equal("Level: 12", shown._level.text);
        Assert.Equal("Slot 0", shown._slot.text);
        Assert.True(File.Exists(Path.Combine(dir, "Saves", "0", "Save_Log.exe")));

        Object.Destroy(window.gameObject);
        SaveGameWindow later = NewSaveGameWindow();
        Host.Frame();
        Assert.Equal(1, later._nodeRoot.childCount);
        Assert.Equal("Credits: " + 2500.ToString("N0"), later._nodeRoot.GetChild(0).GetComponent<SaveGameNode>()._credits.text);
    }

    // A spin's random cut (ReelSpinInfo makes a RandomCutInfo, ReelSpinManager draws cut after
    // cut while HasMoreCuts) tries every cut time of the spin once, in random order, through the
    // shuffle bag on Brain's random source, before any comes again.
    [Fact]
    public void RandomCutTriesEachCutTimeOnceBeforeRepeating()
    {
        Host.Reset();
        new GameObject("Brain").AddComponent<Brain>();
        var spin = new ReelSpinInfo(3f) { _symbolsPerSecond = 10f };
        var cut = new RandomCutInfo("cut", spin, 0);

        var drawn = new List<int>();
        while (cut.HasMoreCuts())
        {
            cut.SetRandomCutTime();
            drawn.Add((int)System.Math.Round(cut.GetCutTime() * 10f));
        }

        // 3 s at 10 symbols a second: 25 cuts over the 24 times 0.1 s .. 2.4 s.
        Assert.Equal(25, drawn.Count);
        List<int> firstRound = drawn.GetRange(0, 24);
        Assert.NotEqual(Enumerable.Range(1, 24), firstRound);
        firstRound.Sort();
        Assert.Equal(Enumerable.Range(1, 24), firstRound);
        Assert.InRange(drawn[24], 1, 24);
    }
}
