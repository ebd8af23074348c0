/*
 * Runs the room selection scene. Awake makes sure GameManager exists and loads sprites for the
 * device tier. It also shows one page per opened room plus a "comingSoon" page. It picks the
 * starting page from static flags that other scenes set before loading this one, then clears those
 * flags. Start and cloud-change notifications refresh the score and star totals and every visible
 * RoomButton. Update turns the buttons off while the pages scroll. Navigation handlers save a
 * fade-out action, and the next scene loads after the fade. The unlock flow goes from a message
 * box to the shop, and closing either one resumes the selector.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class RoomSelectorController : BasePanel
{
    /// <summary>
    /// Set when Awake finds that GameManager was not created yet; the next complete Awake plays
    /// menu music in part 2 and clears it.
    /// </summary>
    public static bool wasOpenedFromEditor = false;
    public static bool noNeedToSetToCurrentRoom = false;
    public static bool needToShiftToNextPage = false;
    public static bool shiftToVeryLastPage = false;

    /// <summary>
    /// The room that was last opened; it sets the starting page when noNeedToSetToCurrentRoom is
    /// set.
    /// </summary>
    public static int roomWasOpened = 0;

    public PagePointsCreator pagePointsCreator;
    public GameObject shopPrefab;

    public RoomButton[] buttons;
    public GameObject pages;
    public RectTransform ethalonTransform;
    public ScrollSnapRect snapper;

    public Text totalScores;
    public Text totalStars;

    public Sprite[] roomsForCOAndroid;
    public BaseBoxPanel messageBoxController;

    /// <summary>
    /// Set only after the GameManager check in Awake passes, and cleared in OnDestroy.
    /// </summary>
    public static RoomSelectorController Instance = null;

    private string totalScoreLabelText = string.Empty;
    private bool buttonInactive = false;

    private void Awake() 
    {

        // On a false result the rest of setup is skipped for this scene instance.
        if (!GameManager.IsGMCreatedAndCreateIfNotAndLoadScene(SceneManager.GetActiveScene().name))
        {
            wasOpenedFromEditor = true;
            return;
        }

        Instance = this;
        if (GameManager.highDevice)
        {
            AnimationsStorage.ClearPrefabsWithPrefixes(new string[] { "spritesHolderCommonLevels", Constants.WORLDS_PREFABS_PREFIX });
            AnimationsStorage.LoadSprites("spritesHolderMenu_HD", true);
        }
        else
        {
            AnimationsStorage.ClearPrefabsWithPrefixes(new string[] { "spritesHolderCommonLevels" });
        }
        JKUtils.CheckAllRoomsAndOpenNextsIfPreviousCompleted();
        Time.timeScale = 1;

        // The pages container is sized to the width of the reference transform.
        pages.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, ethalonTransform.rect.width);
        int pagesCount = 0;
        // Children are named by room number. For example, with openedRooms = 3 and children "1" to
        // "5" plus "comingSoon", pages 1 to 3 are shown, 4 and 5 are hidden, and pagesCount is 4.
        // "comingSoon" always counts as a page but is never toggled.
        for (int i = 0; i < pages.transform.childCount; i++)
        {
            if (pages.transform.GetChild(i).name != "comingSoon" && Convert.ToInt32(pages.transform.GetChild(i).name) <= MainFile.Instance.openedRooms)
            {
                pages.transform.GetChild(i).gameObject.SetActive(true);
                pagesCount++;
            }
            else if (pages.transform.GetChild(i).name != "comingSoon")
            {
                pages.transform.GetChild(i).gameObject.SetActive(false);
            }
            else if (pages.transform.GetChild(i).name == "comingSoon")
            {
                pagesCount++;
            }
        }


        pagePointsCreator.Fill(pagesCount);

        // Only on the first run is the first opened level stored as the current level.
        if (!JKPlayerPrefs.Instance.GetBool(Constants.IS_CURRENT_LEVEL_WAS_SET_KEY))
        {
            JKPlayerPrefs.Instance.SetBool(Constants.IS_CURRENT_LEVEL_WAS_SET_KEY, true);

            string firstOpenedLevel = JKUtils.FindFirstOpenedLevel();
            JKPlayerPrefs.Instance.SetString(Constants.CURRENT_LEVEL_KEY, firstOpenedLevel);
        }

        LevelParseNum currentLevel = JKUtils.GetLevelParseNum(JKPlayerPrefs.Instance.GetString(Constants.CURRENT_LEVEL_KEY));
        // Pages start at 0 and rooms at 1, so room 4 starts on page 3.
        snapper.startingPage = currentLevel.numRoom - 1;

        // When returning from a room, that room's page takes the place of the current level's
        // page.
        if (noNeedToSetToCurrentRoom)
        {
            snapper.startingPage = roomWasOpened - 1;
        }

        // The rating prompt is scheduled on the third game launch, only if it was not shown before
        // and no page slide is pending.
        if (!needToShiftToNextPage &&
            JKPlayerPrefs.Instance.GetInt(Constants.TIMES_GAME_STARTED_KEY) == 3 &&
            !JKPlayerPrefs.Instance.GetBool("SYS_DEBUG_ER39_KEY_") &&
            GameManager.Instance.isDeviceCanShowNativeRating)
        {
            Invoke("RatingMe", 1);
        }

 

        // The view starts one page before the current room and slides forward after a delay. For
        // example, room 4 starts on page 2 and moves to page 3. With shiftToVeryLastPage and
        // pagesCount 4, it starts on page 2 and slides to page 3, the last page.
        if (needToShiftToNextPage)
        {
            snapper.startingPage = currentLevel.numRoom - 2;

            if (shiftToVeryLastPage)
            {
                snapper.startingPage = pagesCount - 2;
            }
            Invoke("ShiftToNextPage", Constants.DELAY_BEFORE_NEXT_ROOM_SLIDE);
        }

        // The one-shot flags are cleared so the next load uses the default page.
        noNeedToSetToCurrentRoom = false;
        needToShiftToNextPage = false;
        shiftToVeryLastPage = false;
        // Init must come after startingPage has its final value.
        snapper.Init(pagesCount);
        InitPanel();

        if (wasOpenedFromEditor)
        {
            if (MainFile.Instance.part == 2)
            {
                SoundManager.Instance.PlayMusic(0, true);
            }
            wasOpenedFromEditor = false;
        }
        if (JKPlayerPrefs.Instance.GetBool("SYSTEM_ERASE_FUNCTION_CRITICAL_3")) 
        {
            GameManager.Instance.ManageUnlockingAllWorlds();
        }

        // The callback is removed in OnDestroy.
        NotificationCenter.getI.addCallback(Constants.ICLOUD_CHANGED_NOTIFY, UpdateRoomSelector);

        FadeIn(true);
        AdsController.Instance.LoadAd(AdsController.AdType.VIDEO);

        GameManager.gameState = GameState.ROOM_SELECTOR;
        LevelControllerCO2.levelWasLostTimes = 0;

        ReplaceIosPicsWithAndroidPics();
    }

    private void Start()
    {
        // The label's text is kept once, so each refresh adds the total to the prefix rather than
        // to the last total shown.
        totalScoreLabelText = totalScores.text;
        UpdateRoomSelector();
    }

    private void ReplaceIosPicsWithAndroidPics()
    {
        if (MainFile.Instance.nameGame == "CO1_Android")
        {
            foreach (RoomButton roomButton in buttons)
            {
                HDSpriteHolder spriteHolder = roomButton.roomOpened.GetComponent<HDSpriteHolder>();
                // The sprite is chosen by room number minus one, so roomsForCOAndroid needs an
                // entry for each button.
                spriteHolder.sr.sprite = roomsForCOAndroid[Convert.ToInt32(roomButton.name) - 1];
                spriteHolder.spriteName = spriteHolder.sr.sprite.name;
            }
        }
    }

    private void ShiftToNextPage()
    {
        snapper.NextScreen();
    }


    public void UpdateRoomSelector(object sender = null)
    {
        totalScores.text = totalScoreLabelText + JKUtils.GetTotalScores();
        if (MainFile.Instance.part == 2)
        {
            int total = JKUtils.GetTotalStars();
            int collected = JKUtils.GetTotalCollectedStars();
            totalStars.text = collected.ToString() + "/" + total.ToString();
            totalStars.color = Color.white;
            if (total == collected)
            {
                totalStars.color = Constants.FULL_STAR_COLOR;
            }
           
        }

        foreach (RoomButton roomButton in buttons)
        {
            // Buttons on hidden pages are skipped.
            if (roomButton.gameObject.activeSelf)
            {
                roomButton.UpdateButton();
            }
        }
    }

    public void OpenRoom(string pRoom)
    {
        string key = "Open room";
        Dictionary<string, object> analyticParams = new Dictionary<string, object>();
        analyticParams.Add("room", Convert.ToInt32(pRoom));
        JKUtils.SendAnalytic(key, analyticParams);

        SoundClickButton();
        // The room number is stored in a static field before the fade, so the level selector scene
        // can read it after it loads.
        LevelSelectorController.numRoom = Convert.ToInt32(pRoom);
        actionAfterFadeOut = delegate
        {
            LoadLevelSelector();
        };
        FadeOut(true);

    }


    private void LoadLevelSelector()
    {
        if (MainFile.Instance.part == 2)
        {
            // The room number is passed to StopMusicAndPlayAfter.
            SoundManager.Instance.StopMusicAndPlayAfter(LevelSelectorController.numRoom);
        }
        SceneManager.LoadScene(MainFile.Instance.levelSelectorScene);
    }

    public void BackToMainMenuPressed()
    {
        SoundClickButton();
        actionAfterFadeOut = delegate
        {
            LoadMainMenu();
        };
        FadeOut(true);
    }

    public void OtherVersionButtonHandler()
    {
        JKUtils.SendAnalytic("Other version button pressed: " + MainFile.Instance.nameGame);
        SoundClickButton();
        Application.OpenURL(MainFile.Instance.otherPartLink);
    }


    private void LoadMainMenu()
    {
        SceneManager.LoadScene(MainFile.Instance.mainMenuScene);
    }

    public void DEBUG_OpenAllWorld()
    {
        GameManager.Instance.UnlockAllWorldsHandler();
    }

    public void DEBUG_OpenAllWorldsMessage()
    {
        OpenAllWorldsMessage();
    }

    public void OpenAllWorldsMessage()
    {
        JKUtils.SendAnalytic("Open all world message");
        SoundClickButton();
        // The selector is paused; ResumeRoomSelector and YesAboutUnlockAllWorlds are passed to the
        // message box as callbacks.
        PauseAll();
        BaseBoxPanel messageBox = Instantiate(middleMessageBoxPrefab).GetComponent<BaseBoxPanel>();
        messageBox.InitBox(LocalizationController.Instance.GetLocalizedString("_loc_sureYouWantUnlockWorldsPart"), default(LocalizationItem), null, ResumeRoomSelector, YesAboutUnlockAllWorlds);
        // With this state the Android back button does nothing until the selector resumes.
        GameManager.gameState = GameState.ROOM_SELECTOR_OPEN_ALL_WORLD_MESSAGE;
    }

    private void YesAboutUnlockAllWorlds()
    {
        BaseBoxPanel shopPanel = Instantiate(shopPrefab).GetComponent<BaseBoxPanel>();
        // Closing the shop resumes the selector through ResumeRoomSelector.
        shopPanel.InitBox(default(LocalizationItem), default(LocalizationItem), null, ResumeRoomSelector);
        shopPanel.GetComponent<ShopController>().Init();
        GameManager.gameState = GameState.ROOM_SELECTOR_SHOP;
    }

    private void ResumeRoomSelector()
    {
        ResumeAll();
        GameManager.gameState = GameState.ROOM_SELECTOR;
    }

    private void SetButtonsActive(bool pActive)
    {
        foreach (RoomButton roomButton in buttons)
        {
            roomButton.button.enabled = pActive;
        }
    }

    /// <summary>
    /// Called by name through Invoke from Awake.
    /// </summary>
    public void RatingMe()
    {
        PauseAll();
        messageBoxController = Instantiate(middleMessageBoxPrefab).GetComponent<BaseBoxPanel>();
        messageBoxController.InitBox(LocalizationController.Instance.GetLocalizedString("_loc_pleaseRateForHelmetsPart1"), LocalizationController.Instance.GetLocalizedString("_loc_thanksForPlaying"), RatingPopUp, null, null, true, true, true);
        GameManager.gameState = GameState.ROOM_RATEME_FIRST_POPUP;

        // The stored counter is raised by 3 only the first time, because the flag checked here is
        // set right after.
        if (!JKPlayerPrefs.Instance.GetBool("SYS_DEBUG_ER39_KEY_"))
        {
            JKPlayerPrefs.Instance.SetBool("SYS_DEBUG_ER391_KEY_", true);
            JKPlayerPrefs.Instance.SetInt("SYSTEM_SG_ERASE_FUNCTIONs", JKPlayerPrefs.Instance.GetInt("SYSTEM_SG_ERASE_FUNCTIONs") + 3);
        }
        JKPlayerPrefs.Instance.SetBool("SYS_DEBUG_ER39_KEY_", true);
        CloudController.Instance.HandleCloudHelmetsSync(true);
    }

    private void RatingPopUp()
    {
        JKUtils.SendAnalytic("Rating me message");

        // The box is destroyed here before the native rating popup is shown.
        Destroy(messageBoxController.gameObject);
        ResumeAll();
        GameManager.gameState = GameState.ROOM_SELECTOR;
        JNIController.ShowRatingIosPopup();
    }

    private void Update()
    {
        // buttonInactive keeps SetButtonsActive from running every frame: buttons turn off once
        // when dragging or motion starts and back on once when the pages come to rest.
        if (!buttonInactive)
        {
            if (snapper._dragging || !snapper.IsNotMoving())
            {
                buttonInactive = true;
                SetButtonsActive(false);
            }
        }

        if (buttonInactive && !snapper._dragging && snapper.IsNotMoving())
        {
            buttonInactive = false;
            SetButtonsActive(true);
        }
    }

    public override void AndroidBackButtonPressed()
    {
        // The back button acts only when no popup or shop is open.
        if (GameManager.gameState == GameState.ROOM_SELECTOR)
        {
            BackToMainMenuPressed();
        }
    }

    private void OnDestroy()
    {
        Instance = null;
        NotificationCenter.getI.removeCallback(Constants.ICLOUD_CHANGED_NOTIFY, UpdateRoomSelector);
    }
}
