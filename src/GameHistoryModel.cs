/*
 * History rows are held as strings and wrapped in gameHistoryList, because JsonUtility cannot
 * parse a bare top-level array.
 */
using UnityEngine;

[System.Serializable]
public class GameHistoryModel
{
    public GameHistoryData[] gameHistoryList;
}

[System.Serializable]
public class GameHistoryData
{
    public string sno;
    public string gameid;
    public string play;
    public string win;
    public string end;
}
