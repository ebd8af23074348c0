/*
 * Loads the translated strings for one language from an XML file in Resources and serves them by
 * key. The constructor sets the static Instance, chooses the language and fills the dictionary.
 * GetLocalizedString and GetSpriteForSubTitle then use that language.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml;

public struct LocalizationItem {
	public string text;
	public float lineSpacing;
	public bool arial;

	public LocalizationItem(string _text, float _lineSpace = 0f, bool _arial = false) {
		text = _text;
		lineSpacing = _lineSpace;
		arial = _arial;
	}
}

public class LocalizationController {

	public static LocalizationController Instance = null;

	public string gameLanguage;

	public Font commonFont = null;
	public Font arialFont = null;

	private Dictionary<string, LocalizationItem> localizationDict = new Dictionary<string, LocalizationItem>();

	public LocalizationController(Font _commonFont, Font _arialFont, LanguagesList _debugLanguage) {

		Debug.Log("Localization Controller Initialize");
		Instance = this;

		commonFont = _commonFont;
		arialFont = _arialFont;

		// Uses the system language name unless debug mode picks another; any name not in
		// LanguagesList falls back to English.
		gameLanguage = Application.systemLanguage.ToString();
		if (Constants.DEBUG) {
			if (_debugLanguage != LanguagesList.System)
				gameLanguage = _debugLanguage.ToString();
		}

		if (!System.Enum.IsDefined(typeof(LanguagesList), gameLanguage)) {
			gameLanguage = LanguagesList.English.ToString();
		}

		Debug.Log("Game Language is " + gameLanguage);

		JKUtils.SendAnalytic("Game Language", new Dictionary<string, object> { { "language", gameLanguage } });

		string resourcePath = Constants.LOCALIZATION_DIR_PATH + gameLanguage;
		Debug.Log("Try to load language file " + resourcePath);

		//loading gameLanguage.xml file from Resources/localization
		TextAsset languageFile = new TextAsset();
		languageFile = (TextAsset)Resources.Load(resourcePath, typeof(TextAsset));

		// With no file the dictionary stays empty, so every lookup returns its key as text.
		if (languageFile == null) {
			Debug.LogError("No data in file " + resourcePath + ". Stop Initialization");
			return;
		}

		Debug.Log("Language file is loaded");

		XmlDocument xml = new XmlDocument();
		xml.XmlResolver = null;
		xml.LoadXml(languageFile.text);

		XmlNodeList subnodeList = xml.GetElementsByTagName("loc");
		// Each loc element supplies a name and text, an optional lineSpace parsed with invariant
		// culture, and an arial flag set whenever that attribute exists. A repeated name makes Add
		// throw.
		foreach (XmlNode node in subnodeList) {
			localizationDict.Add(node.Attributes["name"].Value, new LocalizationItem(JKUtils.ProcessString(node.Attributes["text"].Value), node.Attributes["lineSpace"] != null? (float)System.Convert.ToDouble(node.Attributes["lineSpace"].Value, System.Globalization.CultureInfo.InvariantCulture) : 0f,  node.Attributes["arial"] != null ));
		}
	}

	public LocalizationItem GetLocalizedString(string _key) {
		if (!localizationDict.ContainsKey(_key)) {
			// A missing key returns the key itself as text, with line spacing 0 and no arial font.
			return new LocalizationItem { text = _key };
		}

		return localizationDict[_key];
	}

	public Sprite GetSpriteForSubTitle() {
		return Resources.Load<Sprite>(Constants.SUB_TITLE_IMG_PATH + gameLanguage);
	}
}
