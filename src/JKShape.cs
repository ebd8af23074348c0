/*
 * Distinguishes circular shapes from polygonal ones.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

public enum JKShape
{
    CIRCLE,
    POLYGON
}
