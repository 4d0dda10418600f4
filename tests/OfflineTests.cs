/*
 * Checks the splash, sample and settings screens and the PreventSleep component, none of which
 * needs the server. Each test loads a scene or builds objects, advances frames through the Game
 * helpers, and then checks scene names, shown text or the captured Output log.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using UnityEngine;
using Xunit;
using static Game;

[Collection("game")]
public class OfflineTests
{
    /// <summary>
    /// Shared fixture of the "game" collection. Its state, such as the stored prefs, carries over
    /// between tests.
    /// </summary>
    readonly Game game;

    public OfflineTests(Game game)
    {
        this.game = game;
        // Empties the log so that Output checks see only what this test writes.
        ClearOutput();
    }

    [Fact]
    public void SplashFillsThenOpensLoginAndRefreshReloadsIt()
    {
        Engine.Load("Splash");
        var first = GameObject.Find("SplashManager");
        Type("btnRefresh");
        // Unity's == reports a destroyed object as null, so this waits until the refresh has
        // reloaded the scene and replaced the first SplashManager.
        RunUntil(() => first == null);
        // Shortens the fill of the reloaded manager so that the Login scene can open within the
        // three-second limit below.
        GameObject.Find("SplashManager").GetComponent<SplashManager>().duration = 0.5f;
        RunUntil(() => Engine.activeScene == "Login", 3);
        Assert.Contains("progress: 100%", Output);
    }

    [Fact]
    public void DropdownSampleShowsTheSelectionOrAnError()
    {
        Engine.Load("Samples");
        Type("btnSubmit");
        Assert.Equal("Error: Please make a selection", Text("text"));
        Type("dropdownWithoutPlaceholder=1", "dropdownWithPlaceholder=2", "btnSubmit");
        Assert.Equal("Selected values:\n1 - 2", Text("text"));
    }

    [Fact]
    public void TestPrintsItsJsonRoundTrip()
    {
        Engine.Load("Samples");
        Engine.Frame();
        Assert.Contains("[{\"id\":\"0\",\"name\":\"Name 0\",\"age\":\"Age 0\",\"hobby\":\"Hobby 0\"},", Output);
        // The indented form of the same list is printed after the compact one and is followed by
        // the first entry's age.
        Assert.Contains("\n    \"hobby\": \"Hobby 9\"\n  }\n]\nAge 0\n", Output);
    }

    [Fact]
    public void SettingsAreKeptAcrossAReloadFromTheirFile()
    {
        var storage = new LocalStorage();
        storage.saveMusic("yes");
        storage.saveSound("no");
        storage.saveNetMessage("yes");
        storage.setProfilePic(3);
        storage.saveEndDate("2026-12-31");
        storage.saveCollect(2);
        // The path is reassigned between the saves and the reads, so, as the test's name says, the
        // getters are checked after a reload from the file.
        PlayerPrefs.path = PlayerPrefs.path;
        Assert.True(storage.getMusic());
        Assert.False(storage.getSound());
        Assert.True(storage.getNetMessage());
        Assert.Equal(3, storage.getProfilePic());
        Assert.Equal("2026-12-31", storage.getEndDate());
        Assert.Equal(2, storage.getCollectInfo());
        // Puts the flag back to "no", because these tests share one fixture and DismissNetPopup
        // expects the flag to be off.
        storage.saveNetMessage("no");
    }

    [DllImport("kernel32.dll")]
    static extern uint SetThreadExecutionState(uint esFlags);

    [Fact]
    public void PreventSleepKeepsTheSystemAwakeEveryThirtySeconds()
    {
        // Waits until more than thirty-one seconds have passed since boot, so that at least one
        // thirty-second interval has elapsed.
        RunUntil(() => game.sinceBoot.Elapsed.TotalSeconds > 31, 40);
        Assert.Equal(0x80000002u, SetThreadExecutionState(0));
        var sleeper = new GameObject("sleeper");
        sleeper.AddComponent<PreventSleep>();
        Engine.Frame();
        var clock = Stopwatch.StartNew();
        UnityEngine.Object.Destroy(sleeper);
        // Destroy must return at once and must not block until the keep-awake thread wakes.
        Assert.True(clock.Elapsed.TotalSeconds < 1, "OnDestroy waited for the sleeping thread");
    }
}
