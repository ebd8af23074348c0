/*
 * Records a hit GameObject with its 2D hit point and surface normal.
 */
using UnityEngine;
using System.Runtime.CompilerServices;


public struct LaserHitData
{
    public GameObject obj;
    public Vector2 point;
    public Vector2 normal;
}
