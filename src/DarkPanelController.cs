/*
 * Holds inspector references to a canvas, panel, image and loading label for other code.
 */
using UnityEngine;
using UnityEngine.UI;

public class DarkPanelController : MonoBehaviour {
    public Canvas canvas;
    public RectTransform panel;
    public Image image;
    public Text loadingLabel;
}
