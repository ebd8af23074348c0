/*
 * Data-only component holding a z value and raycast points; no behaviour.
 */
using UnityEngine;

public class JKMCProp : MonoBehaviour {
    public int z;
    public Vector2[] pointsForRaycast;
}
