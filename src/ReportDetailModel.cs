/*
 * Serializable report row with one name and seven values, all held as strings.
 */
using UnityEngine;

[System.Serializable]
public class ReportDetailModel
{
    public string name;
    public string play;
    public string win;
    public string claim;
    public string unclaim;
    public string end;
    public string com;
    public string ntp;
}
