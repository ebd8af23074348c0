/*
 * Declares the game's state enums: orange character moods, room and level save progress, level
 * play phases, message box answers, and which way to resolve data with the cloud.
 */
using UnityEngine;
using System.Runtime.CompilerServices;


public enum OrangeState
{
    DEAD,
    JOY,
    SCARE,
    SCARE_BOMB,
    CRY,
    IDLE, 
    DROPORANGE,
    HELMET
}

/// <summary>
/// RoomState enum.
/// </summary>
public enum RoomState
{
    /// <summary>
    /// Values are explicit, so an integer stored from or cast to this enum keeps its meaning if
    /// members are reordered.
    /// </summary>
    CLOSED = 0,
    OPENED_WITH_HELMET = 1,
    OPENED_WITHOUT_HELMET = 2,
    COMPLETE_WITH_HELMET = 3,
    COMPLETE_WITHOUT_HELMET = 4
}

public enum LevelSaveState
{
    CLOSED = 0,
    OPENED = 1,
    HELMET = 2,
    STAR_1 = 3,
    STAR_2 = 4,
    STAR_3 = 5
}

public enum LevelState
{
    PAUSE_BEFORE_START, DROPS, NO_MORE_DROPS
}

public enum StateActionMessageBox
{
    YES, NO
}

public enum HowToDealWithnonProgressData
{
    APPLY_FROM_CLOUD, SEND_TO_CLOUD
}
