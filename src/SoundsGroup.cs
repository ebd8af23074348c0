/*
 * Pairs a name with a string array, serializable for Inspector editing.
 */
using UnityEngine;

[System.Serializable]
public struct SoundsGroup
{
    public string name;
    public string[] array;

}
