/*
 * LobbyManager.checkMessage creates this popup. Its OK button stores "no" through saveNetMessage
 * and then destroys the popup object.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NetPopup : MonoBehaviour
{
    public Button btnOk;
    public LocalStorage localStorage;

    private void Start()
    {
        localStorage = new LocalStorage();
        btnOk.onClick.AddListener(btnOkClicked);
    }


    void btnOkClicked()
    {
        localStorage = new LocalStorage();
        localStorage.saveNetMessage("no");
        Destroy(gameObject); 
    }
}
