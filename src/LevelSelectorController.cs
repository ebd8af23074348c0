/*
 * Builds the level-selection screen for one room and sends its buttons to other scenes. Awake
 * picks the room, background and button prefab, adds pages from the saved level keys, lays out and
 * initializes the buttons on every page, then chooses the snapper's starting page. This order
 * matters because the page count and the button names come from the earlier steps. Start handles
 * cloud sync and a pending video ad, and Update disables buttons and stops the shake effect while
 * pages scroll. Level, back and comix presses each store an action and fade out, and that action
 * loads the next scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Xsl;
using System.Xml.XPath;
using UnityEngine.SceneManagement;

public class LevelSelectorController : BasePanel {
	/// <summary>
	/// One-shot flag: when set, Awake opens the first page instead of the current level's page,
	/// then clears the flag.
	/// </summary>
	public static bool noNeedToSelectPageWithCurrentLevel = false;
	/// <summary>
	/// Level name whose page the next Awake shows instead of the current level's page; Awake always
	/// resets it to null.
	/// </summary>
	public static string levelToSet = null;
	public static bool wasOpenedFromEditor = false;

	public PagePointsCreator pagePointsCreator = null;

	/// <summary>
	/// Static, so the chosen room survives scene loads; 0 means Awake takes the room of the saved
	/// current level. Rooms count from 1, so backgrounds and buttonsPrefabs are indexed with
	/// numRoom - 1.
	/// </summary>
	public static int numRoom;
	public Sprite[] backgroundSprites = null;
	
	public string[] backgrounds = null;

	public GameObject[] buttonsPrefabs = null;
	private Vector2 initPosForOpenedLevel;

	public float deltaX = 95f;
	public float deltaY = 95f;
	public GameObject comixButton = null;

	public GameObject pages = null;
	public GameObject buttonPrefabForRoom = null;
	public GameObject pageSample = null;
	public ScrollSnapRect snapper = null;

	public RectTransform ethalonTransform = null;

	public List<LevelButtonController> openedLevels = new List<LevelButtonController>();

	public Image backgroundSR = null;

	void Awake() {
		// When this returns false the rest of setup is skipped and only the flag is set; Start
		// reads the flag to start room music in part 2 and then clears it.
		if (!GameManager.IsGMCreatedAndCreateIfNotAndLoadScene(SceneManager.GetActiveScene().name)) {
			wasOpenedFromEditor = true;
			return;
		}

		Time.timeScale = 1f;
		if (GameManager.highDevice) {
			AnimationsStorage.ClearPrefabsWithPrefixes("spritesHolderCommonLevels", Constants.WORLDS_PREFABS_PREFIX);
			AnimationsStorage.LoadSprites("spritesHolderMenu_HD", true);
		}
		else {
			AnimationsStorage.ClearPrefabsWithPrefixes("spritesHolderCommonLevels");
		}

        LevelParseNum currentLevel = JKUtils.GetLevelParseNum(JKPlayerPrefs.Instance.GetString(Constants.CURRENT_LEVEL_KEY));
        if (numRoom == 0)
			numRoom = currentLevel.numRoom;

		JKUtils.KeepSomeLevelsOpened(numRoom);

		foreach (var el in backgroundSprites) {
			if (el.name == backgrounds[numRoom - 1]) {
				backgroundSR.sprite = el;
				break;
			}
		}

		if (!JKPlayerPrefs.Instance.HasKey("comix_" + numRoom)) {
			DestroyImmediate(comixButton);
		}

		// In part 2 each room has its own button prefab; otherwise the first prefab serves every
		// room. The other prefabs are destroyed so only the chosen one remains.
		if (MainFile.Instance.part == 2) {
			buttonPrefabForRoom = buttonsPrefabs[numRoom - 1];
		}
		else {
			buttonPrefabForRoom = buttonsPrefabs[0];
		}
		buttonPrefabForRoom.SetActive(true);
		foreach (var el in buttonsPrefabs) {
			if (el != buttonPrefabForRoom)
				DestroyImmediate(el);
		}


		// Pages and the sample page take the width of the reference rect, so every page copied
		// from the sample gets the same width.
		pages.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, ethalonTransform.rect.width);

		// The page count must be final before FillPages and InitButtons walk the children, because
		// pagePointsCreator and snapper are sized from that count.
		AddAdditionalPagesIfNeed();
		
		FillPages();
		InitButtons();
		
		pagePointsCreator.Fill(pages.transform.childCount);

		if (!noNeedToSelectPageWithCurrentLevel) {
			int levelToShow = currentLevel.numLevel;
			// When the shown room differs from the current level's room, the page of an opened
			// level in this room is shown, or the first level's page if FindOpenedLevelInRoom
			// returns 0.
			if (currentLevel.numRoom != numRoom) {
				int openedLevel = JKUtils.FindOpenedLevelInRoom(numRoom);
				if (openedLevel != 0)
					levelToShow = openedLevel;
				else
					levelToShow = 1;
			}

			// This uses 20 levels per page: level 20 gives Ceiling(1.0) - 1 = page 0, and level 21
			// gives Ceiling(1.05) - 1 = page 1.
			snapper.startingPage = (int)Math.Ceiling(levelToShow / 20d) - 1;
			if (levelToSet != null) {
				snapper.startingPage = (int)Math.Ceiling(JKUtils.GetLevelParseNum(levelToSet).numLevel / 20d) - 1;
			}
		}
		else {
			snapper.startingPage = 0;
			noNeedToSelectPageWithCurrentLevel = false;
		}
		snapper.Init(pages.transform.childCount);
		levelToSet = null;

		InitPanel();

		// Resets the static loss counter so the next level starts from zero losses.
		LevelControllerCO2.levelWasLostTimes = 0;

		FadeIn(true);
	}

	void Start() {
		if (wasOpenedFromEditor) {
			if (MainFile.Instance.part == 2)
				SoundManager.Instance.PlayMusic(numRoom, true);
			wasOpenedFromEditor = false;
		}
		CloudController.Instance.SyncCloud();
		
		AdsController.Instance.LoadAd(AdsController.AdType.INTERSTICIAL);
		
		// A pending video ad pauses everything and clears its flag before showing, so it plays
		// once. The state becomes LEVEL_SELECTOR only in VideoAdDone, so the back button does
		// nothing while the ad runs.
		if (JKPlayerPrefs.Instance.GetBool(Constants.SHOULD_SHOW_VIDEO_IN_LEVELSELECTOR_KEY)) {
			JKUtils.SendAnalytic("Show video ad");
			PauseAll();
			JKPlayerPrefs.Instance.SetBool(Constants.SHOULD_SHOW_VIDEO_IN_LEVELSELECTOR_KEY, false);
			AdsController.Instance.ShowAd(AdsController.AdType.VIDEO, VideoAdDone);
		}
		else {
			GameManager.gameState = GameState.LEVEL_SELECTOR;
		}
	}

	private void VideoAdDone() {
		ResumeAll();
		
		GameManager.gameState = GameState.LEVEL_SELECTOR;
	}
	
	private void AddAdditionalPagesIfNeed() {
		string prefix = MainFile.Instance.prefixLevel + numRoom + "-";
		int levelsCount = 1;
		// Counts saved levels by probing the keys prefix1, prefix2 and onward until one is
		// missing. With keys 1 to 40 present, the probe of 41 fails and levelsCount ends at 40;
		// with none present it ends at 0.
		while (true) {
			if (!JKPlayerPrefs.Instance.HasKey(prefix + levelsCount)) {
				levelsCount -= 1;
				break;
			}
			
			levelsCount++;
		}

		// Adds one page per full group of LEVELS_ON_PAGE levels, using integer division, and names
		// them "1", "2" and so on, because FillPage parses these names. The sample is then
		// destroyed, so a room with fewer levels than one page gets no copy of it.
		for (int i = 0; i < levelsCount / Constants.LEVELS_ON_PAGE; i++) {
			GameObject page = Instantiate(pageSample, pages.transform);
			page.name = (i + 1).ToString();
			page.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, ethalonTransform.rect.width);
		}

		DestroyImmediate(pageSample);
	}

	private void FillPages() {
		for (int i = 0; i < pages.transform.childCount; i++) {
			Transform page = pages.transform.GetChild(i);
			FillPage(page);
		}

		//Если количество страниц равно единице то никакого скроллинга не надо
		if (pages.transform.childCount == 1) {
			snapper.canScroll = false;
			snapper.GetComponent<ScrollRect>().enabled = false;
			pagePointsCreator.gameObject.SetActive(false);
		}
	}

	private void InitButtons() {
		// Only the first button named comixButton is set up; any later one on another page is
		// hidden.
		bool comixButtonInited = false;
		for (int i = 0; i < pages.transform.childCount; i++) {
			Transform page = pages.transform.GetChild(i);
			for (int j = 0; j < page.childCount; j++) {
				Transform buttonTransform = page.GetChild(j);
				if (buttonTransform.name == "comixButton") {
					if (comixButtonInited) {
						buttonTransform.gameObject.SetActive(false);
					}
					else {
						InitComixButton(buttonTransform);
						comixButtonInited = true;
					}
				}
				else {
					LevelButtonController levelButton = buttonTransform.GetComponent<LevelButtonController>();
					levelButton.InitLevelButton();
				}
			}
		}

		ShakeOpenedLevels();
	}

	private void ShakeOpenedLevels() {
		if (openedLevels.Count > 0) {
			foreach (LevelButtonController levelButton in openedLevels) {
				// The resting position is saved before shaking, so Update can put the button back
				// when it stops the tween for scrolling.
				levelButton.initPosForLevel = levelButton.transform.localPosition;
				iTween.Stop(levelButton.gameObject);
				iTween.ShakePosition(levelButton.gameObject,
					iTween.Hash(
						"name", "shaking",
						"amount", new Vector3(0.026f, 0.026f, 1f),
						"isLocal", false,
						"time", 0.3f,
						"ignoretimescale", true,
						"looptype", iTween.LoopType.pingPong
					)
				);
			}
		}
	}

	private void InitComixButton(Transform pComixButton) {
		for (int i = 0; i < pComixButton.childCount; i++) {
			Transform roomImage = pComixButton.GetChild(i);
			// Copies the sprite of the child named after the room number onto the button, loading
			// the HD sprite first on high devices, then hides every child image.
			if (roomImage.name == numRoom.ToString()) {
				if (GameManager.highDevice)
					roomImage.GetComponent<HDSpriteHolder>().SetSprite();
				pComixButton.GetComponent<Image>().sprite = roomImage.GetComponent<Image>().sprite;
			}
			roomImage.gameObject.SetActive(false);
		}
	}

	//Заполнение страницы кнопками
	private void FillPage(Transform pPage) {
		//РеальныеXY кнопки
		float minX = pPage.GetChild(0).gameObject.GetComponent<RectTransform>().anchoredPosition.x;
		float minY = pPage.GetChild(0).gameObject.GetComponent<RectTransform>().anchoredPosition.y;
		
		//Первую кнопку оставляем
		pPage.GetChild(0).gameObject.name =
			(1 + Constants.LEVELS_ON_PAGE * (Convert.ToInt32(pPage.name) - 1)).ToString();
		
		//для кнопок в страницах
		float posX = minX;
		float posY = minY;
		// Lays out five buttons per row; column starts at 2 because the kept first button fills
		// column 1. After four clones column reaches 6, so it resets to 1 and posX to minX -
		// deltaX, and the next += deltaX brings it back to minX one row lower.
		int column = 2;
		for (int i = 1; i < Constants.LEVELS_ON_PAGE; i++) {
			posX += deltaX;
			
			GameObject clonedObject = Instantiate(pPage.GetChild(0).gameObject, pPage);
			clonedObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(posX, posY);
			// Names are absolute level numbers: on page 2 with 20 per page, the kept first button
			// becomes 21 and clone i = 1 becomes 22.
			clonedObject.name = 
				(i + 1 + Constants.LEVELS_ON_PAGE * (Convert.ToInt32(pPage.name) - 1)).ToString();
			column++;
			if (column > 5) {
				column = 1;
				posX = minX - deltaX;
				posY -= deltaY;
			}
		}
	}

	public void LevelPressed(string levelNum) {
		JKUtils.SendAnalytic("Play level from level selector", new Dictionary<string, object>{{"level", levelNum}});
		SoundManager.Instance.PlaySound("anyButtonsPressure");

		// The level is stored because FadeOut runs _StartLevel later through actionAfterFadeOut.
		levelForStart = levelNum;
		actionAfterFadeOut = _StartLevel;
		FadeOut(true);
	}

	private string levelForStart;
	private void _StartLevel() {
		Time.timeScale = 1f;

		// The level is loaded through the ad scene, which gets the level to load after the ad and
		// the ad type from these statics.
		InterstitialAdScene.levelToLoadAfterAd = levelForStart;
		InterstitialAdScene.adToShow = AdsController.AdType.INTERSTICIAL;
		SceneManager.LoadScene(Constants.AD_SCENE_NAME);
	}

	public void BackToTheRooms() {
		SoundManager.Instance.PlaySound("anyButtonsPressure");
		// Tells the room selector to show this room rather than the current level's room.
		RoomSelectorController.noNeedToSetToCurrentRoom = true;
		RoomSelectorController.roomWasOpened = numRoom;
		actionAfterFadeOut = _LoadSelectorRooms;
		FadeOut(true);
	}

	private void _LoadSelectorRooms() {
		Time.timeScale = 1f;
		if (MainFile.Instance.part == 2) {
			SoundManager.Instance.StopMusicAndPlayAfter(0);
		}

		SceneManager.LoadScene(MainFile.Instance.roomSelectorScene);
	}

	private bool buttonInactive = false;
	/// <summary>
	/// buttonInactive makes each change happen once. At the start of a drag or snap, buttons are
	/// disabled and shaking stops; when the snapper is still again, buttons are re-enabled and
	/// shaken again.
	/// </summary>
	void Update() {
		if (!buttonInactive) {
			if (snapper._dragging || !snapper.IsNotMoving()) {
				buttonInactive = true;
				SetButtonsActive(false);
				if (openedLevels.Count > 0) {
					foreach (LevelButtonController levelButton in openedLevels) {
						iTween.Stop(levelButton.gameObject);
						// Restores the position saved in ShakeOpenedLevels, because stopping the
						// tween leaves the button wherever it was.
						levelButton.transform.localPosition = levelButton.initPosForLevel;
					}
				}
			}
		}
		else if (snapper._dragging == false && snapper.IsNotMoving()) {
			buttonInactive = false;
			SetButtonsActive(true);
			ShakeOpenedLevels();
		}
	}

	private void SetButtonsActive(bool pActive) {
		for (int i = 0; i < pages.transform.childCount; i++) {
			Transform page = pages.transform.GetChild(i);
			for (int j = 0; j < page.childCount; j++) {
				Transform buttonTransform = page.GetChild(j);
				if (buttonTransform.name == "comixButton") {
					buttonTransform.gameObject.GetComponent<Button>().enabled = pActive;
				}
				else {
					LevelButtonController levelButton = buttonTransform.GetComponent<LevelButtonController>();
					// Locked level buttons are skipped both ways, so this never enables them.
					if (!levelButton.locked) {
						levelButton.button.enabled = pActive;
					}
				}
			}
		}
	}

	public void ComixPressedHandler() {
		SoundManager.Instance.PlaySound("anyButtonsPressure");
		// Buttons are disabled for the fade, so no other button can be pressed before the comix
		// scene loads.
		SetButtonsActive(false);
		
		
		actionAfterFadeOut = OpenComix;
		FadeOut(true);
		
	}

	private void OpenComix() {
		JKUtils.SendAnalytic("Show comix", new Dictionary<string, object>{{"comix", numRoom}});
		ComixController.openCurrentLevelAfterClose = false;
		SceneManager.LoadScene("comix_" + numRoom);
		GameManager.gameState = GameState.LEVEL_SELECTOR_COMIX;
	}

	#region for test

	/// <summary>
	/// Writes "500#3" to each saved level key of this room, stopping at the first missing key, then
	/// syncs, saves and rebuilds the buttons.
	/// </summary>
	public void DEBUG_CompleteAllLevels() {
		int i = 1;
		while (true) {
			string key = MainFile.Instance.prefixLevel + numRoom + "-" + i;
			if (!JKPlayerPrefs.Instance.HasKey(key))
				break;
			
			JKPlayerPrefs.Instance.SetString(key, "500#" + 3);
			i++;
		}
		CloudController.Instance.SyncCloud();
		JKPlayerPrefs.Instance.Save();
		InitButtons();
	}

	public void DEBUG_ShowInterstitial() {
		AdsController.Instance.ShowAd(AdsController.AdType.INTERSTICIAL, null);
	}

	public void DEBUG_ShowVideo() {
		AdsController.Instance.ShowAd(AdsController.AdType.VIDEO, null);
	}

	public void DEBUG_ShowRewarded() {
		AdsController.Instance.ShowAd(AdsController.AdType.REWARDED, null);
	}
	#endregion
	
	public override void AndroidBackButtonPressed() {
		// Back works only in the LEVEL_SELECTOR state, so it is ignored while the video ad runs or
		// the comix state is set.
		if (GameManager.gameState == GameState.LEVEL_SELECTOR) {
			BackToTheRooms();
		}
	}
}
