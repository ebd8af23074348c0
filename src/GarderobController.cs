/*
 * Runs a wardrobe screen where the player dresses an animated character in four slots (cap, body,
 * glasses, subject) and picks a background and a frame. Awake loads the sprite holder and parses
 * the XML item order once into static name lists. Start then turns the saved choices into list
 * indices, syncs the toggles and dresses the character. Every choice lives in JKPlayerPrefs under
 * a per-slot key, and an empty string means the slot is off. Toggle handlers return early while
 * stopToggles is set, so code-driven toggle updates do not act as clicks. Leaving writes flags,
 * clears the loaded sprite prefabs, syncs the cloud, saves and loads the main menu after a fade.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System.Xml;

public class GarderobController : BasePanel
{
	#region ITEM ORDER
	/// <summary>
	/// Null means the XML has not been parsed yet; it is set to an empty dictionary afterwards, so
	/// later openings skip parsing and the static lists are not appended to a second time.
	/// </summary>
	static public Dictionary<string, List<string>> itemOrderDict = null;

	/// <summary>
	/// Item names in XML order; the matching *Point field is an index into each list.
	/// </summary>
	public static List<string> hatSprites = new List<string>();
	public static List<string> glassesSprites = new List<string>();
	public static List<string> itemSprites = new List<string>();
	public static List<string> subjectSprites = new List<string>();
	#endregion

	#region BACKGROUND
	public Sprite[] backgroundSprites;
	public Sprite[] frameSprites;
	#endregion

	#region UI
	public Toggle hatToggle;
	public Toggle glassesToggle;
	public Toggle itemToggle;
	public Toggle subjectToggle;
	public Toggle useInLevelToggle;

	public Image backgroundImg;
	public Image frameImg;

	public JKAnimation orange;

	public TextAsset itemsOrderTA = null;

	private string[] worlds = {"knights", "pirates", "wildwest", "gangsters", "space" };
	#endregion

	#region HD
	public HDSpriteHolder capHolder;
	public HDSpriteHolder bodyHolder;
	public HDSpriteHolder glassesHolder;
	public HDSpriteHolder subjectHolder;
	#endregion

	#region LOGIC
	/// <summary>
	/// Indices of the item each slot shows next, used when a slot is switched back on or browsed.
	/// </summary>
	private int hatPoint;
	private int glassesPoint;
	private int itemPoint;
	private int subjectPoint;

	private int backgroundPoint = 0;
	private int framePoint = 0;

	/// <summary>
	/// Set by any edit; on exit it decides whether the changed and created flags are written.
	/// </summary>
	private bool wasChanged = false;

	/// <summary>
	/// Setting Toggle.isOn fires its value-changed event, so this flag is raised around code-driven
	/// updates to make the toggle handlers ignore them.
	/// </summary>
	private bool stopToggles = false;
	#endregion

	void Awake()
	{
		// When this check fails, the rest of the wardrobe setup is skipped.
		if (!GameManager.IsGMCreatedAndCreateIfNotAndLoadScene(SceneManager.GetActiveScene().name))
			return;

		// Restores normal time flow so fades and animations run even if time was stopped before.
		Time.timeScale = 1;

		if (MainFile.Instance.part == 2)
			AnimationsStorage.ClearPrefabsWithPrefixes(new string[] { "spritesHolderMenu" });

		AnimationsStorage.LoadSprites(GameManager.highDevice ? "spritesHolderGarderob_HD" : "spritesHolderGarderob_SD", true);
		// Must run before Start, which reads the static lists to build pointers and validate saved
		// names.
		FillArrays();
		InitPanel();
		FadeIn(true);

		JKUtils.SendAnalytic("Open garderob");

		GameManager.gameState = GameState.GARDEROB;
	}

	private void FillArrays()
	{
		if (null == itemOrderDict)
		{
			XmlDocument XmlDoc = new XmlDocument();
			XmlDoc.LoadXml(itemsOrderTA.text);

			XmlNodeList groups = XmlDoc.GetElementsByTagName("group");
			foreach (XmlNode nodeGroup in groups)
			{
				XmlNodeList subjects = nodeGroup.ChildNodes;

				// Each group needs a name attribute; groups with names other than these four are
				// ignored.
				if (nodeGroup.Attributes["name"].Value == "caps")
				{
					FillArrayWithItems(subjects, ref hatSprites);
				}
				else if (nodeGroup.Attributes["name"].Value == "bodies")
				{
					FillArrayWithItems(subjects, ref itemSprites);
				}
				else if (nodeGroup.Attributes["name"].Value == "glasses")
				{
					FillArrayWithItems(subjects, ref glassesSprites);
				}
				else if (nodeGroup.Attributes["name"].Value == "subjects")
				{
					FillArrayWithItems(subjects, ref subjectSprites);
				}
			}

			itemOrderDict = new Dictionary<string, List<string>>();
		}
	}

	/// <summary>
	/// Appends each child's name attribute in document order, so a list index matches the item's
	/// position in the XML.
	/// </summary>
	private void FillArrayWithItems(XmlNodeList itemList, ref List<string> pSpriteArray)
	{
		foreach (XmlNode item in itemList)
		{
			pSpriteArray.Add(item.Attributes["name"].Value);
		}
	}

	void Start ()
	{
		orange.InitJKAnimation();
		orange._animation.SetConcreteFrame("first", 0);
		orange.StartIdleAnimations();

		// Stale saved names are cleared first, so InitPointers and WearOrange see only names that
		// exist in the lists.
		CheckCloth();
		InitPointers();

		ValidateButtons();

		WearOrange(true);

		SetHDSprites();

		SetFrameAndBg();
	}

	/// <summary>
	/// On high devices, each background and frame sprite is swapped for the same-named sprite from
	/// AnimationsStorage; this runs before SetFrameAndBg so the images show the swapped sprites.
	/// </summary>
	private void SetHDSprites()
	{
		if (!GameManager.highDevice)
			return;

		for (int i = 0; i < backgroundSprites.Length; i++)
		{
			backgroundSprites[i] = AnimationsStorage.GetSpriteFromDict(backgroundSprites[i].name);
		}

		for (int i = 0; i < frameSprites.Length; i++)
		{
			frameSprites[i] = AnimationsStorage.GetSpriteFromDict(frameSprites[i].name);
		}
	}

	/// <summary>
	/// Each pointer becomes the index of the saved name, or stays 0 when the slot is empty; a saved
	/// cap at position 3 gives hatPoint 3.
	/// </summary>
	private void InitPointers()
	{
		hatPoint = 0;
		glassesPoint = 0;
		itemPoint = 0;
		subjectPoint = 0;

		string tmpCap = JKPlayerPrefs.Instance.GetString(Constants.CAP_FOR_ORANGE_KEY);
		if (tmpCap.Length > 0)
			hatPoint = FindUnitInArray(hatSprites, tmpCap);

		string tmpGlasses = JKPlayerPrefs.Instance.GetString(Constants.GLASSES_FOR_ORANGE_KEY);
		if (tmpGlasses.Length > 0)
			glassesPoint = FindUnitInArray(glassesSprites, tmpGlasses);

		string tmpItem = JKPlayerPrefs.Instance.GetString(Constants.BODY_FOR_ORANGE_KEY);
		if (tmpItem.Length > 0)
			itemPoint = FindUnitInArray(itemSprites, tmpItem);

		string tmpSubject = JKPlayerPrefs.Instance.GetString(Constants.SUBJECT_FOR_ORANGE_KEY);
		if (tmpSubject.Length > 0)
			subjectPoint = FindUnitInArray(subjectSprites, tmpSubject);
	}

	/// <summary>
	/// Any saved name missing from its list is reset to empty. An empty saved name also fails the
	/// check and is simply rewritten as empty.
	/// </summary>
	private void CheckCloth()
	{
		if (!ArrayHasCloth(hatSprites, JKPlayerPrefs.Instance.GetString(Constants.CAP_FOR_ORANGE_KEY)))
		{
			JKPlayerPrefs.Instance.SetString(Constants.CAP_FOR_ORANGE_KEY, string.Empty);
		}

		if (!ArrayHasCloth(glassesSprites, JKPlayerPrefs.Instance.GetString(Constants.GLASSES_FOR_ORANGE_KEY)))
		{
			JKPlayerPrefs.Instance.SetString(Constants.GLASSES_FOR_ORANGE_KEY, string.Empty);
		}

		if (!ArrayHasCloth(itemSprites, JKPlayerPrefs.Instance.GetString(Constants.BODY_FOR_ORANGE_KEY)))
		{
			JKPlayerPrefs.Instance.SetString(Constants.BODY_FOR_ORANGE_KEY, string.Empty);
		}

		if (!ArrayHasCloth(subjectSprites, JKPlayerPrefs.Instance.GetString(Constants.SUBJECT_FOR_ORANGE_KEY)))
		{
			JKPlayerPrefs.Instance.SetString(Constants.SUBJECT_FOR_ORANGE_KEY, string.Empty);
		}
	}

	private bool ArrayHasCloth(List<string> pArray, string pUnit)
	{
		for (int i = 0; i < pArray.Count; i++)
		{
			if (pArray[i] == pUnit)
				return true;
		}

		return false;
	}

	/// <summary>
	/// Returns 0 for a missing name as well as for the first item, so callers check for an empty
	/// name before calling.
	/// </summary>
	private int FindUnitInArray(List<string> pArray, string pUnit)
	{
		for (int i = 0; i < pArray.Count; i++)
		{
			if (pArray[i] == pUnit)
				return i;
		}

		return 0;
	}

	public void BackToMainMenu()
	{
		SoundClickButton();

		AchievementsController.Instance.CheckAchievements();
		ActualbackToMainMenu();
	}

	/// <summary>
	/// Sets the scene load to run after the fade, then starts the fade, writes the flags, frees the
	/// wardrobe sprites, syncs and saves. Switching the state to MAIN_MENU stops a further back
	/// press from running this again.
	/// </summary>
	private void ActualbackToMainMenu()
	{
		actionAfterFadeOut = () => LoadMainMenu();
		FadeOut(true);

		if (wasChanged)
		{
			JKPlayerPrefs.Instance.SetBool(Constants.CLOTH_WAS_CHANGED_KEY, true);
			JKPlayerPrefs.Instance.SetBool(Constants.CREATED_ORANGE_KEY, true);
		}

		AnimationsStorage.ClearPrefabsWithPrefixes(new string[] { "spritesHolderGarderob" });

		CloudController.Instance.SyncCloud();

		JKPlayerPrefs.Instance.Save();
		GameManager.gameState = GameState.MAIN_MENU;
	}

	private void LoadMainMenu()
	{
		SceneManager.LoadScene(MainFile.Instance.mainMenuScene);
	}

	/// <summary>
	/// Picks the subject or regular idle set from whether a subject is saved. Then it redraws all
	/// four slots from the saved names, both on the animation and on the HD sprite holders.
	/// </summary>
	void WearOrange(bool needToStopAndSetFirstFrame = false)
	{
		if (JKPlayerPrefs.Instance.GetString(Constants.SUBJECT_FOR_ORANGE_KEY).Length > 0)
		{
			orange.FillIdleAnimationsArray("regular_subject");
			orange.frameToReturn = "first_subject";
		}
		else
		{
			orange.FillIdleAnimationsArray("regular");
			orange.frameToReturn = "first";
		}


		// Stopping, jumping to the set's first frame and restarting makes a new idle set take
		// effect now; this also runs when no animation is current.
		if (needToStopAndSetFirstFrame || orange.currentAnimation.name == null)
		{
			orange.StopFinalAnimation();
			orange._animation.SetConcreteFrame(orange.frameToReturn, 0);
			orange.StartIdleAnimations();
		}

		orange.WearAnimation(JKPlayerPrefs.Instance.GetString(Constants.CAP_FOR_ORANGE_KEY), "1000", JKPlayerPrefs.Instance.GetString(Constants.BODY_FOR_ORANGE_KEY), "2000", JKPlayerPrefs.Instance.GetString(Constants.GLASSES_FOR_ORANGE_KEY), "3000", JKPlayerPrefs.Instance.GetString(Constants.SUBJECT_FOR_ORANGE_KEY), "4000");

		capHolder.SetSpriteByName(JKPlayerPrefs.Instance.GetString(Constants.CAP_FOR_ORANGE_KEY));
		bodyHolder.SetSpriteByName(JKPlayerPrefs.Instance.GetString(Constants.BODY_FOR_ORANGE_KEY));
		glassesHolder.SetSpriteByName(JKPlayerPrefs.Instance.GetString(Constants.GLASSES_FOR_ORANGE_KEY));
		subjectHolder.SetSpriteByName(JKPlayerPrefs.Instance.GetString(Constants.SUBJECT_FOR_ORANGE_KEY));
	}

	/// <summary>
	/// Clears all four slots. ValidateButtons switches the toggles off without re-entering the
	/// handlers, and the forced restart moves the character back to the regular idle set.
	/// </summary>
	public void ResetClothesHandler()
	{
		SoundClickButton();

		JKPlayerPrefs.Instance.SetString(Constants.CAP_FOR_ORANGE_KEY, string.Empty);
		JKPlayerPrefs.Instance.SetString(Constants.GLASSES_FOR_ORANGE_KEY, string.Empty);
		JKPlayerPrefs.Instance.SetString(Constants.BODY_FOR_ORANGE_KEY, string.Empty);
		JKPlayerPrefs.Instance.SetString(Constants.SUBJECT_FOR_ORANGE_KEY, string.Empty);

		stopToggles = true;
		ValidateButtons();

		WearOrange(true);

		wasChanged = true;
	}

	/// <summary>
	/// Flips the saved flag and saves at once, independent of wasChanged.
	/// </summary>
	public void UseInLevelsHandler()
	{
		if (stopToggles)
			return;

		SoundClickButton();

		JKPlayerPrefs.Instance.SetBool(Constants.USE_GARDEROB_ORANGE_IN_LEVELS_KEY, !JKPlayerPrefs.Instance.GetBool(Constants.USE_GARDEROB_ORANGE_IN_LEVELS_KEY));
		JKPlayerPrefs.Instance.Save();
	}

	/// <summary>
	/// Each slot toggle is on exactly when its saved name is non-empty; the flag is lowered again
	/// at the end.
	/// </summary>
	private void ValidateButtons()
	{
		stopToggles = true;

		useInLevelToggle.isOn = JKPlayerPrefs.Instance.GetBool(Constants.USE_GARDEROB_ORANGE_IN_LEVELS_KEY) ? true : false;

		hatToggle.isOn = JKPlayerPrefs.Instance.GetString(Constants.CAP_FOR_ORANGE_KEY).Length > 0 ? true : false;

		glassesToggle.isOn = JKPlayerPrefs.Instance.GetString(Constants.GLASSES_FOR_ORANGE_KEY).Length > 0 ? true : false;

		itemToggle.isOn = JKPlayerPrefs.Instance.GetString(Constants.BODY_FOR_ORANGE_KEY).Length > 0 ? true : false;

		subjectToggle.isOn = JKPlayerPrefs.Instance.GetString(Constants.SUBJECT_FOR_ORANGE_KEY).Length > 0 ? true : false;

		stopToggles = false;
	}

	/// <summary>
	/// Steps back with wraparound, e.g. index 0 in a list of 5 becomes 4. Saving the name also
	/// switches the slot on. The list must not be empty, or index -1 is read. Pass wear false when
	/// the caller calls WearOrange itself with its own restart flag.
	/// </summary>
	private void DownUnit(ref int pPoint, ref List<string> pSpriteArray, string key, bool wear = true)
	{
		pPoint--;
		if (pPoint == -1)
		{
			pPoint = pSpriteArray.Count - 1;
		}

		JKPlayerPrefs.Instance.SetString(key, pSpriteArray[pPoint]);

		stopToggles = true;
		ValidateButtons();
		stopToggles = false;

		if (wear)
			WearOrange();

		wasChanged = true;
		JKPlayerPrefs.Instance.SetBool(Constants.CREATED_ORANGE_KEY, true);
	}

	/// <summary>
	/// Steps forward with wraparound, e.g. index 4 in a list of 5 becomes 0.
	/// </summary>
	private void UpUnit(ref int pPoint, ref List<string> pSpriteArray, string key, bool wear = true)
	{
		pPoint++;
		if (pPoint == pSpriteArray.Count)
		{
			pPoint = 0;
		}

		JKPlayerPrefs.Instance.SetString(key, pSpriteArray[pPoint]);

		stopToggles = true;
		ValidateButtons();
		stopToggles = false;

		if (wear)
			WearOrange();

		wasChanged = true;
		JKPlayerPrefs.Instance.SetBool(Constants.CREATED_ORANGE_KEY, true);
	}

	/// <summary>
	/// Clicking the toggle clears a worn cap, or else restores the one at hatPoint, the last item
	/// browsed.
	/// </summary>
	public void UseHatHandler()
	{
		if (stopToggles)
			return;
		
		SoundClickButton();

		JKPlayerPrefs.Instance.SetString(Constants.CAP_FOR_ORANGE_KEY, JKPlayerPrefs.Instance.GetString(Constants.CAP_FOR_ORANGE_KEY).Length > 0 ? string.Empty : hatSprites[hatPoint]);

		WearOrange();

		wasChanged = true;
		JKPlayerPrefs.Instance.SetBool(Constants.CREATED_ORANGE_KEY, true);
	}

	public void DownHatHandler()
	{
		SoundClickButton();
		DownUnit(ref hatPoint, ref hatSprites, Constants.CAP_FOR_ORANGE_KEY);

		wasChanged = true;
		JKPlayerPrefs.Instance.SetBool(Constants.CREATED_ORANGE_KEY, true);
	}

	public void UpHatHandler()
	{
		SoundClickButton();
		UpUnit(ref hatPoint, ref hatSprites, Constants.CAP_FOR_ORANGE_KEY);

		wasChanged = true;
		JKPlayerPrefs.Instance.SetBool(Constants.CREATED_ORANGE_KEY, true);
	}

	public void UseGlassesHandler()
	{
		if (stopToggles)
			return;

		SoundClickButton();

		JKPlayerPrefs.Instance.SetString(Constants.GLASSES_FOR_ORANGE_KEY, JKPlayerPrefs.Instance.GetString(Constants.GLASSES_FOR_ORANGE_KEY).Length > 0 ? string.Empty : glassesSprites[glassesPoint]);

		WearOrange();

		wasChanged = true;
		JKPlayerPrefs.Instance.SetBool(Constants.CREATED_ORANGE_KEY, true);
	}


	public void DownGlassesHandler()
	{
		SoundClickButton();
		DownUnit(ref glassesPoint, ref glassesSprites, Constants.GLASSES_FOR_ORANGE_KEY);

		wasChanged = true;
		JKPlayerPrefs.Instance.SetBool(Constants.CREATED_ORANGE_KEY, true);
	}

	public void UpGlassesHandler()
	{
		SoundClickButton();
		UpUnit(ref glassesPoint, ref glassesSprites, Constants.GLASSES_FOR_ORANGE_KEY);

		wasChanged = true;
		JKPlayerPrefs.Instance.SetBool(Constants.CREATED_ORANGE_KEY, true);
	}

	public void UseItemHandler()
	{
		if (stopToggles)
			return;

		SoundClickButton();

		JKPlayerPrefs.Instance.SetString(Constants.BODY_FOR_ORANGE_KEY, JKPlayerPrefs.Instance.GetString(Constants.BODY_FOR_ORANGE_KEY).Length > 0 ? string.Empty : itemSprites[itemPoint]);

		WearOrange();

		wasChanged = true;
		JKPlayerPrefs.Instance.SetBool(Constants.CREATED_ORANGE_KEY, true);
	}

	public void DownItemHandler()
	{
		SoundClickButton();
		DownUnit(ref itemPoint, ref itemSprites, Constants.BODY_FOR_ORANGE_KEY);

		wasChanged = true;
		JKPlayerPrefs.Instance.SetBool(Constants.CREATED_ORANGE_KEY, true);
	}

	public void UpItemHandler()
	{
		SoundClickButton();
		UpUnit(ref itemPoint, ref itemSprites, Constants.BODY_FOR_ORANGE_KEY);

		wasChanged = true;
		JKPlayerPrefs.Instance.SetBool(Constants.CREATED_ORANGE_KEY, true);
	}

	/// <summary>
	/// hadSubject is read before the change: adding a subject while an animation is current forces
	/// a restart into the subject idle set. Removing one only refills the idle set, unless no
	/// animation is current.
	/// </summary>
	public void UseSubjectHandler()
	{
		if (stopToggles)
			return;

		SoundClickButton();

		bool hadSubject = JKPlayerPrefs.Instance.GetString(Constants.SUBJECT_FOR_ORANGE_KEY).Length > 0;

		JKPlayerPrefs.Instance.SetString(Constants.SUBJECT_FOR_ORANGE_KEY, JKPlayerPrefs.Instance.GetString(Constants.SUBJECT_FOR_ORANGE_KEY).Length > 0 ? string.Empty : subjectSprites[subjectPoint]);

		WearOrange(!hadSubject && orange.currentAnimation.name != null);

		wasChanged = true;
		JKPlayerPrefs.Instance.SetBool(Constants.CREATED_ORANGE_KEY, true);
	}

	public void DownSubjectHandler()
	{
		SoundClickButton();

		bool hadSubject = JKPlayerPrefs.Instance.GetString(Constants.SUBJECT_FOR_ORANGE_KEY).Length > 0;

		// wear is false so WearOrange runs once, here, with the restart flag; browsing from an
		// empty slot adds a subject and so restarts.
		DownUnit(ref subjectPoint, ref subjectSprites, Constants.SUBJECT_FOR_ORANGE_KEY, false);

		WearOrange(!hadSubject && orange.currentAnimation.name != null);

		wasChanged = true;
		JKPlayerPrefs.Instance.SetBool(Constants.CREATED_ORANGE_KEY, true);
	}

	public void UpSubjectHandler()
	{
		SoundClickButton();

		bool hadSubject = JKPlayerPrefs.Instance.GetString(Constants.SUBJECT_FOR_ORANGE_KEY).Length > 0;

		UpUnit(ref subjectPoint, ref subjectSprites, Constants.SUBJECT_FOR_ORANGE_KEY, false);

		WearOrange(!hadSubject && orange.currentAnimation.name != null);

		wasChanged = true;
		JKPlayerPrefs.Instance.SetBool(Constants.CREATED_ORANGE_KEY, true);
	}

	/// <summary>
	/// Missing indices default to 0. A saved index must lie inside its sprite array, or the lookups
	/// below fail.
	/// </summary>
	private void SetFrameAndBg()
	{
		if (!JKPlayerPrefs.Instance.HasKey(Constants.FRAME_GARDEROB_KEY))
			JKPlayerPrefs.Instance.SetInt(Constants.FRAME_GARDEROB_KEY, 0);

		if (!JKPlayerPrefs.Instance.HasKey(Constants.BG_GARDEROB_KEY))
			JKPlayerPrefs.Instance.SetInt(Constants.BG_GARDEROB_KEY, 0);

		framePoint = JKPlayerPrefs.Instance.GetInt(Constants.FRAME_GARDEROB_KEY);
		backgroundPoint = JKPlayerPrefs.Instance.GetInt(Constants.BG_GARDEROB_KEY);

		frameImg.sprite = frameSprites[JKPlayerPrefs.Instance.GetInt(Constants.FRAME_GARDEROB_KEY)];
		backgroundImg.sprite = backgroundSprites[JKPlayerPrefs.Instance.GetInt(Constants.BG_GARDEROB_KEY)];
	}

	public void DownBgHandler()
	{
		SoundClickButton();
		DownImg(ref backgroundPoint, ref backgroundSprites, Constants.BG_GARDEROB_KEY, backgroundImg);
	}

	public void UpBgHandler()
	{
		SoundClickButton();
		UpImg(ref backgroundPoint, ref backgroundSprites, Constants.BG_GARDEROB_KEY, backgroundImg);
	}

	public void DownFrameHandler()
	{
		SoundClickButton();
		DownImg(ref framePoint, ref frameSprites, Constants.FRAME_GARDEROB_KEY, frameImg);
	}

	public void UpFrameHandler()
	{
		SoundClickButton();
		UpImg(ref framePoint, ref frameSprites, Constants.FRAME_GARDEROB_KEY, frameImg);
	}

	/// <summary>
	/// Wraps below zero, e.g. 0 with 3 sprites becomes 2. The index is saved, then read back to
	/// pick the sprite.
	/// </summary>
	private void DownImg(ref int pPoint, ref Sprite[] pSpriteArray, string key, Image pImg)
	{
		pPoint--;
		if (pPoint == -1)
		{
			pPoint = pSpriteArray.Length - 1;
		}

		JKPlayerPrefs.Instance.SetInt(key, pPoint);

		pImg.sprite = pSpriteArray[JKPlayerPrefs.Instance.GetInt(key)];
	}

	/// <summary>
	/// Wraps past the end, e.g. 2 with 3 sprites becomes 0.
	/// </summary>
	private void UpImg(ref int pPoint, ref Sprite[] pSpriteArray, string key, Image pImg)
	{
		pPoint++;
		if (pPoint == pSpriteArray.Length)
		{
			pPoint = 0;
		}

		JKPlayerPrefs.Instance.SetInt(key, pPoint);

		pImg.sprite = pSpriteArray[JKPlayerPrefs.Instance.GetInt(key)];
	}

    public override void AndroidBackButtonPressed()
    {
		// The state check stops the exit from repeating once leaving has switched the state to
		// MAIN_MENU.
		if (GameManager.gameState == GameState.GARDEROB)
			BackToMainMenu();
    }
}
