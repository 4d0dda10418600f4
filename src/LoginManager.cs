/*
 * Runs the login screen. It prefills saved credentials, requires both fields to be filled, and
 * posts userid, password and device id to authenticateUser. On "success" it emits NewLogin through
 * the GameSocket reference, which LobbyManager.logOut later compares against its own device id. It
 * then fetches the full user record, saves it to LocalStorage and opens Dashboard half a second
 * later. Known failure codes show their text in the invalid panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using TMPro;
using UnityEngine.UI;

using Newtonsoft.Json;

public class LoginManager : MonoBehaviour
{
    public TMP_InputField userid;
    public TMP_InputField password;
    public TMP_Text message;
    public Button btnLogin;
    public Button btnClose;
    public WWWForm wWWForm;
    public LocalStorage localStorage;
    public Variables variables;
    public AnimationCurve curve;
    /// <summary>
    /// GameSocket used for the NewLogin emit; it must be assigned in the Inspector.
    /// </summary>
    public GameSocket gameSocketf;

    public GameObject invalidPanel;
    public Button btnOkInvalid;
    public TMP_Text message_text;
    void Awake()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        wWWForm = new WWWForm();
        localStorage = new LocalStorage();

        variables = new Variables();

        // When LocalStorage reports a login, the saved userid and password refill the fields.
        if(localStorage.isLogged())
        {
            PlayerModel playerModel = localStorage.getUsers();
            userid.text = playerModel.userid;
            password.text = playerModel.password;
        }

        btnLogin.onClick.AddListener(loginButtonClicked);

        btnClose.onClick.AddListener(closeButtonClicked);

        btnOkInvalid.onClick.AddListener(btnInvalidOkClicked);
    }
    private void btnInvalidOkClicked()
    {
        invalidPanel.SetActive(false);
    }

    public void joinGameRoom()
    {
    }
    

    void closeButtonClicked()
    {
        SoundManager.sm.playSound(0);
        StartCoroutine(closeGameNow());
    }

    IEnumerator closeGameNow()
    {
        yield return new WaitForSeconds(1.5f);
        Application.Quit();
    }

    void loginButtonClicked()
    {
        SoundManager.sm.playSound(0);
        // Validation stops at the first empty field; text made only of spaces passes these checks.
        if (userid.text == "")
        {
            message.text = "Userid Required";
            return;
        }
        if (password.text == "")
        {
            message.text = "Password Required";
            return;
        }
        message.text = "";

        StartCoroutine(userAuthenticate());
    }


    void Start()
    {
        print(SystemInfo.deviceUniqueIdentifier);
        joinGameRoom();
    }

    // Update is called once per frame
    void Update()
    {

    }

    IEnumerator userAuthenticate()
    {
        wWWForm = new WWWForm();
        wWWForm.AddField("userid", userid.text);
         wWWForm.AddField("password", password.text);
        wWWForm.AddField("device_id", SystemInfo.deviceUniqueIdentifier);
        UnityWebRequest w = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "authenticateUser/", wWWForm);
        yield return w.SendWebRequest();
        if (w.error != null)
        {
            print(w.error);
            message.text = w.error;
        }
        else
        {
            // "not_match" and "not_found" show the same text. A code that is none of the four
            // listed leaves the screen unchanged.
            Response response = JsonUtility.FromJson<Response>(w.downloadHandler.text);
            if (response.code == "success")
            {
                print("Login Success");
                
                // NewLogin is emitted as soon as the credentials are accepted, before the user
                // record is fetched.
                sendEmit(userid.text);
                StartCoroutine(getUserInfo());

            }
            else if (response.code == "not_match")
            {
                print("Login Failed !");
                message_text.text = "Invalid Username or Password";
                invalidPanel.SetActive(true);
            }
            else if (response.code == "not_found")
            {
                print("User Not Found !");
                message_text.text = "Invalid Username or Password";
                invalidPanel.SetActive(true);
            }
            else if (response.code == "block")
            {
                print("Your Account Blocked By Admin !");
                message_text.text = "Your Account Blocked By Admin !";
                invalidPanel.SetActive(true);
            }
        }
        w.Dispose();
    }

    /// <summary>
    /// Uses the userid from the input field rather than storage. On success it saves the server's
    /// record and waits 0.5 seconds before loading Dashboard; on error it shows the error and stays
    /// on this screen.
    /// </summary>
    IEnumerator getUserInfo()
    {
        wWWForm = new WWWForm();
        wWWForm.AddField("userid", userid.text);
        UnityWebRequest w = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "getUserByUserid/", wWWForm);
        yield return w.SendWebRequest();
        if (w.error != null)
        {
            print(w.error);
            message.text = w.error;
        }
        else
        {
            PlayerModel userModel = JsonUtility.FromJson<PlayerModel>(w.downloadHandler.text);
            localStorage.saveUsers(userModel);
            yield return new WaitForSeconds(0.5f);
            SceneManager.LoadScene("Dashboard");
        }
        w.Dispose();
    }

    /// <summary>
    /// The inner Response is serialized to a string first, so the emitted RoomData's message is
    /// JSON text inside JSON. GameSocket's NewLogin handler and LobbyManager.logOut unwrap the two
    /// layers in turn.
    /// </summary>
    public void sendEmit(string userid)
    {
        string deviceId = SystemInfo.deviceUniqueIdentifier;
        string messageText = JsonConvert.SerializeObject(
               new Response()
               {
                   code = userid,
                   message = deviceId
               });

        print("Join New Room");
        object objd = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(
               new RoomData()
               {
                   roomId = variables.GAME_NAME,
                   message = messageText
               }));

        gameSocketf.EmitData("NewLogin", objd);
    }
}
