/*
 * Counts the frames in each interval of just over one second of level time and draws the latest
 * count as bold black text near the top left.
 */
using UnityEngine;

public class FpsCounter : MonoBehaviour
{
    private float intervalStartTime;

    private int frameCount;
    private int lastFPS;

    GUIStyle textStyle = new GUIStyle();

    void OnGUI()
    {
        GUI.Label(new Rect(305, 5, 5, 5), string.Empty + lastFPS, textStyle);
    }

    void Awake()
    {
        intervalStartTime = Time.timeSinceLevelLoad;
        textStyle.fontStyle = FontStyle.Bold;
        textStyle.normal.textColor = Color.black;
    }
    void Update()
    {
        if (Time.timeSinceLevelLoad - intervalStartTime <= 1)
        {
            frameCount++;
        }
        else
        {
            // The +1 counts the frame that closes the interval. Because intervals slightly exceed
            // one second, the value is approximate.
            lastFPS = frameCount+1;

            intervalStartTime = Time.timeSinceLevelLoad;
            frameCount = 0;
        }
    }
}
