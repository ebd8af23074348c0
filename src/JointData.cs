/*
 * Serializable record of a joint's x/y position, type name and speed.
 */
using UnityEngine;
using System;
using System.Runtime.CompilerServices;

[System.Serializable]
public struct JointData
{
    public float x;
    public float y;
    public string type;
    public float speed;
}
