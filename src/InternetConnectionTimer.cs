/*
 * Checks Unity's reachability every frame and acts only when the status changes. After a
 * connection has been seen once, a drop opens the game manager's internet popup when that manager
 * exists. isTimeToCheckInternet pairs each drop with a preceding connect.
 */
using UnityEngine;

public class InternetConnectionTimer : MonoBehaviour
{
    public bool isTimeToCheckInternet = true;
    private bool isConnected;
    private float gameTimer;

    void StartGameTimer()
    {
    }

    void StopGameTimer()
    {
        if(GreenChakriManager.gm != null)
        {
            GreenChakriManager.gm.openInternetPoup();
        } 
    }

    void Update()
    {
        // Anything other than NotReachable counts as connected; the check relies on Unity's
        // reachability report alone and contacts no server.
        bool currentConnectionStatus = Application.internetReachability != NetworkReachability.NotReachable;

        // Check if the connection status has changed
        if (currentConnectionStatus != isConnected)
        {
            isConnected = currentConnectionStatus;

            if (isConnected)
            {
                if(isTimeToCheckInternet == true)
                {
                    isTimeToCheckInternet = false;
                    StartGameTimer();
                }
            }
            else
            {
                // Example: the app starts online and the flag goes from true to false. When the
                // network is lost, the flag goes back to true and the popup opens once. A later
                // reconnect sets the flag false again, ready for the next drop.
                if (isTimeToCheckInternet == false)
                {
                    isTimeToCheckInternet = true;
                    StopGameTimer();
                }
            }
        }
    }
}
