/*
 * Shared xUnit fixture for the "game" collection. It picks a free loopback port, runs server.js
 * with node on it with three-second rounds, points the game at it through two environment
 * variables and a fresh preferences file, then captures standard output and boots Splash with one
 * frame. Tests then drive Engine.Frame themselves: Type for input, RunUntil and RunFor for
 * waiting, and Output and Text to read the screen. Dispose kills the server and deletes the
 * preferences file.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using TMPro;
using UnityEngine;
using Xunit;

// Starts the server stand-in on a free loopback port with short rounds, points the game at it and boots the host.
public sealed class Game : IDisposable
{
    public readonly int port;
    public readonly Stopwatch sinceBoot;
    static readonly StringWriter output = new StringWriter();
    Process server;

    public Game()
    {
        // Binding port 0 lets the system choose a free port; the port is read back and released so
        // the server can bind it.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        StartServer();
        Environment.SetEnvironmentVariable("GAME_BASE_URL", $"http://127.0.0.1:{port}/fga/");
        Environment.SetEnvironmentVariable("GAME_SOCKET_URL", $"http://127.0.0.1:{port}");
        // This is set before Boot so the run starts with no saved preferences; setting path also
        // drops any preferences already read.
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
        // Show and Debug.Log lines land in this static buffer, which every Game shares;
        // Debug.LogError still goes to standard error.
        Console.SetOut(output);
        Program.Boot("Splash");
        Engine.Frame();
        sinceBoot = Stopwatch.StartNew();
    }

    public void StartServer()
    {
        var start = new ProcessStartInfo("node", "server.js")
        {
            WorkingDirectory = Path.Combine(AppContext.BaseDirectory, "../../../../stubs/server"),
            RedirectStandardOutput = true,
        };
        start.Environment["GAME_SERVER_PORT"] = port.ToString();
        start.Environment["GAME_ROUND_SECONDS"] = "3";
        server = Process.Start(start);
        var listening = new ManualResetEventSlim();
        // The server signals it is ready with a standard-output line starting with "listening". If
        // no such line arrives within ten seconds, the fixture fails.
        server.OutputDataReceived += (sender, e) => { if (e.Data?.StartsWith("listening") == true) listening.Set(); };
        server.BeginOutputReadLine();
        Assert.True(listening.Wait(10000), "the server stand-in did not start");
    }

    public void StopServer()
    {
        server.Kill();
        server.WaitForExit();
    }

    public void Dispose()
    {
        StopServer();
        File.Delete(PlayerPrefs.path);
    }

    public static string Output => output.ToString();

    public static void ClearOutput() => output.GetStringBuilder().Clear();

    // how many fields the form in a script's field wWWForm holds now
    public static int FormFields(object script)
    {
        const BindingFlags any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        // Reads the private list behind WWWForm.AddField, so two AddField calls on that form give
        // 2.
        var form = script.GetType().GetField("wWWForm", any).GetValue(script);
        return ((ICollection)typeof(WWWForm).GetField("fields", any).GetValue(form)).Count;
    }

    public static string Text(string name) => GameObject.Find(name)?.GetComponent<TMP_Text>()?.text;

    // each line as typed on standard input, a frame apart
    public static void Type(params string[] lines)
    {
        foreach (var line in lines)
        {
            // The frame before each line settles whatever the previous line posted or queued, such
            // as a scene load.
            Engine.Frame();
            Engine.Input(line);
        }
    }

    public static void RunUntil(Func<bool> done, double seconds = 10)
    {
        var clock = Stopwatch.StartNew();
        while (!done())
        {
            // On timeout, the failure message shows the last 3000 characters of captured output.
            Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out; the screen showed:\n" + Output[Math.Max(0, Output.Length - 3000)..]);
            Engine.Frame();
            Thread.Sleep(10);
        }
    }

    public static void RunFor(double seconds)
    {
        var clock = Stopwatch.StartNew();
        RunUntil(() => clock.Elapsed.TotalSeconds >= seconds);
    }

    public static void LogIn()
    {
        Engine.Load("Login");
        Type("userid=1001", "password=pass1001", "btnLogin");
        RunUntil(() => Engine.activeScene == "Dashboard");
    }

    public static void OpenGame()
    {
        LogIn();
        Type("btnGreenChakri");
        RunUntil(() => Engine.activeScene == "GreenChakri");
    }
}

[CollectionDefinition("game")]
public class GameCollection : ICollectionFixture<Game> { }
