/*
 * Builds and scrolls a credits list. FillCreditData parses an XML string once into a static list
 * of InfoData entries: a prefab type, localized text and a colour. Start instantiates one Text per
 * entry under parentForText and stacks each below the last. It then hides every child except the
 * first four. StartCredits waits four real-time seconds, reveals the rest and scrolls the list
 * upward in a loop that a tap or click pauses and resumes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One credits line: which prefab to use, its text, and a colour that overrides the prefab's colour
/// unless it is black.
/// </summary>
public struct InfoData
{
    public string prefab;
    public string text;
    public Color32 color;

    public InfoData(string _prefab, string _text, Color32 _color)
    {
        prefab = _prefab;
        text = _text;
        color = _color;
    }
}

public class CreditsController : MonoBehaviour {
    public Text titleBigPrefab;
    public Text titlePrefab;
    public Text subTitlePrefab;
    public Text textPrefab;
    public Text linkPrefab;
    public RectTransform parentForText;
	
	/// <summary>
	/// Running bottom edge of the stacked lines; after Start it holds minus the total height of all
	/// lines and the scroll loop uses it to know when to wrap.
	/// </summary>
	private Vector3 initPosition = new Vector3(0f, 0f, 0f);
	private const float speedScrolling = 60f;
	private bool isScrolling = false;
    private bool wasStarted = false;
    private float frontierForScroll;
    /// <summary>
    /// Static, so the parsed data outlives scene loads and is shared by every instance.
    /// </summary>
    private static ArrayList creditsData = new ArrayList();
    private bool canUseBackButton = false;

    public static void FillCreditData(string creditsFileString)
    {
        Debug.Log("Try to fill credit data");
        // Parsing happens only once; later calls keep the first data, including the language it
        // was localized in.
        if(creditsData.Count > 0)
        {
            Debug.Log("Credit data already filled");
            return;
        }
        XmlDocument doc = new XmlDocument();
        // Without a resolver, the parser does not fetch external entities or DTDs named in the
        // XML.
        doc.XmlResolver = null;
        doc.LoadXml(creditsFileString);
        XmlNodeList fileNodes = doc.GetElementsByTagName("text");

        foreach (XmlNode fileNode in fileNodes)
        {
            // The text attribute is a localization key, not the shown text; a node without text or
            // type attributes throws.
            string text = LocalizationController.Instance.GetLocalizedString(fileNode.Attributes["text"].Value).text;
            string type = fileNode.Attributes["type"].Value;
            string color = null;

            if (fileNode.Attributes["color"] != null)
            {
                color = fileNode.Attributes["color"].Value;
            }

            Color32 resultColor = new Color32(0, 0, 0, 255);
            if (color != null)
            {
                // The colour is written as three decimal bytes joined by '#', e.g. "255#128#0"
                // gives orange; a value over 255 or fewer than three parts throws.
                string[] colorParts = color.Split('#');
                resultColor.r = System.Convert.ToByte(colorParts[0]);
                resultColor.g = System.Convert.ToByte(colorParts[1]);
                resultColor.b = System.Convert.ToByte(colorParts[2]);
            }

            if (type == "version")
            {
                type = "text";
                // A "version" entry becomes a plain text line showing the application version,
                // e.g. "v. 1.2".
                text = "v. " + Application.version;
            }
            creditsData.Add(new InfoData(type, text, resultColor));
        }
        Debug.Log("Credits data filled");
    }

    // Use this for initialization
    void Start () {
        foreach(InfoData infoData in creditsData)
        {
            Text creditLine = null;
            string prefab = infoData.prefab;

            if (prefab == "titleBig")
            {
                creditLine = Instantiate(titleBigPrefab);
            }
            else if (prefab == "title")
            {
                creditLine = Instantiate(titlePrefab);
            }
            else if (prefab == "subTitle")
            {
                creditLine = Instantiate(subTitlePrefab);
            }
            else if (prefab == "text")
            {
                creditLine = Instantiate(textPrefab);
            }
            else if (prefab == "link")
            {
                creditLine = Instantiate(linkPrefab);
            }

            creditLine.text = infoData.text;
            creditLine.rectTransform.parent = parentForText;
            creditLine.rectTransform.localScale = new Vector3(1f, 1f, 1f);
            creditLine.rectTransform.anchoredPosition = initPosition;
            // Each line sits right below the previous one, e.g. heights 80 and 40 put the lines at
            // 0 and -80 and leave initPosition.y at -120.
            initPosition.y -= creditLine.rectTransform.rect.height;

            // Black counts as "keep the prefab colour", so an explicit "0#0#0" also keeps it.
            if(infoData.color != Color.black) creditLine.color = infoData.color;
        }
        SetActiveTextExcludeTitle(false);
    }

    public void StartCredits()
    {
        Debug.Log("Start pause before credits");
        // Scrolling wraps once the list's bottom is 50 units above the middle of this panel.
        frontierForScroll = GetComponent<RectTransform>().rect.size.y / 2f + 50f;
        StartCoroutine(PauseBeforeScroll(4f));
        StartCoroutine(PauseBeforeBackButton(0.5f));
        StartCoroutine(UpdateRealTime());
    }

    public void HideCredits()
    {
        parentForText.gameObject.SetActive(false);
    }

    private void SetActiveTextExcludeTitle(bool pActive)
    {
        // Children 0 to 3 stay visible during the opening pause; everything after them is hidden
        // until scrolling starts.
        for (int i = 4; i < parentForText.transform.childCount; i++) {
			parentForText.transform.GetChild (i).gameObject.SetActive (pActive);
		}
    }

    IEnumerator PauseBeforeBackButton(float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        Debug.Log("Can press back button");
        canUseBackButton = true;
    }

    IEnumerator PauseBeforeScroll(float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        Debug.Log("Start scroll");
        SetActiveTextExcludeTitle(true);
        wasStarted = true;
        isScrolling = true;
    }

    IEnumerator UpdateRealTime()
    {
        while(true) {
            if(wasStarted) {
                if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
                    // On phones, a finished first touch toggles scrolling; elsewhere a
                    // mouse-button release does.
                    if(Input.touches.Length > 0 && Input.touches[0].phase == TouchPhase.Ended) {
                        isScrolling = !isScrolling;
                    }
                } else {
                    if(Input.GetMouseButtonUp(0)) {
                        isScrolling = !isScrolling;
                    }
                }

                if(isScrolling) {
                    Vector2 currentPos = parentForText.anchoredPosition;
                    // Uses unscaled time, so the list moves at 60 units per second even when
                    // Time.timeScale is zero.
                    currentPos.y += Time.unscaledDeltaTime * speedScrolling;
                    parentForText.anchoredPosition = currentPos;

                    // Example: a frontier of 550 and lines totalling 2000 high wrap the list once
                    // y passes 2550, moving it back to -550 so it scrolls up from below again.
                    if(initPosition.y + currentPos.y > frontierForScroll) {
                        Vector2 startPos = Vector2.zero;
                        startPos.y -= frontierForScroll;
                        parentForText.anchoredPosition = startPos;
                    }
                }
            }
            // Real-time waits keep the loop running when the game's time scale is zero.
            yield return new WaitForSecondsRealtime(Constants.DELAY_BETWEEN_FRAMES);
        }
    }
}
