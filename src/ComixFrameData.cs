/*
 * Holds the start delay, showing speed and target image for one comic frame, serializable for
 * Inspector editing.
 */
using UnityEngine;
using System;
using System.Runtime.CompilerServices;
using UnityEngine.UI;

[System.Serializable]
public struct ComixFrameData
{
    public float delayBeforeShow;
    public float showingSpeed;
    public Image frame;
}
