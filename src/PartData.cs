/*
 * Serializable per-part values stored in a FrameData; nothing here interprets the fields.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


[Serializable]
public class PartData
{
    public short name;
    public float x;
    public float y;
    public float r;
    public float a;
    public bool same;
    public short ord;
}
