/*
 * Serializable sequence holding an ordered array of frames, each a FrameData of parts.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


[Serializable]
public class SequenceData
{
    public FrameData[] frames;
}
