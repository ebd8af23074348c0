/*
 * Exposes a serializable array of background sprites for other components to read.
 */
using UnityEngine;

public class BackgroundTextureHolder : MonoBehaviour
{
    public Sprite[] backgrounds;
}
