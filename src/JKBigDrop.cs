/*
 * Declares a BaseActor subclass that adds no members of its own.
 */
using UnityEngine;

public class JKBigDrop : BaseActor {
}
