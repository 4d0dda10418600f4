// Stand-in for Unity's UI, TextMesh Pro, SceneManager and UnityWebRequest: only the members that src/ uses.
// Visible changes are printed on standard output; web requests really post their forms.
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

namespace UnityEngine.UI
{
    public class Button : Component
    {
        Action listeners;

        public ButtonClickedEvent onClick => new ButtonClickedEvent { button = this };

        public class ButtonClickedEvent
        {
            internal Button button;
            public void AddListener(Action call) => button.listeners += call;
            public void Invoke() => button.listeners?.Invoke();
        }
    }

    public class Image : Component
    {
        float fill = 1;

        // printed at each tenth
        public float fillAmount
        {
            get => fill;
            set
            {
                // The value is stored unclamped, unlike Unity's Image, which clamps fillAmount to
                // 0 through 1.
                if ((int)(value * 10) != (int)(fill * 10)) Engine.Show(name + ": " + (int)(value * 100) + "%");
                fill = value;
            }
        }
    }
}

namespace TMPro
{
    public class TMP_Text : Component
    {
        string shown = "";
        public string text { get => shown; set { shown = value; Engine.Show(name + ": " + value); } }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : Component
    {
        string typed = "";
        public string text { get => typed; set { typed = value; Engine.Show(name + ": " + value); } }
    }

    public class TMP_Dropdown : Component
    {
        int selected;
        /// <summary>
        /// Any value is stored as given and no event fires, unlike TextMesh Pro's dropdown, which
        /// clamps the value to its options and raises onValueChanged when it changes.
        /// </summary>
        public int value { get => selected; set { selected = value; Engine.Show(name + ": " + value); } }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    // the scene loads at the end of the frame, as in Unity
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            if (Engine.scenes.ContainsKey(sceneName)) Engine.nextScene = sceneName;
            else Debug.LogError("Scene '" + sceneName + "' couldn't be loaded");
        }

        public static void LoadScene(int sceneBuildIndex) => LoadScene(Engine.scenes.GetAt(sceneBuildIndex).Key);

        public static Scene GetActiveScene() => new Scene { buildIndex = Engine.scenes.IndexOf(Engine.activeScene) };
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        string url;
        FormUrlEncodedContent form;
        public string error;
        public DownloadHandler downloadHandler = new DownloadHandler();

        // the form's fields are taken as they are now, form-urlencoded
        public static UnityWebRequest Post(string uri, WWWForm form) =>
            new UnityWebRequest { url = uri, form = new FormUrlEncodedContent(form.fields.ToList()) };

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var sending = Send();
            Engine.requests.RemoveAll(request => request.IsCompleted);
            Engine.requests.Add(sending);
            return new UnityWebRequestAsyncOperation { sending = sending };
        }

        async Task Send()
        {
            try
            {
                var response = await client.PostAsync(url, form);
                downloadHandler.text = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode) error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        public void Dispose() => form.Dispose();
    }

    public class DownloadHandler
    {
        public string text;
    }

    public class UnityWebRequestAsyncOperation : CustomYieldInstruction
    {
        internal Task sending;
        public override bool keepWaiting => !sending.IsCompleted;
    }
}
