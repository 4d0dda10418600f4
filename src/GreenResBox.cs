/*
 * Fills one result box with the result text and a multiplier label.
 */
using UnityEngine;

using TMPro;

public class GreenResBox : MonoBehaviour
{
    [Header("TEXT")]
    [SerializeField] private TMP_Text resText;
    [SerializeField] private TMP_Text rexEx;
    public  void setResultBox(string res,string ex)
    {
        resText.text = res;
        // An empty ex shows "1x"; otherwise ex gets an "x" suffix, so "2" shows "2x".
        if(ex != "")
        {
            rexEx.text = ex + "x";
        }
        else
        {
            rexEx.text = "1x";
        }
    }
}
