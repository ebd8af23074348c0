/*
 * Bundles a score, star count, helmet flag and state as number and text.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

public struct IOSData
{
    public int scores;
    public int stars;
    public bool helmet;
    public int state;
    public string stateSTR;
}
