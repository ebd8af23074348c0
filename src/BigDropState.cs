/*
 * Names the stages of a big drop, from jumping to post-move checking.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

public enum BigDropState
{
    NEXT_SMALL_DROP_JUMPING, 
    DROP_READY_AND_WAITING, 
    BIG_DROP_TAPPED,
    BIG_DROP_MOVING,
    BIG_DROP_SHOULD_CHECK_AFTER_UPDATE
}
