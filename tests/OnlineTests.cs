/*
 * Runs the login, dashboard and game-round screens against the local server on game.port. Tests
 * reach a scene through LogIn or OpenGame, drive it with Type and RunUntil, and read the shown
 * text and PlayerPrefs-backed LocalStorage. A second Socket.IO client, or a raw HTTP login, stands
 * in for another device so the logout paths can be triggered. Because the collection shares one
 * Game, any test that cuts the network or stops the server restores it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;
using static Game;
using OtherDevice = Firesplash.GameDevAssets.SocketIOPlus.SocketIOClient;

[Collection("game")]
public class OnlineTests
{
    readonly Game game;

    public OnlineTests(Game game)
    {
        this.game = game;
        ClearOutput();
    }

    [Fact]
    public void LoginOpensTheDashboardWithTheStoredUser()
    {
        // Starts from empty prefs so that the stored user id checked below can only come from this
        // login.
        PlayerPrefs.DeleteAll();
        LogIn();
        RunUntil(() => Text("balance") == "2500" && Text("userid") == "FUN1001");
        Assert.Equal("2500", PlayerPrefs.GetString("point"));
        Engine.Load("Login");
        // The login form is filled with the plain stored id, without the prefix that the dashboard
        // shows.
        Assert.Equal("1001", GameObject.Find("userid").GetComponent<TMPro.TMP_InputField>().text);
    }

    [Fact]
    public void FailingLoginsShowTheirMessages()
    {
        PlayerPrefs.DeleteAll();
        Engine.Load("Login");
        Type("btnLogin");
        Assert.Equal("Userid Required", Text("message"));
        Type("userid=1001", "btnLogin");
        Assert.Equal("Password Required", Text("message"));
        foreach (var (userid, password, shown) in new[]
        {
            ("1001", "wrong", "Invalid Username or Password"),
            ("9999", "pass1001", "Invalid Username or Password"),
            ("1002", "pass1002", "Your Account Blocked By Admin !"),
        })
        {
            Type("userid=" + userid, "password=" + password, "btnLogin");
            // Each failure opens a panel, and the panel must be dismissed before the next attempt.
            RunUntil(() => GameObject.Find("invalidPanel") != null);
            Assert.Equal(shown, Text("message_text"));
            Type("btnOkInvalid");
            Assert.Null(GameObject.Find("invalidPanel"));
        }
        Assert.Equal(3, FormFields(GameObject.Find("LoginManager").GetComponent<LoginManager>()));
        // Waits one more second to show that the failures do not lead to a delayed scene change.
        RunFor(1);
        Assert.Equal("Login", Engine.activeScene);
    }

    [Fact]
    public async Task DashboardReturnsToLoginAfterALoginOnAnotherDevice()
    {
        LogIn();
        // Keeps the lobby manager from before the scene changes, so its form can still be checked
        // afterwards.
        var lobby = LobbyManager.lbm;
        var form = new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["userid"] = "1001", ["password"] = "pass1001", ["device_id"] = "another-device",
        });
        // A fresh login for the same user with a different device id must make this dashboard fall
        // back to Login.
        await new HttpClient().PostAsync($"http://127.0.0.1:{game.port}/fga/WebServiceModule/authenticateUser/", form);
        RunUntil(() => Engine.activeScene == "Login", 10);
        Assert.Equal(2, FormFields(lobby));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void NewLoginFromAnotherDeviceLogsOut(bool inGame)
    {
        if (inGame) OpenGame(); else LogIn();
        var scene = Engine.activeScene;
        var other = new GameObject("otherDevice").AddComponent<OtherDevice>();
        bool connected = false;
        other.D.On("connect", () => connected = true);
        other.Connect($"http://127.0.0.1:{game.port}");
        RunUntil(() => connected);
        // Gives the joined client time to settle before it emits.
        RunFor(1);
        // A NewLogin that carries this device's own id must leave the current scene as it is.
        other.D.Emit("NewLogin", NewLogin(SystemInfo.deviceUniqueIdentifier));
        RunFor(1);
        Assert.Equal(scene, Engine.activeScene);
        other.D.Emit("NewLogin", NewLogin("another-device"));
        RunUntil(() => Engine.activeScene == "Login", 2);
        Assert.False(new LocalStorage().isLogged());
    }

    /// <summary>
    /// Wraps the user code and a device id as a JSON Response inside the room message.
    /// </summary>
    static RoomData NewLogin(string deviceId) => new RoomData
    {
        roomId = "STARBADSHAH01",
        message = JsonConvert.SerializeObject(new Response { code = "1001", message = deviceId }),
    };

    [Fact]
    public void LogoutClearsTheStorageAndOpensLogin()
    {
        LogIn();
        Type("btnLogout");
        RunUntil(() => Engine.activeScene == "Login");
        Assert.False(new LocalStorage().isLogged());
    }

    [Fact]
    public void RoundCountsDownSpinsAndShowsTheResult()
    {
        OpenGame();
        var wheel = GameObject.Find("wheel").GetComponent<Animator>();
        RunUntil(() => Text("timer") == "1", 15);
        Assert.Matches(@"^\d+$", Text("slot"));
        Assert.Matches(@"^\d{4}-\d\d-\d\d$", Text("drawDate"));
        Assert.Matches(@"^\d\d:\d\d:\d\d$", Text("drawTime"));
        RunUntil(() => wheel.enabled);
        Assert.EndsWith("sound: play spin (loop)\n", Output);
        RunUntil(() => !wheel.enabled);
        Assert.Matches(@"^\d$", Text("resultNo"));
        Assert.Matches(@"^\d+x$", Text("resultEx"));
        var slot = Text("slot");
        // Waits for the next slot so that the direct updateResult call below lands after the
        // round's own result.
        RunUntil(() => Text("slot") != slot);

        GreenChakriManager.gm.updateResult(new GameResultResponse { result_no = "7", ex = "" });
        // An empty multiplier is shown as "1x".
        Assert.Equal("1x", Text("resultEx"));
    }

    [Fact]
    public void LostConnectionOpensTheDashboardWithTheNetPopup()
    {
        // The first half cuts the simulated network and the second half stops the server. Both
        // must end on the dashboard with the net popup.
        Application.simulatedReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        try
        {
            OpenGame();
            RunFor(0.2);
            Application.simulatedReachability = NetworkReachability.NotReachable;
            DismissNetPopup();
        }
        finally
        {
            // Resets to null so that later tests see real reachability again.
            Application.simulatedReachability = null;
        }

        OpenGame();
        RunUntil(() => Text("timer") != null && Text("timer") != "");
        game.StopServer();
        // The server is restarted even if the check fails, because the other tests in the
        // collection need it.
        try { DismissNetPopup(); }
        finally { game.StartServer(); }
    }

    static void DismissNetPopup()
    {
        // Tapping the popup must close it and leave the net-message setting off.
        RunUntil(() => Engine.activeScene == "Dashboard" && GameObject.Find("NetPopup") != null);
        Type("NetPopup");
        Assert.Null(GameObject.Find("NetPopup"));
        Assert.False(new LocalStorage().getNetMessage());
    }
}
