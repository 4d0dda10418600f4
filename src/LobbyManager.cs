/*
 * Drives the lobby screen. On Start it shows the stored balance and user id, wires the logout and
 * game buttons, and begins background checks. Every 7 seconds checkUserLoginInfo verifies the user
 * and device pair, and any code other than "success" sends the app to Login. A NewLogin socket
 * message does the same when its user matches but its device differs. userInfoUpdate reports
 * status "1" or "0" on start, pause, resume and quit, and getUserInfo refreshes the saved balance
 * once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using Newtonsoft.Json;
using UnityEngine.Networking;


public class LobbyManager : MonoBehaviour
{
    /// <summary>
    /// Holds the first lobby instance to wake; GameSocket forwards NewLogin here through this
    /// field.
    /// </summary>
    public static LobbyManager lbm;
    public Variables variables;
    public LocalStorage localStorage;
    public TMP_Text balanceText;
    public TMP_Text useridText;

    public int point;
    public Button btnLogout;

    public Button btnGreenChakri;

    /// <summary>
    /// Shared form field, replaced with a new WWWForm before each request.
    /// </summary>
    private WWWForm wWWForm;

    public GameObject netPopupMessage;
    public Transform dialogHolder;

    private void Awake()
    {
        if (lbm == null)
        {
            lbm = this;
        }
    }

    void Start()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        variables = new Variables();

        wWWForm = new WWWForm();
        localStorage = new LocalStorage();

        PlayerModel userModel = localStorage.getUsers();

        // int.Parse throws on a point string that is not a plain integer, which ends Start before
        // the buttons and checks below are set up.
        point = int.Parse(userModel.point);

        balanceText.text = point.ToString();
        // The shown id is "FUN" followed by the stored userid.
        useridText.text = "FUN" + userModel.userid;

        btnLogout.onClick.AddListener(logoutClicked);

        btnGreenChakri.onClick.AddListener(btnGreenChakriClicked);

        // FunctionToCall runs at once and then every 7 seconds until this object is destroyed.
        InvokeRepeating("FunctionToCall", 0.0f, 7.0f);

        StartCoroutine(getUserInfo());

        // Status "1" reports the user online; "First" only labels the log lines.
        StartCoroutine(userInfoUpdate("1","First"));

        joinGameRoom();

        StartCoroutine(sendMessage());


        checkMessage();
    }

    /// <summary>
    /// Creates the network popup under dialogHolder when LocalStorage reports the net message flag.
    /// NetPopup's OK button then stores "no" and destroys the popup.
    /// </summary>
    public void checkMessage()
    {
        localStorage = new LocalStorage();
        if (localStorage.getNetMessage())
        {
             Instantiate(netPopupMessage, dialogHolder);
        }
    }

    private void btnGreenChakriClicked()
    {
        SoundManager.sm.playSound(0);
        // Loads GreenChakri only after a 1-second wait that follows the click sound.
        StartCoroutine(startOpen());
    }



    IEnumerator startOpen()
    {
         
            yield return new WaitForSeconds(1f);
            SceneManager.LoadScene("GreenChakri");
    }

    #region All Bottom Button

    private void btnChangePasswordClicked()
    {
    }
    private void btntitliSorat2Clicked()
    {
        SceneManager.LoadScene("titli2");
    }

    private void btnFunTarget2Clicked()
    {
        SceneManager.LoadScene("FunTargetTwo");
    }


    private void btnFunTarget1Clicked()
    {
        SceneManager.LoadScene("FunTarget");
    }
    private void btntitliSoratClicked()
    {
        SceneManager.LoadScene("titli");
    }

    public void joinGameRoom()
    {
        MonoBehaviour.print("Join New Room");
        object objd = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(
               new RoomData()
               {
                   roomId = variables.GAME_NAME,
                   message = variables.GAME_NAME + " JOIN ROOM"
               }));
    }

    private void btn16CardClicked()
    {
        SceneManager.LoadScene("SolahCard");
    }

    private void btn12CardClicked()
    {
        SceneManager.LoadScene("JeetoJocker");
    }

    private void doubleChanceClicked()
    {
        SceneManager.LoadScene("DoubleChance");
    }

    private void spintowinClicked()
    {
        SceneManager.LoadScene("spintowin");
    }

    private void closeButtonClicked()
    {
        StartCoroutine(userInfoUpdate("0","ClosebuttonClicked"));
        Application.Quit();
    }

    private void logoutClicked()
    {
        SoundManager.sm.playSound(0);
        // The stored login is cleared before the 1.5-second wait that precedes loading the Login
        // scene.
        localStorage.logOut();
        StartCoroutine(gotoLogin());
    }

    #endregion

    IEnumerator gotoLogin()
    {
        yield return new WaitForSeconds(1.5f);
        SceneManager.LoadScene("Login");
    }

    /// <summary>
    /// Reads a fresh LocalStorage, then posts ur_id, device name "Android" and the given status to
    /// userInfoUpdate. Errors are only printed, and the request is disposed either way.
    /// </summary>
    IEnumerator userInfoUpdate(string status, string mess)
    {
        localStorage = new LocalStorage();
        MonoBehaviour.print("First time Call:- "+status);
        MonoBehaviour.print("First time Call For:- " + mess);
        PlayerModel userModel = localStorage.getUsers();
        wWWForm = new WWWForm();
        wWWForm.AddField("ur_id",userModel.ur_id);
        wWWForm.AddField("device_name","Android");
        wWWForm.AddField("user_status", status);
        UnityWebRequest w = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "userInfoUpdate/", wWWForm);
        yield return w.SendWebRequest();
        if (w.error != null)
        {
            print(w.error);
        }
        w.Dispose();
    }

    /// <summary>
    /// Fetches the user by the stored userid. Only if the user is still logged in when the reply
    /// arrives does it save the returned model and show the new point balance.
    /// </summary>
    IEnumerator getUserInfo()
    {
        PlayerModel userModels = localStorage.getUsers();

            wWWForm = new WWWForm();
            wWWForm.AddField("userid", userModels.userid);
            UnityWebRequest w = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "getUserByUserid/", wWWForm);
            yield return w.SendWebRequest();
            if (w.error != null)
            {
                print(w.error);
            }
            else if (localStorage.isLogged())
            {
                PlayerModel userModel = JsonUtility.FromJson<PlayerModel>(w.downloadHandler.text);
                localStorage.saveUsers(userModel);
                point = int.Parse(userModel.point);
                balanceText.text = point.ToString();
            }
            w.Dispose();
    }

    void OnApplicationQuit()
    {
        StartCoroutine(userInfoUpdate("0", "Application Quit"));
    }

    /// <summary>
    /// A pause (pauseStatus true) sends "0", and resuming sends "1".
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        StartCoroutine(userInfoUpdate(pauseStatus ? "0" : "1", "Application Pause"));
    }


    /// <summary>
    /// message is a serialized Response from another login, with its userid in code and its device
    /// id in message. Example: stored user "u1" on device A receives code "u1" and message "B",
    /// which logs out and loads Login. A code of "u2", or a message of "A", leaves this session
    /// alone.
    /// </summary>
    public void logOut(string message)
    {
        MonoBehaviour.print(message);
        Response response = JsonUtility.FromJson<Response>(message);

        string userid = localStorage.getUsers().userid;
        string deviceid = SystemInfo.deviceUniqueIdentifier;

        if (userid == response.code && deviceid != response.message)
        {
            MonoBehaviour.print("Not Match Here");
            localStorage.logOut();
            SceneManager.LoadScene("Login");
        }
        else
        {
            MonoBehaviour.print("Match Here");
        }
    }

    IEnumerator sendMessage()
    {
        yield return null;
        string deviceId = SystemInfo.deviceUniqueIdentifier;
        PlayerModel userModels = localStorage.getUsers();
        string messageText = JsonConvert.SerializeObject(
               new Response()
               {
                   code = userModels.userid,
                   message = deviceId
               });

        object objd = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(
               new RoomData()
               {
                   roomId = variables.GAME_NAME,
                   message = messageText
               }));
    }

    /// <summary>
    /// InvokeRepeating calls this. Each call starts its own check, so a reply slower than 7 seconds
    /// can overlap the next check.
    /// </summary>
    void FunctionToCall()
    {
        Debug.Log("Function called!");

        StartCoroutine(checkUserExist());
    }


    /// <summary>
    /// Any reply whose code is not "success" loads Login; a network error only prints and keeps the
    /// lobby.
    /// </summary>
    IEnumerator checkUserExist()
    {
        PlayerModel userModel = localStorage.getUsers();
        wWWForm = new WWWForm();
        wWWForm.AddField("userid", userModel.userid);
        wWWForm.AddField("device_id", SystemInfo.deviceUniqueIdentifier);
        UnityWebRequest w = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "checkUserLoginInfo/", wWWForm);
        yield return w.SendWebRequest();
        if (w.error != null)
        {
            print(w.error);
        }
        else
        {
            Response response = JsonUtility.FromJson<Response>(w.downloadHandler.text);
            if(response.code != "success")
            {
                SceneManager.LoadScene("Login");
            }
        }
        w.Dispose();

    }
}
