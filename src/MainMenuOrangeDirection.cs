/*
 * Names the four directions up, down, right and left as values.
 */
using UnityEngine;
using System.Runtime.CompilerServices;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public enum MainMenuOrangeDirection
{
    UP,
    DOWN,
    RIGHT,
    LEFT
}
