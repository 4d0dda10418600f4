/*
 * Keeps one Socket.IO connection for the app. The first instance becomes the static gameSocket,
 * and Start registers every event handler before connecting to the socket address from Variables.
 * On connect it sends a handshake and joins the GAME_NAME room, and it also joins that manager's
 * room when GreenChakriManager.gm is set. Incoming GameStart, Timer, GameEnd and GameResult
 * payloads are parsed with JsonUtility and forwarded only for room "GreenChakri". NewLogin goes to
 * whichever of the game or lobby manager exists, and other components send through EmitData.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Firesplash.GameDevAssets.SocketIOPlus;
using System;
using SystemTimers = System.Timers;
using Newtonsoft.Json;

/// <summary>
/// GameSocket, LobbyManager and LoginManager each build connection settings fresh with new
/// Variables(). The two addresses come from environment variables and fall back to fixed defaults
/// when those are unset.
/// </summary>
public class Variables
{
    public string baseUrl = Environment.GetEnvironmentVariable("GAME_BASE_URL") ?? "https://game.example/fga/";
    public string socketUrl = Environment.GetEnvironmentVariable("GAME_SOCKET_URL") ?? "https://game.example:3002";
    public string userClient = "WebServiceModule/";
    public string APP_ID = "1";

    /// <summary>
    /// GAME_NAME doubles as the room id joined on connect and the room sent with NewLogin.
    /// </summary>
    public string GAME_NAME = "STARBADSHAH01";
    public string GAME_NAMES = "STAR BADSHAH LIVE";
}

public class GameSocket : MonoBehaviour
{
    /// <summary>
    /// Static handle to the first GameSocket that wakes; later instances never overwrite it.
    /// </summary>
    public static GameSocket gameSocket;

    public Variables variables;

    /// <summary>
    /// Must be assigned before Start, because ConnectSocket registers handlers on it at once.
    /// </summary>
    public SocketIOClient io;

    private void Awake()
    {
        if (gameSocket == null)
        {
            gameSocket = this;
        }
        // Variables is rebuilt here, so values set in the Inspector are replaced before Start
        // connects.
        variables = new Variables();
    }
    private void Start()
    {
        ConnectSocket();
    }

    /// <summary>
    /// Turns an event's first payload into text for logging. It tries a typed string first, then
    /// the raw payload's ToString, and returns "(no payload)" when there is no payload or both
    /// attempts throw.
    /// </summary>
    private string SafePayloadToString(SocketIOEvent e)
    {
        try
        {
            if (e?.payloads != null && e.payloads.Count > 0)
            {
                // try typed
                try { return e.GetPayload<string>(0, true); } catch { }
                // fallback to raw
                return e.payloads[0].ToString();
            }
        }
        catch { }
        return "(no payload)";
    }

    public void ConnectSocket()
    {
        io.D.On("connect", () =>
        {
            Debug.Log("LOCAL: Hey, we are connected!");
            io.D.Emit("KnockKnock"); // we need to send a hand shake to officially tell the server we are here

            // Variables is rebuilt on every connect, so a reconnect reads the environment
            // variables again.
            variables = new Variables();

            // Serializing and then deserializing without a type turns RoomData into a Json.NET
            // JObject, and that object is what joinRoom carries.
            object obj = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(
               new RoomData()
               {
                   roomId = variables.GAME_NAME,
                   message = "this is test message"
               }));
            io.D.Emit("joinRoom", obj); 
            // The game room is joined only when GreenChakriManager.gm is set, because joinGameRoom
            // reads its roomId directly.
            if(GreenChakriManager.gm != null)
            {
                joinGameRoom();
            }
        });
        // A disconnect opens the internet popup only when GreenChakriManager.gm is set; otherwise
        // nothing happens.
        io.D.On<string>("disconnect", (payload) =>
        {
            if (GreenChakriManager.gm != null)
            {
                GreenChakriManager.gm.openInternetPoup();
            }
        });
        io.D.On("connect_error", (SocketIOEvent sioEvent) =>
        {
            // Defensive: payload may be logical-only (string) or missing.
            string errText = SafePayloadToString(sioEvent);
            Debug.LogError("[SIO] connect_error: " + errText);
        });
        io.D.On("error", (SocketIOEvent sioEvent) =>
        {
            string errText = SafePayloadToString(sioEvent);
            Debug.LogError("[SIO] error: " + errText);
        });
        io.D.On("testData", (ev) =>
        {
            MonoBehaviour.print(ev);
        });

        io.D.On("joinRoom", (ev) =>
        {
            MonoBehaviour.print("New Join Come Here" + ev.payloads[0].ToString());
        });

        // Each game event parses its first payload as GameResponse and acts only for room
        // "GreenChakri". Because the handler calls GreenChakriManager.gm directly, that manager
        // must exist whenever a matching event arrives.
        io.D.On("GameStart", (ev) =>
        {
            MonoBehaviour.print(ev.payloads.ToString());

            GameResponse game = JsonUtility.FromJson<GameResponse>(ev.payloads[0].ToString());
            if (game.roomId == "GreenChakri")
            { 
                GreenChakriManager.gm.nowGameStart(game);
             }
        });

        io.D.On("Timer", (ev) =>
        {
            MonoBehaviour.print(ev.payloads[0].ToString());

            GameResponse game = JsonUtility.FromJson<GameResponse>(ev.payloads[0].ToString());
            if (game.roomId == "GreenChakri")
            {
                // sec, slot id, draw date and draw time are passed on as raw strings; nothing is
                // parsed here.
                GreenChakriManager.gm.changeTimer(game.sec,game.slote_id, game.draw_date, game.draw_time);
            }
        });

        io.D.On("GameEnd", (ev) =>
        {
            MonoBehaviour.print(ev.payloads[0].ToString());

            GameResponse game = JsonUtility.FromJson<GameResponse>(ev.payloads[0].ToString());
            if (game.roomId == "GreenChakri")
            {
                GreenChakriManager.gm.gameEnd(game);
            }
        });

        io.D.On("GameResult", (ev) =>
        {
            MonoBehaviour.print(ev.payloads[0].ToString());

            // Results use the wider GameResultResponse shape, which carries the number, colour and
            // ex.
            GameResultResponse game = JsonUtility.FromJson<GameResultResponse>(ev.payloads[0].ToString());
            if (game.roomId == "GreenChakri")
            {
                GreenChakriManager.gm.updateResult(game);
            }
        });

        // NewLogin carries a RoomData whose message is itself a serialized Response, built by
        // LoginManager.sendEmit. That inner text is passed unparsed to each manager that exists.
        io.D.On("NewLogin", (ev) =>
        {
            MonoBehaviour.print(ev.payloads[0].ToString());
            RoomData game = JsonUtility.FromJson<RoomData>(ev.payloads[0].ToString());
            if (GreenChakriManager.gm != null)
            {
                GreenChakriManager.gm.logOut(game.message);
            }
            if (LobbyManager.lbm != null)
            {
                LobbyManager.lbm.logOut(game.message);
            }
        });

        io.D.On("chatSend", (ev) =>
        {
        });

        io.D.On("updateTournament", (ev) =>
        {
        });

        // Connecting is the last step, so every handler above is already registered when it runs.
        io.Connect(variables.socketUrl);
    }

    [Serializable]
    struct ItsMeData
    {
        public string version;
    }

    [Serializable]
    struct ServerTechData
    {
        public string timestamp;
        public string podName;
    }

    /// <summary>
    /// Joins the room named by GreenChakriManager.gm.roomId, so callers must make sure that manager
    /// exists.
    /// </summary>
    public void joinGameRoom()
    {
        MonoBehaviour.print("Join New Room");
        object obj = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(
               new RoomData()
               {
                   roomId = GreenChakriManager.gm.roomId,
                   message = "join bingo game"
               }));
        MonoBehaviour.print(obj);
        io.D.Emit("joinRoom", obj);
    }

    void Update()
    {

    }

    /// <summary>
    /// Sends any event and payload exactly as given, then logs both; LoginManager uses it to emit
    /// NewLogin.
    /// </summary>
    public void EmitData(string events, object data)
    {
        io.D.Emit(events, data);
        print("Event is:-" + events + " data is:-" + data);
    }

    IEnumerator updateMessage()
    {
        object obj = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(
                new RoomData()
                {
                    roomId = "mahadevlugo01",
                    message = "this is test message"
                }));
        io.D.Emit("joinRoom", obj);
        yield return new WaitForSeconds(1);
        //Loop 1000 times (for the sake of this demo)
        for (int i = 0; i < 1000; i++)
        {
            //Create an object and transform it into a JSON message
            object messageObj = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(
                new RoomData()
                {
                    roomId = "myroom",
                    message = "C10"
                }));
            


            io.D.Emit("testData", messageObj);
            yield return new WaitForSeconds(2);
        }
    }
}
