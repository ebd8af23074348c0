/*
 * Serializable frame holding an array of part entries, nested inside SequenceData.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


[Serializable]
public class FrameData
{
    public PartData[] parts;
}
