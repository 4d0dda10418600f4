/*
 * Updates the GreenChakri screen as rounds advance: nowGameStart writes the countdown, slot, draw
 * date and draw time into four texts and stops the wheel. gameEnd starts the wheel with sound 1
 * looping, and updateResult stops both and fills the result box. logOut returns to Login only when
 * the code in its message equals the stored user id and the message text is not this device's
 * identifier. openInternetPoup saves a flag and goes to Dashboard. Awake keeps the first instance
 * in the static gm and creates the LocalStorage that logOut and openInternetPoup use.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class GreenChakriManager : MonoBehaviour
{
    public static GreenChakriManager gm;
    public string roomId = "GreenChakri";
    public LocalStorage localStorage;

    public TMP_Text timerText;
    public TMP_Text sloteText;
    public TMP_Text drawDateText;
    public TMP_Text drawTimeText;

    public SpinWheelCircle spinWheelCircle;
    public GreenResBox greenResBox;

    private void Awake()
    {
        if (gm == null)
        {
            gm = this;
        }
        localStorage = new LocalStorage();
    }

    public void changeTimer(string sec, string slote_id, string draw_date, string draw_time)
    {
        timerText.text = sec;
        sloteText.text = slote_id;
        drawDateText.text = draw_date;
        drawTimeText.text = draw_time;
    }

    public void nowGameStart(GameResponse game)
    {
        changeTimer(game.sec, game.slote_id, game.draw_date, game.draw_time);
        spinWheelCircle.animator.enabled = false;
    }

    public void gameEnd(GameResponse game)
    {
        spinWheelCircle.animator.enabled = true;
        SoundManager.sm.playSoundLoop(1);
    }

    public void updateResult(GameResultResponse result)
    {
        spinWheelCircle.animator.enabled = false;
        SoundManager.sm.stopSound();
        greenResBox.setResultBox(result.result_no, result.ex);
    }

    public void logOut(string message)
    {
        MonoBehaviour.print(message);
        Response response = JsonUtility.FromJson<Response>(message);

        // For example, with stored user 1001, code 1001 together with a message other than this
        // device's identifier logs out. The same code with this device's identifier, or any other
        // code, is ignored.
        if (localStorage.getUsers().userid == response.code && SystemInfo.deviceUniqueIdentifier != response.message)
        {
            localStorage.logOut();
            SceneManager.LoadScene("Login");
        }
    }

    public void openInternetPoup()
    {
        localStorage.saveNetMessage("yes");
        SceneManager.LoadScene("Dashboard");
    }
}
