/*
 * Holds a room-level text together with separate room and level numbers.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

public struct LevelParseNum
{
    public string roomLevel;
    public int numRoom;
    public int numLevel;
}
