/*
 * Drives the main menu screen. Awake frees gameplay sprites, decides whether the other-version
 * button shows, fades in, starts music and requests a rewarded ad. Handlers either open a modal
 * box (shop, options, erase notice, quit question) after PauseAll, with a close callback that
 * resumes and sets GameManager.gameState back to MAIN_MENU, or put a scene loader in
 * actionAfterFadeOut and call FadeOut. gameState records which box is open, and
 * AndroidBackButtonPressed only acts in MAIN_MENU. A global time-counter notification refreshes
 * the rewarded and remove-ads buttons until OnDestroy unregisters it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenuController : BasePanel
{

    /// <summary>
    /// Set only when Awake runs full setup and cleared in OnDestroy, so it is null while no set-up
    /// menu exists.
    /// </summary>
    public static MainMenuController Instance = null;

    /// <summary>
    /// True when Awake returned early because the GameManager check returned false; a full Awake
    /// sets it back to false.
    /// </summary>
    public static bool wasOpenedFromEditor = false;
    /// <summary>
    /// FadeIn receives false for the first menu of the session and true on every later return.
    /// </summary>
    public static bool wasStartedAlready = false;

    public GameObject optionsPrefab;
    public GameObject shopPrefab;

    public Image subTitle;

    public RewardedVideoButton rewardedVideoButtonController;
    public GameObject removeAdsButton;

    public SpriteRenderer backgroundSR;

    public Text debugConsole;

    public GameObject otherVersionButton;

    /// <summary>
    /// Hidden debug unlock: more than 30 enabler presses set debugFlag1, opening the shop then sets
    /// debugFlag2, opening options then sets debugFlag3, and one more enabler press turns
    /// Constants.DEBUG on. Opening the shop again with debugFlag2 set, or options with debugFlag3
    /// set, clears the flags.
    /// </summary>
    private int debugEnablerPressCounter = 0;
    private bool debugFlag1, debugFlag2, debugFlag3;

 

    void Awake()
    {
        //Test if game wasn't openned from editor
        if (!GameManager.IsGMCreatedAndCreateIfNotAndLoadScene(SceneManager.GetActiveScene().name))
        {
            wasOpenedFromEditor = true;
            return;
        }

        Instance = this;
        // Resets the time scale to 1 so scaled timers in the menu run at normal speed.
        Time.timeScale = 1;

        InitPanel();

        // Default scene change when FadeOut runs; PlayButtonPressed and GarderobButtonPressed may
        // replace it.
        actionAfterFadeOut = LoadRoomSelector;

        //Clear memory from gameplay sprites
        if (GameManager.highDevice)
        {
            AnimationsStorage.ClearPrefabsWithPrefixes(new string[] { "spritesHolderCommonLevels", Constants.WORLDS_PREFABS_PREFIX });
            AnimationsStorage.LoadSprites("spritesHolderMenu_HD", true);
        }
        else
        {
            AnimationsStorage.ClearPrefabsWithPrefixes(new string[] { "spritesHolderCommonLevels" });
        }

        if (subTitle != null)
        {
            subTitle.sprite = LocalizationController.Instance.GetSpriteForSubTitle();
        }

        UpdateCounterHandler();

        // Shown only if it was never pressed, the rewarded button shows no timer, and the game has
        // started at least three times (a count of 2 is not enough).
        if (!JKPlayerPrefs.Instance.GetBool(Constants.OTHER_VERSION_BUTTON_WAS_PRESSED_KEY) &&
            rewardedVideoButtonController.noTimerOnButton &&
            JKPlayerPrefs.Instance.GetInt(Constants.TIMES_GAME_STARTED_KEY) > 2)
        {
            otherVersionButton.SetActive(true);
            // Loops a small ping-pong shake, named so iTween can address this tween.
            iTween.ShakePosition(otherVersionButton, iTween.Hash("name", "shakingOtherVersionButton",
                                                          "amount", new Vector3(0.026f, 0.026f, 1f),
                                                          "isLocal", false,
                                                          "time", 0.3f, "ignoretimescale", true,
                                                          "looptype", iTween.LoopType.pingPong));
        }
        else
        {
            otherVersionButton.SetActive(false);
        }
        // Debug mode always hides it, overriding the branch above.
        if (Constants.DEBUG)
            otherVersionButton.SetActive(false);

        FadeIn(wasStartedAlready);

        SoundManager.Instance.PlayMusic(0, true);

        wasStartedAlready = true;
        wasOpenedFromEditor = false;


        // Requests a rewarded ad load up front; RewardedVideoHandler later shows it.
        AdsController.Instance.LoadAd(AdsController.AdType.REWARDED);
        // OnDestroy removes this same callback.
        NotificationCenter.getI.addCallback(Constants.UPDATE_GLOBAL_TIME_COUNTER_NOTIFY, UpdateCounterHandler);

        GameManager.gameState = GameState.MAIN_MENU;
    }

    /// <summary>
    /// Refreshes the rewarded-ad button and shows remove-ads only while MainFile.withAd is true and
    /// the pref key read here is unset. The optional sender lets it serve both as a notification
    /// callback and as a direct call from Awake. In debug mode it also writes a summary of progress
    /// prefs to debugConsole.
    /// </summary>
    void UpdateCounterHandler(object sender = null)
    {
        rewardedVideoButtonController.UpdateButton();
        removeAdsButton.SetActive(!JKPlayerPrefs.Instance.GetBool("SYSTEM_ERASE_FUNCTION_INTEL_41") && MainFile.Instance.withAd);

        if (Constants.DEBUG && debugConsole != null)
        {
            debugConsole.text = string.Empty;
            debugConsole.text = "First play: " + (JKPlayerPrefs.Instance.GetBool(Constants.FIRST_PRESS_PLAY_BUTTON) ? "yes" : "no") + "; " +
                                "Rate me: " + (JKPlayerPrefs.Instance.GetBool("SYS_DEBUG_ER39_KEY_") ? "yes" : "no") + "; " +
                                "Free helmet: " + (JKPlayerPrefs.Instance.GetBool(Constants.GOT_FREE_NOTIFY_HELMET) ? "yes" : "no") + "; " +
                                "Time stars: " + JKPlayerPrefs.Instance.GetInt(Constants.TOTAL_TIME_STARS_KEY) + "; " +
                                "Animal stars: " + JKPlayerPrefs.Instance.GetInt(Constants.TOTAL_ANIMAL_STARS_KEY) + "; " +
                                "Saved oranges: " + JKPlayerPrefs.Instance.GetInt(Constants.SAVED_ORANGES_KEY) + "; ";
        }
    }

   

    public void ClearCloudProgress()
    {
        JNIController.ResetCloudProgress();
    }

    public void ClearOldCloudProgress()
    {
        JNIController.ResetOldCloudProgress();
    }

    /// <summary>
    /// Erases progress and re-creates the initial saves before the notice appears; the menu stays
    /// paused until CloseEraseMessageBox calls ResumeAll.
    /// </summary>
    public void ResetProgress()
    {
        SoundClickButton();
        JKPlayerPrefs.Instance.EraseProgress();
        GameManager.Instance.InitialSaves();

        PauseAll();

        Debug.Log("Open erase box");
        GameObject messageBox = Instantiate(middleMessageBoxPrefab);

        messageBox.GetComponent<BaseBoxPanel>().InitBox(new LocalizationItem("Erased"), default(LocalizationItem), CloseEraseMessageBox);
    }

    void CloseEraseMessageBox()
    {
        Debug.Log("Close erase box");
        ResumeAll();
    }

    public void DEBUG_CloudMessage()
    {
        CloudController.Instance.ShowCloudPopUp(true);
    }

    public void DEBUG_Make1Helmet()
    {
        // Writes 0 and initialHelmets - 1 (2 when initialHelmets is 3) into two pref keys, then
        // runs the cloud helmet sync with true.
        JKPlayerPrefs.Instance.SetInt("SYSTEM_SG_ERASE_FUNCTIONs", 0);
        JKPlayerPrefs.Instance.SetInt("SYSTEM_S_ERASE_FUNCTION", MainFile.Instance.initialHelmets - 1);
        CloudController.Instance.HandleCloudHelmetsSync(true);
    }

    public void DEBUG_SetDebugNotifycations()
    {
        GameManager.Instance.SetLocalNotifycations(true);
    }

    public void DEBUG_ResetAchieves()
    {
    }

    /// <summary>
    /// Before debugFlag3 a press only counts, and from the 31st press on it turns the background
    /// black and sets debugFlag1. With debugFlag3 set, it tints the background red and turns
    /// Constants.DEBUG on.
    /// </summary>
    public void DebugEnablerButtonHandler()
    {
        if (!debugFlag3)
        {
            debugEnablerPressCounter++;

            if (debugEnablerPressCounter > 30)
            {
                backgroundSR.color = Color.black;
                debugFlag1 = true;
            }
        }
        else
        {
            Debug.Log("Debug enabled");
            backgroundSR.color = Color.red;
            Constants.DEBUG = true;
        }
    }


    public void PlayButtonPressed()
    {
        JKUtils.SendAnalytic("Play button pressed");

        SoundClickButton();

        // Only the first Play press in part 2 goes to the intro comic; the flag is set and saved
        // right away, so later presses go to the room selector.
        if (!JKPlayerPrefs.Instance.GetBool(Constants.FIRST_PRESS_PLAY_BUTTON) && MainFile.Instance.part == 2)
        {
            actionAfterFadeOut = LoadFirstTimeComix;
        }

        JKPlayerPrefs.Instance.SetBool(Constants.FIRST_PRESS_PLAY_BUTTON, true);

        RoomSelectorController.noNeedToSetToCurrentRoom = false;
        RoomSelectorController.needToShiftToNextPage = false;

        // Saved before fading so the first-press flag is stored before the scene changes.
        JKPlayerPrefs.Instance.Save();

        FadeOut(true);
    }

    void LoadRoomSelector()
    {
        Time.timeScale = 1;
        SceneManager.LoadScene(MainFile.Instance.roomSelectorScene);
    }

    void LoadFirstTimeComix()
    {
        // Stops the menu music and passes a callback that starts track 1.
        SoundManager.Instance.StopMusic(delegate () { SoundManager.Instance.PlayMusic(1, true); });

        ComixController.openCurrentLevelAfterClose = true;
        GameManager.gameState = GameState.MAIN_MENU_COMIX;
        Time.timeScale = 1;
        SceneManager.LoadScene("comix_1");
    }

    public void PressOtherPartButtonHandler()
    {
        JKUtils.SendAnalytic("Other version button pressed: " + MainFile.Instance.nameGame);
        SoundClickButton();
        // Recording the press keeps the other-version button hidden on later menu loads, through
        // the check in Awake.
        JKPlayerPrefs.Instance.SetBool(Constants.OTHER_VERSION_BUTTON_WAS_PRESSED_KEY, true);
        JKPlayerPrefs.Instance.Save();
        Application.OpenURL(MainFile.Instance.otherPartLink);
    }

    public void ShowLeaderBoardHandler()
    {
        JKUtils.SendAnalytic("Show leaderboards");
        SoundClickButton();
        JKGameServices.Instance.ShowLeaderBoard();
    }

    public void ShowAchievementsHandler()
    {
        JKUtils.SendAnalytic("Show achievements");
        SoundClickButton();
        JKGameServices.Instance.ShowAchievements();
    }

    public void MoreGamesHandler()
    {
        JKUtils.SendAnalytic("More games button");
        SoundClickButton();
        Application.OpenURL(MainFile.Instance.moreGamesLink);
    }

    public void ShopButtonPressed()
    {
        JKUtils.SendAnalytic("Open shop from main menu");
        SoundClickButton();

        // Shop and options follow one pattern: pause, instantiate, InitBox with a close callback,
        // then set gameState so the back button sees a box as open.
        PauseAll();

        BaseBoxPanel messageBoxPanel = Instantiate(shopPrefab).GetComponent<BaseBoxPanel>();
        messageBoxPanel.InitBox(default(LocalizationItem), default(LocalizationItem), null, CloseShop, null, true, true, false);
        messageBoxPanel.GetComponent<ShopController>().Init();

        GameManager.gameState = GameState.MAIN_MENU_SHOP;

        // Second step of the debug unlock sequence described at the debug fields.
        if (debugFlag2)
        {
            debugFlag1 = false;
            debugFlag2 = false;
        }
        if (debugFlag1)
            debugFlag2 = true;
    }

    void CloseShop()
    {
        ResumeAll();
        rewardedVideoButtonController.UpdateButton();
        GameManager.gameState = GameState.MAIN_MENU;
    }

    //GARDEROB
    public void GarderobButtonPressed()
    {
        JKUtils.SendAnalytic("Open garderob");
        SoundClickButton();

        actionAfterFadeOut = LoadGarderob;
        FadeOut(true);
    }

    void LoadGarderob()
    {
        SceneManager.LoadScene(MainFile.Instance.garderobScene);
    }

    public void OptionsHandler()
    {
        JKUtils.SendAnalytic("Open options");
        SoundClickButton();

        PauseAll();

        BaseBoxPanel messageBoxPanel = Instantiate(optionsPrefab).GetComponent<BaseBoxPanel>();
        messageBoxPanel.InitBox(default(LocalizationItem), default(LocalizationItem), null, CloseOptions, null, true, true, false);
        messageBoxPanel.GetComponent<OptionsBox>().Init();

        GameManager.gameState = GameState.MAIN_MENU_OPTIONS;

        // Third step of the debug unlock sequence; opening options again with debugFlag3 set
        // starts it over.
        if (debugFlag3)
        {
            debugFlag1 = false;
            debugFlag2 = false;
            debugFlag3 = false;
        }
        if (debugFlag1 && debugFlag2)
            debugFlag3 = true;

    }

    void CloseOptions()
    {
        ResumeAll();
        GameManager.gameState = GameState.MAIN_MENU;
    }

    /// <summary>
    /// True only while OpenFacebookPage runs; OnApplicationPause reads it to tell whether leaving
    /// the app followed the Facebook link.
    /// </summary>
    private bool isOpeningFacebookPage = false;

    public void RewardedVideoHandler()
    {

        // Returns at once, with no sound or analytics, when this pref key is set.
        if (JKPlayerPrefs.Instance.GetBool("SYSTEM_ERASE_FUNCTION_VERSION_2"))
            return;

        JKUtils.SendAnalytic("Rewarded ad button pressed");
        SoundClickButton();

        PauseAll();
        // The button goes into its loading state, and ShowAd gets CloseMessageBombGiven as its
        // callback, which resumes the menu and restarts music 0.
        rewardedVideoButtonController.SetNonActiveWithLoadingIndicator();

        GameManager.gameState = GameState.AD_SHOWING;
        AdsController.Instance.ShowAd(AdsController.AdType.REWARDED, CloseMessageBombGiven);
    }

    public void ShowMessageThatPlayerGotOneHelmet()
    {
        GameObject messageBox = Instantiate(smallMessageBoxPrefab);
        LocalizationItem messageText = LocalizationController.Instance.GetLocalizedString("_loc_youGotOneHelmet");

        // Closing reuses CloseMessageBombGiven, so this box ends like the ad: resume, music 0,
        // MAIN_MENU.
        messageBox.GetComponent<BaseBoxPanel>().InitBox(messageText, default(LocalizationItem), CloseMessageBombGiven);

        GameManager.gameState = GameState.MAIN_MENU_MESSAGE_GET_HELMET_AFTER_REWARDED_AD;
    }

    void CloseMessageBombGiven()
    {
        Debug.Log("Closed rewarded video");
        ResumeAll();
        SoundManager.Instance.PlayMusic(0, true);
        GameManager.gameState = GameState.MAIN_MENU;
    }

    public void FacebookHandler()
    {
        JKUtils.SendAnalytic("Facebook");
        SoundClickButton();
        JKPlayerPrefs.Instance.SetBool(Constants.FACEBOOK_PRESSED_KEY, true);
        AchievementsController.Instance.CheckAchievements();
        // Stopping by name first keeps only one OpenFacebookPage running when the button is tapped
        // twice.
        StopCoroutine("OpenFacebookPage");
        StartCoroutine("OpenFacebookPage");
        CloudController.Instance.SyncCloud();

        JKPlayerPrefs.Instance.Save();
    }

    /// <summary>
    /// Tries the Facebook app link on iOS and Android, waits one second, and opens the web page
    /// unless OnApplicationPause reported that the app went to the background meanwhile. Other
    /// platforms open no app link, so the web page always opens after the wait.
    /// </summary>
    IEnumerator OpenFacebookPage()
    {
        isOpeningFacebookPage = true;

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Application.OpenURL("fb://profile/100000000001");
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            Application.OpenURL("fb://page/100000000001");
        }

        yield return new WaitForSeconds(1f);

        if (!leftApp)
        {
            Application.OpenURL("http://www.facebook.com/100000000001");
        }

        // Both flags are reset so the next tap starts clean.
        leftApp = false;
        isOpeningFacebookPage = false;

    }

    public void RemoveAdsHandler()
    {
        // ShopController.isBuying blocks a second request while one is pending; it is set before
        // BuyProductID is called.
        if (ShopController.isBuying)
            return;

        SoundClickButton();

        ShopController.isBuying = true;
        Purchaser.purchaserObject.BuyProductID(Purchaser.kProductAdsRemoving);
    }

    public void ShowMultfilmHandler()
    {
        JKUtils.SendAnalytic("TV Button mein menu pressed");
        SoundClickButton();
        Application.OpenURL("https://youtu.be/exampleClip");
    }


    private bool leftApp = false;

    /// <summary>
    /// Pausing counts as leaving the app only while the Facebook coroutine is waiting.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus && isOpeningFacebookPage)
            leftApp = true;
    }

    public override void AndroidBackButtonPressed()
    {
        // Acts only in plain MAIN_MENU, so back presses while a box is open are ignored here;
        // switching to the quit-question state keeps a second press from stacking another box.
        if (GameManager.gameState == GameState.MAIN_MENU)
        {
            SoundClickButton();

            GameObject messageBox = Instantiate(smallMessageBoxPrefab);
            LocalizationItem messageText = LocalizationController.Instance.GetLocalizedString("_loc_quitGameAndroidQuestion");

            messageBox.GetComponent<BaseBoxPanel>().InitBox(messageText, default(LocalizationItem), YesQuitGame, NoQuitGame, null, true, true, false);

            GameManager.gameState = GameState.MAIN_MENU_MESSAGE_QUIT_GAME;
        }
    }

    void YesQuitGame()
    {
        JKUtils.SendAnalytic("Quit game (android)");
        Application.Quit();
    }

    void NoQuitGame()
    {
        // Restoring MAIN_MENU lets the back button open the question again.
        GameManager.gameState = GameState.MAIN_MENU;
    }


    void OnDestroy()
    {
        Instance = null;
        // Unregistering keeps the notification center from calling into a destroyed menu.
        NotificationCenter.getI.removeCallback(Constants.UPDATE_GLOBAL_TIME_COUNTER_NOTIFY, UpdateCounterHandler);
    }
}
