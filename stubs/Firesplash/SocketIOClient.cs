// Stand-in for the Firesplash Socket.IO client asset (Firesplash.GameDevAssets.SocketIOPlus): the members that
// GameSocket calls, handing on to the NuGet package SocketIOClient. Callbacks run on the game's loop thread.
extern alias SocketIOPackage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Package = SocketIOPackage::SocketIOClient;

namespace Firesplash.GameDevAssets.SocketIOPlus
{
    public class SocketIOEvent
    {
        public List<JToken> payloads;

        public T GetPayload<T>(int index, bool throwOnError)
        {
            try { return payloads[index].ToObject<T>(); }
            catch when (!throwOnError) { return default; }
        }
    }

    public class SocketIOClient : MonoBehaviour
    {
        public readonly EventDispatcher D;

        public SocketIOClient() { D = new EventDispatcher(this); }

        public void Connect(string url) => D.Connect(url);

        void OnDestroy() => D.Disconnect();
    }

    public class EventDispatcher
    {
        readonly SocketIOClient owner;
        readonly Dictionary<string, Action<SocketIOEvent>> handlers = new Dictionary<string, Action<SocketIOEvent>>();
        Package.SocketIO socket;

        internal EventDispatcher(SocketIOClient owner) { this.owner = owner; }

        public void On(string name, Action callback) => On(name, _ => callback());

        public void On<T>(string name, Action<T> callback) => On(name, (SocketIOEvent e) => callback(e.GetPayload<T>(0, true)));

        public void On(string name, Action<SocketIOEvent> callback) => handlers[name] = handlers.GetValueOrDefault(name) + callback;

        public void Emit(string name) => Send(name);

        // the package serializes with System.Text.Json: a Newtonsoft object goes out as the JsonElement of its JSON
        public void Emit(string name, object data) => Send(name, JsonDocument.Parse(JsonConvert.SerializeObject(data)).RootElement);

        async void Send(string name, params object[] data)
        {
            try { await socket.EmitAsync(name, data); }
            catch (Exception e) { Debug.LogError("[SIO] " + name + " not sent: " + e.Message); }
        }

        internal async void Connect(string url)
        {
            var connecting = socket = new Package.SocketIO(new Uri(url));
            connecting.OnConnected += (sender, e) => Raise("connect");
            connecting.OnDisconnected += (sender, reason) => Raise("disconnect", reason);
            connecting.OnError += (sender, error) => Raise(connecting.Connected ? "error" : "connect_error", error);
            foreach (var name in handlers.Keys)
            {
                // RawText is the JSON array [name, payload, ...]
                connecting.On(name, context => Raise(name, JArray.Parse(context.RawText).Skip(1).ToArray()));
            }
            try { await connecting.ConnectAsync(); }
            catch (Exception e) { await Raise("connect_error", e.Message); }
        }

        internal void Disconnect()
        {
            var closing = socket;
            socket = null;
            closing?.DisconnectAsync().ContinueWith(_ => closing.Dispose());
        }

        Task Raise(string name, params object[] payloads)
        {
            var e = new SocketIOEvent { payloads = payloads.Select(p => p as JToken ?? JToken.FromObject(p)).ToList() };
            Engine.Post(() =>
            {
                if (owner != null && handlers.TryGetValue(name, out var handler)) handler(e);
            });
            return Task.CompletedTask;
        }
    }
}
