// The start: it does the engine's part. Each scene creates its GameObjects with the game's components and wires
// their fields as the scene would; it loads the first scene (or the one named as the argument) and runs the loop.
using System;
using System.Collections.Generic;
using System.Reflection;
using Firesplash.GameDevAssets.SocketIOPlus;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the table of scenes that the game's scripts load by name, keeps an object that prevents
/// sleep alive across scenes, and runs the engine loop.
/// </summary>
public static class Program
{
    /// <summary>
    /// The first argument names the first scene, or Splash if there is none. Run returns only after
    /// Application.Quit, and Environment.Exit then ends the process with code 0, whatever threads
    /// are still running.
    /// </summary>
    public static void Main(string[] args)
    {
        Boot(args.Length > 0 ? args[0] : "Splash");
        Engine.Run();
        Environment.Exit(0);
    }

    /// <summary>
    /// The tests' Game fixture also calls this and then drives Engine.Frame itself instead of Run.
    /// AddScenes must come first, because Load looks the name up in Engine.scenes and an unknown
    /// name throws.
    /// </summary>
    public static void Boot(string firstScene)
    {
        AddScenes();
        // DontDestroyOnLoad lets this object survive Load's removal of objects that are not kept.
        // No scene is loading yet, so Awake runs as soon as the component is added.
        var keepAwake = new GameObject("PreventSleep");
        UnityEngine.Object.DontDestroyOnLoad(keepAwake);
        keepAwake.AddComponent<PreventSleep>();
        Engine.Load(firstScene);
    }

    // in build order
    static void AddScenes()
    {
        // Each lambda runs inside Engine.Load, which holds Awake back until the lambda returns. So
        // the fields wired after each Add are in place before any script's Awake or Start reads
        // them.
        Engine.scenes["Splash"] = () =>
        {
            var splash = Add<SplashManager>("SplashManager");
            splash.fillImage = Add<Image>("progress");
            splash.btnRefresh = Add<Button>("btnRefresh");
        };
        Engine.scenes["Login"] = () =>
        {
            AddSoundManager();
            var login = Add<LoginManager>("LoginManager");
            login.userid = Add<TMP_InputField>("userid");
            login.password = Add<TMP_InputField>("password");
            login.message = Add<TextMeshProUGUI>("message");
            login.btnLogin = Add<Button>("btnLogin");
            login.btnClose = Add<Button>("btnClose");
            // Only this scene keeps the returned GameSocket in a field; Dashboard and GreenChakri
            // add one without wiring it.
            login.gameSocketf = AddGameSocket();
            // A bare object that is hidden from the start: SetActive(false) prints it as hidden
            // and makes GameObject.Find skip it.
            login.invalidPanel = new GameObject("invalidPanel");
            login.invalidPanel.SetActive(false);
            login.btnOkInvalid = Add<Button>("btnOkInvalid");
            login.message_text = Add<TextMeshProUGUI>("message_text");
        };
        Engine.scenes["Dashboard"] = () =>
        {
            AddSoundManager();
            AddGameSocket();
            var lobby = Add<LobbyManager>("LobbyManager");
            lobby.balanceText = Add<TextMeshProUGUI>("balance");
            lobby.useridText = Add<TextMeshProUGUI>("userid");
            lobby.btnLogout = Add<Button>("btnLogout");
            lobby.btnGreenChakri = Add<Button>("btnGreenChakri");
            lobby.dialogHolder = new GameObject("dialogHolder").transform;
            // As a prefab, it stays out of Engine.objects, so the NetPopup on it never gets Awake.
            // Each copy made by Object.Instantiate does get Awake, with btnOk repointed at the
            // copy's own Button.
            lobby.netPopupMessage = new GameObject("NetPopup", prefab: true);
            lobby.netPopupMessage.AddComponent<NetPopup>().btnOk = lobby.netPopupMessage.AddComponent<Button>();
        };
        Engine.scenes["GreenChakri"] = () =>
        {
            AddSoundManager();
            AddGameSocket();
            var game = Add<GreenChakriManager>("GreenChakriManager");
            game.timerText = Add<TextMeshProUGUI>("timer");
            game.sloteText = Add<TextMeshProUGUI>("slot");
            game.drawDateText = Add<TextMeshProUGUI>("drawDate");
            game.drawTimeText = Add<TextMeshProUGUI>("drawTime");
            game.spinWheelCircle = Add<SpinWheelCircle>("wheel");
            // The engine's Animator starts enabled, so this prints the wheel's animation as
            // stopped, and the wheel stays idle until gameEnd enables it.
            game.spinWheelCircle.animator = game.spinWheelCircle.gameObject.AddComponent<Animator>();
            game.spinWheelCircle.animator.enabled = false;
            game.greenResBox = Add<GreenResBox>("resultBox");
            SetField(game.greenResBox, "resText", Add<TextMeshProUGUI>("resultNo"));
            SetField(game.greenResBox, "rexEx", Add<TextMeshProUGUI>("resultEx"));
            Add<InternetConnectionTimer>("InternetConnectionTimer");
        };
        Engine.scenes["Samples"] = () =>
        {
            Add<Test>("Test");
            var sample = Add<DropdownSample>("DropdownSample");
            SetField(sample, "text", Add<TextMeshProUGUI>("text"));
            SetField(sample, "dropdownWithoutPlaceholder", Add<TMP_Dropdown>("dropdownWithoutPlaceholder"));
            var withPlaceholder = Add<TMP_Dropdown>("dropdownWithPlaceholder");
            withPlaceholder.value = -1;
            SetField(sample, "dropdownWithPlaceholder", withPlaceholder);
            // Typing the line btnSubmit on standard input invokes this listener through
            // Engine.Input.
            Add<Button>("btnSubmit").onClick.AddListener(sample.OnButtonClick);
        };
    }

    /// <summary>
    /// The new GameObject joins Engine.objects. A MonoBehaviour added here therefore wakes at once,
    /// or after the scene lambda returns when it is added during Load.
    /// </summary>
    static T Add<T>(string name) where T : Component, new() => new GameObject(name).AddComponent<T>();

    // a private [SerializeField]
    static void SetField(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

    static void AddSoundManager()
    {
        var sound = Add<SoundManager>("SoundManager");
        sound.gameObject.AddComponent<AudioSource>();
        sound.audioList = new List<AudioClip> { new AudioClip { name = "click" }, new AudioClip { name = "spin" } };
    }

    /// <summary>
    /// io is assigned after GameSocket is added. This works inside a scene lambda because Awake is
    /// deferred there; outside Load, GameSocket's Awake would already have run with io unset.
    /// </summary>
    static GameSocket AddGameSocket()
    {
        var socket = Add<GameSocket>("GameSocket");
        socket.io = socket.gameObject.AddComponent<SocketIOClient>();
        return socket;
    }
}
