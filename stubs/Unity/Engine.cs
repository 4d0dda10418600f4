// Stand-in for the Unity engine (namespace UnityEngine): only the members that src/ uses, and the engine's loop.
// It has no renderer: each visible change is printed on standard output, and typed input comes from standard input
// (a line "NAME" clicks the Button on the object NAME, "NAME=TEXT" types TEXT into its input field or dropdown).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TMPro;
using UnityEngine.UI;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        // a destroyed object compares equal to null, as in Unity
        public static bool operator ==(Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>
        /// The parent argument is ignored and the copy keeps the original's name, unlike Unity,
        /// which places the copy under parent and adds "(Clone)" to its name. Fields are copied
        /// shallowly here; only direct references to the original object or its components are
        /// redirected to the copy.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var copy = new GameObject(original.name);
            var clones = original.components.ToDictionary(c => (object)c, c => (object)c.MemberwiseClone());
            clones[original] = copy;
            foreach (var clone in original.components.Select(c => (Component)clones[c]))
            {
                foreach (var field in clone.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (field.GetValue(clone) is object value && clones.TryGetValue(value, out var cloned)) field.SetValue(clone, cloned);
                }
                copy.Add(clone);
            }
            Engine.Show(copy.name + " shown");
            return copy;
        }

        /// <summary>
        /// Here only a GameObject is removed, and at once, while Unity also destroys a component
        /// passed in and does so at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject gameObject && Engine.Remove(gameObject)) Engine.Show(gameObject.name + " hidden");
        }

        public static void DontDestroyOnLoad(GameObject target) => target.keep = true;
    }

    public class GameObject : Object
    {
        public string name;
        public Transform transform;
        internal readonly List<Component> components = new List<Component>();
        internal bool keep;
        bool active = true;

        // a prefab is kept out of the scene: it wakes only in its copies
        public GameObject(string name, bool prefab = false)
        {
            this.name = name;
            // The Transform is not put in components, so GetComponent<Transform>() gives null
            // here, unlike Unity, where every GameObject has its Transform as a component.
            transform = new Transform { gameObject = this };
            if (!prefab) Engine.objects.Add(this);
        }

        /// <summary>
        /// Hiding an object here only changes what Find sees: its scripts still get Update and
        /// their coroutines keep stepping, while Unity stops both on an inactive object.
        /// </summary>
        public void SetActive(bool value)
        {
            if (active != value) Engine.Show(name + (value ? " shown" : " hidden"));
            active = value;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new() => (T)Add(new T());

        internal Component Add(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour && Engine.objects.Contains(this)) Engine.Awake(behaviour);
            return component;
        }

        public static GameObject Find(string name) => Engine.objects.LastOrDefault(g => g.name == name && g.active);
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public string name => gameObject.name;
    }

    public class Transform : Component { }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void InvokeRepeating(string methodName, float time, float repeatRate) => StartCoroutine(Repeat(methodName, time, repeatRate));

        IEnumerator Repeat(string methodName, float time, float repeatRate)
        {
            yield return new WaitForSeconds(time);
            while (true)
            {
                Engine.Call(this, methodName);
                yield return new WaitForSeconds(repeatRate);
            }
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal CustomYieldInstruction wait;
    }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public class WaitForSeconds : CustomYieldInstruction
    {
        readonly float end;
        public WaitForSeconds(float seconds) { end = Time.time + seconds; }
        public override bool keepWaiting => Time.time < end;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class AnimationCurve { }

    public class AudioClip : Object
    {
        public string name;
    }

    public class AudioSource : Component
    {
        public bool loop;
        public AudioClip clip;
        public void Play() => Engine.Show("sound: play " + clip.name + (loop ? " (loop)" : ""));
        public void Stop() => Engine.Show("sound: stop");
    }

    public class Animator : Component
    {
        bool playing = true;
        public bool enabled
        {
            get => playing;
            set
            {
                if (playing != value) Engine.Show(name + (value ? ": animation playing" : ": animation stopped"));
                playing = value;
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Newtonsoft also fills public properties and converts JSON values to field types more
        /// loosely, while Unity's JsonUtility sets only serializable fields.
        /// </summary>
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json);
    }

    // kept in a JSON file between runs: PLAYERPREFS_FILE, else the user's application data folder
    public static class PlayerPrefs
    {
        static string file = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "GreenChakri", "PlayerPrefs.json");
        static Dictionary<string, string> prefs;

        // setting the path reloads the preferences from that file
        public static string path { get => file; set { file = value; prefs = null; } }

        static Dictionary<string, string> Prefs => prefs ??= File.Exists(file)
            ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();

        static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
            File.WriteAllText(file, JsonConvert.SerializeObject(Prefs));
        }

        public static string GetString(string key) => Prefs.TryGetValue(key, out var value) ? value : "";
        /// <summary>
        /// Each change is written to the file at once, while Unity writes preferences on quit or on
        /// PlayerPrefs.Save.
        /// </summary>
        public static void SetString(string key, string value) { Prefs[key] = value; Save(); }
        public static int GetInt(string key) => int.TryParse(GetString(key), out var value) ? value : 0;
        public static void SetInt(string key, int value) => SetString(key, value.ToString());
        public static void DeleteAll() { Prefs.Clear(); Save(); }
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        // a test may set it; unset, the machine's network state counts
        public static NetworkReachability? simulatedReachability;

        public static NetworkReachability internetReachability => simulatedReachability
            ?? (NetworkInterface.GetIsNetworkAvailable() ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable);

        public static void Quit() => Engine.quitting = true;
    }

    public static class Screen
    {
        /// <summary>
        /// A plain field here that changes nothing on the machine, unlike Unity, which applies it
        /// to the device's screen dimming.
        /// </summary>
        public static int sleepTimeout;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class SystemInfo
    {
        public static readonly string deviceUniqueIdentifier =
            File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
    }

    public static class Random
    {
        public static int Range(int minInclusive, int maxExclusive) => System.Random.Shared.Next(minInclusive, maxExclusive);
    }

    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        /// <summary>
        /// Read from a clock on every access and not affected by a time scale, while Unity's
        /// Time.time stays fixed for the whole frame and follows Time.timeScale.
        /// </summary>
        public static float time => (float)clock.Elapsed.TotalSeconds;
    }

    // The engine's loop: scenes, Awake/Start/Update, coroutines, callbacks posted from other threads, typed input.
    public static class Engine
    {
        public static readonly OrderedDictionary<string, Action> scenes = new OrderedDictionary<string, Action>();
        public static readonly List<GameObject> objects = new List<GameObject>();
        public static string activeScene;
        public static bool quitting;
        internal static string nextScene;
        internal static readonly List<Task> requests = new List<Task>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<MonoBehaviour> waking = new List<MonoBehaviour>();
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        static bool loading;

        public static void Show(string line) => Console.WriteLine(line);

        public static void Post(Action action) => posted.Enqueue(action);

        public static void Load(string name)
        {
            nextScene = null;
            foreach (var gameObject in objects.Where(g => !g.keep).ToList()) Remove(gameObject);
            activeScene = name;
            Show("scene: " + name);
            loading = true;
            scenes[name]();
            loading = false;
            foreach (var behaviour in waking) Call(behaviour, "Awake");
            waking.Clear();
        }

        public static void Frame()
        {
            while (posted.TryDequeue(out var action)) Safe(action);
            foreach (var behaviour in Behaviours().Where(b => !b.started))
            {
                if (behaviour == null) continue;
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            foreach (var behaviour in Behaviours()) if (behaviour != null) Call(behaviour, "Update");
            foreach (var coroutine in coroutines.ToList())
            {
                if (coroutine.owner == null) coroutines.Remove(coroutine);
                else if (coroutine.wait == null || !coroutine.wait.keepWaiting) Step(coroutine);
            }
            if (nextScene != null) Load(nextScene);
        }

        // runs until Application.Quit, then calls OnApplicationQuit and lets the web requests in flight finish
        public static void Run()
        {
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    var typed = line;
                    Post(() => Input(typed));
                }
                Post(Application.Quit);
            }) { IsBackground = true }.Start();
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; Post(Application.Quit); };
            while (!quitting)
            {
                Frame();
                Thread.Sleep(15);
            }
            foreach (var behaviour in Behaviours()) Call(behaviour, "OnApplicationQuit");
            Task.WaitAll(requests.ToArray(), 3000);
        }

        public static void Input(string line)
        {
            var parts = line.Split('=', 2);
            var target = GameObject.Find(parts[0]);
            if (target == null) Show("no object " + parts[0]);
            else if (parts.Length == 1) target.GetComponent<Button>()?.onClick.Invoke();
            else if (target.GetComponent<TMP_Dropdown>() is TMP_Dropdown dropdown) dropdown.value = int.Parse(parts[1]);
            else target.GetComponent<TMP_InputField>().text = parts[1];
        }

        internal static bool Remove(GameObject gameObject)
        {
            if (!objects.Remove(gameObject)) return false;
            foreach (var behaviour in gameObject.components.OfType<MonoBehaviour>()) Call(behaviour, "OnDestroy");
            foreach (var component in gameObject.components) component.destroyed = true;
            gameObject.destroyed = true;
            return true;
        }

        internal static void Awake(MonoBehaviour behaviour)
        {
            if (loading) waking.Add(behaviour);
            else Call(behaviour, "Awake");
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        static void Step(Coroutine coroutine)
        {
            bool more = false;
            Safe(() => more = coroutine.routine.MoveNext());
            // Any yielded value other than a CustomYieldInstruction, including a nested
            // IEnumerator or Coroutine, resumes on the next frame here, while Unity waits for a
            // nested coroutine to finish.
            if (more) coroutine.wait = coroutine.routine.Current as CustomYieldInstruction;
            else coroutines.Remove(coroutine);
        }

        internal static void Call(MonoBehaviour behaviour, string method)
        {
            var m = behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            if (m != null) Safe(() => m.Invoke(behaviour, null));
        }

        static List<MonoBehaviour> Behaviours() => objects.SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();

        // an exception in a script is logged and the loop goes on
        static void Safe(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogError((e as TargetInvocationException)?.InnerException ?? e); }
        }
    }
}
