/*
 * Serializable pair of an item label and its point value, both strings.
 */
using UnityEngine;

[System.Serializable]
public class PrintModel
{
    public string item;
    public string point;
}
