/*
 * Caches the object's RectTransform on Start. When AjustXRect is invoked, it adds shiftX and
 * shiftY to the anchored position and multiplies the local scale by scale.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

public class XPhoneShifter : MonoBehaviour {

    RectTransform rectForXShift;

    public float shiftX;
    public float shiftY;

    public float scale = 1;

    // Use this for initialization
    void Start () {
        // Without a RectTransform the cache stays null, so AjustXRect later does nothing.
        rectForXShift = GetComponent<RectTransform>();
        if(rectForXShift == null) return;
		
    }
	
    /// <summary>
    /// Each call applies the shift and scale again rather than setting them. For example, two calls
    /// with scale 0.9 give 0.81, and shiftX 10 moves the rect 20 in total.
    /// </summary>
    void AjustXRect()
    {
        // Returns early when no RectTransform was found or Start has not yet run.
        if(rectForXShift == null) return;

        Vector2 pos = rectForXShift.anchoredPosition;
        pos.x += shiftX;
        pos.y += shiftY;
        rectForXShift.anchoredPosition = pos;


        Vector3 scaler = rectForXShift.localScale;
        // Multiplies all three axes, so z scale changes too.
        scaler *= scale;
        rectForXShift.localScale = scaler;
    }
}
