/*
 * Holds four textures assigned in the Inspector; it has no logic.
 */
using UnityEngine;
using UnityEngine.UI;

public class SplashesAndIconsHolder : MonoBehaviour {

    public Texture2D CO1_Splash;
    public Texture2D CO2_Splash;
    public Texture2D CO1_Icon;
    public Texture2D CO2_Icon;

}
