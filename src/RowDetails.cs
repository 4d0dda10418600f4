/*
 * Holds five labels named after GameHistoryData's fields; this component sets none of them itself.
 */
using UnityEngine;

using TMPro;

public class RowDetails : MonoBehaviour
{
    public TMP_Text sNO;
    public TMP_Text GameId;
    public TMP_Text Play;
    public TMP_Text Win;
    public TMP_Text End;

    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
