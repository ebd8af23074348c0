/*
 * Uses the Text component's current content as a localization key and replaces it once with the
 * localized text, font and line spacing.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITextLocalizator : MonoBehaviour
{
    private bool localized = false;

    void Start()
    {
        if (GameManager.Instance && !localized) Localize();
    }

    void Localize()
    {
        Text thisText = this.GetComponent<Text>();
        LocalizationItem item = LocalizationController.Instance.GetLocalizedString(thisText.text);
        // A lineSpacing of 0 in the item keeps the current spacing.
        thisText.lineSpacing = item.lineSpacing == 0f ? thisText.lineSpacing : item.lineSpacing;
        thisText.text = item.text;
        if (item.arial)
            thisText.font = LocalizationController.Instance.arialFont;

        localized = true;
    }

}
