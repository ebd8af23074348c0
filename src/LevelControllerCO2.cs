/*
 * Runs one level scene from load to exit. Awake makes sure the game manager exists, picks the
 * sprite and sound sets for the room, and records the level as current in player prefs; Start then
 * prepares the rulers, the coin animal, the repeating checks and the pooled pyl objects. Play is
 * driven by levelState and bigDropState: SetNextDrop moves the next queued drop to the top of the
 * screen, DealWithDrops (run from Update only while levelState is DROPS) drags it with the pointer
 * and releases it when its trigger allows, and running out of drops hands control to the cloud.
 * Most exits set actionAfterFadeOut and call FadeOut, so the scene loads only after the fade, and
 * each popup box sets GameManager.gameState so the back button knows the context. Static fields
 * carry state across scene reloads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelControllerCO2 : BasePanel
{
    /// <summary>
    /// Set true only when Awake finds no game manager and returns early; Start clears it again on a
    /// normal run.
    /// </summary>
    public static bool wasOpenedFromEditor = false;
    /// <summary>
    /// Passed to FindAndProcessStar in Start; Awake resets it to 0.5 and doubles it to 1 on screens
    /// narrower than Constants.LOW_DEVICE_FRONTIER.
    /// </summary>
    public float radiusOfStar = 0.5f;
    public Sprite[] spr;
    /// <summary>
    /// Static, so it survives the reload after a loss. OrangeIsDead raises it only while the level
    /// is still OPENED; a count above 2 triggers the helmet tutorial or helmet message, and win,
    /// reset and the helmet tutorial set it back to 0.
    /// </summary>
    public static int levelWasLostTimes;
    /// <summary>
    /// ResetLevel sets wasReset just before the scene reloads; the next Awake copies it into
    /// wasLevelReset and clears it, so it affects exactly one load. Start clears
    /// wasResetInWinscreen.
    /// </summary>
    public static bool wasReset, wasResetInWinscreen;
    /// <summary>
    /// Compared with the saved best score and with levelUIController.starLimit1 when the level is
    /// won; _CheatNextLevel forces it to 500.
    /// </summary>
    public int scorelevel = 999;
    /// <summary>
    /// Assigned in Awake only after the game manager check passes, so it stays unchanged on the
    /// aborted first load.
    /// </summary>
    public static LevelControllerCO2 Instance = null;
    public BigDropState bigDropState;
    public LevelState levelState;

    /// <summary>
    /// Used twice: as the looping ambient clip played in Start and as the group key for the random
    /// one-shot ambient sounds.
    /// </summary>
    public string ambientLevelName;
    public AudioClipData ambientAudioClipData;
    /// <summary>
    /// Holds the last grouped ambient sound picked, so the same clip is not started twice in a row.
    /// </summary>
    public string lastAmbientSound;

    [Space(15, order = 0)]
    [Header("Prefabs", order = 1)]
    public GameObject pauseBoxPrefab;
    public BaseBoxPanel pauseBoxController;
    /// <summary>
    /// Handed to WearOrange when the customized orange is dressed in PrepareCustomizedOrange.
    /// </summary>
    public GameObject[] polygonObjects;
    public GameObject winScreenPrefab;
    public BaseBoxPanel winScreenController;
    public BaseBoxPanel messageBoxController;
    public GameObject messageBoxAboutZeroHelmetsPrefab;
    public BaseBoxPanel messageBoxAboutZeroHelmetsController;
    public GameObject help1Prefab;
    public GameObject help2Prefab;
    public GameObject help3Prefab;
    public GameObject helpHelmetsPrefab;
    public BaseBoxPanel help1Controller;
    public BaseBoxPanel help2Controller;
    public BaseBoxPanel help3Controller;
    public BaseBoxPanel helpHelmetsController;
    [Space(15, order = 0)]
    [Header("Other GO", order = 1)]
    public List<BaseActor> bigDrops;
    /// <summary>
    /// Queue of drops still to be played, consumed from the last index down to index 0 through
    /// nextDropPoint.
    /// </summary>
    public JKSmallDrop[] smallDrops;
    /// <summary>
    /// Bodies watched by CheckBodyForDeadY and IsAllObjectsSleeping; an entry is set to null once
    /// it has fallen below Constants.DEAD_Y, and both methods skip null entries.
    /// </summary>
    public Rigidbody2D[] dynamicBodies;
    public JKAnimationWithCoin animalWithCoinMC;
    public bool needToShowSlowCoinAnimation;
    public LineLimitController lineLimitController;
    public LevelUIController levelUIController;
    public JKCloud cloud;
    public int zRayCastLines;
    /// <summary>
    /// Added to the Constants.SAVED_ORANGES_KEY total each time the level is won.
    /// </summary>
    public int orangeCount;
    public JKRulerLine ruler1;
    public JKRulerLine ruler2;
    public GameObject fpsCounterPrefab;
    public GameObject levelStarEffectPrefab;
    public GameObject levelStarEffectWinScreenPrefab;
    public GameObject backgroundObj;
    RatingPanelController ratingPanelController;
    /// <summary>
    /// Pool filled with 23 instances in Start for part 2 only; CreatePyl hands out the first entry
    /// and removes it from the list.
    /// </summary>
    public List<PylController> pylControllers = new List<PylController>();
    /// <summary>
    /// Ruler scale captured in Awake; DrawRulers divides it by each drop's scaleDeltaRuleLine, so
    /// the rulers never compound earlier scaling.
    /// </summary>
    Vector3 oldRulerScale;

    /// <summary>
    /// The drop currently jumping, waiting or being dragged; set by SetNextDrop to the big drop
    /// whose numDrop matches the small drop's num.
    /// </summary>
    BaseActor currentBigDropController;
    BigDropAdditionalProps bigDropAdditionalProps;
    JKDropTrigger dropTriggerController;
    JKDropBlinker blinkerController;
    /// <summary>
    /// Full-size scale of the current drop, saved before it is shrunk to small-drop size, used as
    /// the target of the elastic tween and restored when the jump ends or is cut short.
    /// </summary>
    Vector3 oldBigDropSize;
    /// <summary>
    /// Index of the next small drop to play; -1 means the queue is empty and SetNextDrop ends the
    /// drop phase.
    /// </summary>
    int nextDropPoint;

    /// <summary>
    /// Interpolation factor for the glide toward the finger before the first drag move; reset to 0
    /// on tap and raised by Time.deltaTime every dragged frame, so the drop reaches the finger
    /// after about one second, when the value passes 1.
    /// </summary>
    float positionBetweenMouseAndCurrentDrop;
    /// <summary>
    /// One-shot ambient faders still alive; finished ones are pruned in CheckAndPlayNewAmbientSound
    /// and all are faded out in StopAllAmbientSounds.
    /// </summary>
    List<AudioSourceFader> ambientSoundsArray = new List<AudioSourceFader>();

    public bool orangeIsDead;
    public bool helmetUsed;

    /// <summary>
    /// Layers that the ruler raycasts can hit: dynamic, static and bombStatic.
    /// </summary>
    LayerMask rayCastGuidersLayer;
    public bool starCollected;
    public bool timeStarCollected;
    public bool levelWithTutorial;
    public static bool returnInGameToShowThanksForRating;
    public bool hasHighScore;
    public JKOrange customizedOrange;

    public string roomNum;
    AudioClipData laughAudioData;

    /// <summary>
    /// levelWon and levelLost make LevelWon and LevelLose run once; levelWinning is true between
    /// LevelWon and _ActualWinLevel, the window in which a tap finishes the win early.
    /// </summary>
    public bool levelWon, levelWinning, levelLost;

    List<SoundPreloader> soundPreloaders = new List<SoundPreloader>();

    public GameObject pylPrefab;

    /// <summary>
    /// Copy of the static wasReset for this load; StartLevel and ShowCoin use it to skip tutorials
    /// on a replay.
    /// </summary>
    bool wasLevelReset;

    /// <summary>
    /// Set by ResetLevel so that pausing and tap-to-win are ignored while the reset fade runs.
    /// </summary>
    bool isResetting;
    /// <summary>
    /// Room number folded into 1..5 for rooms above 5, used for HD world sprites and the world
    /// sound preloader.
    /// </summary>
    int worldNumFive;

    /// <summary>
    /// Drag state for DealWithDrops: the previous pointer position, whether the first delta has
    /// been taken, the last delta, and whether the drop has snapped to the finger yet.
    /// </summary>
    Vector2 oldMousePosition;
    bool oldMousePositionInited;
    Vector2 oldDelta;
    bool firstMoveDone;

    private void Awake()
    {
        // Cleared on every level load, before the early return below, so a stale request from an
        // earlier scene does not carry over.
        returnInGameToShowThanksForRating = false;

        string currentLevel = SceneManager.GetActiveScene().name;

        Dictionary<string, object> analytic = new Dictionary<string, object>();
        analytic.Add("level", currentLevel);
        JKUtils.SendAnalytic("Level started", analytic);



        // The static flag must be copied before it is cleared; clearing first would make every
        // load look like a fresh start and show tutorials again after a reset.
        wasLevelReset = wasReset;

        wasReset = false;

        // When the game manager has to be created it also reloads this scene, so this instance
        // stops here without setting Instance or touching any level state.
        if (!GameManager.IsGMCreatedAndCreateIfNotAndLoadScene(currentLevel))
        {
            Debug.Log("Game manager was not created, create and reload level");          
            wasOpenedFromEditor = true;
            return;
        }

        Instance = this;

        Debug.Log("start level");
        // Forces normal time in case the scene was entered with time scaled down; every
        // scene-loading method below does the same before loading.
        Time.timeScale = 1f;
        InitPanel();
        FadeIn(true);
        radiusOfStar = 0.5f;
        if (Screen.width < Constants.LOW_DEVICE_FRONTIER)
        {
            radiusOfStar = 1f;
        }
        SoundManager.Instance.FlushCache();
        // Starts at the last index, so with 4 small drops the order played is indices 3, 2, 1, 0,
        // and after that the index -1 ends the drop phase.
        nextDropPoint = smallDrops.Length - 1;

        // Holds input back: Update skips DealWithDrops, and UseHelmet and PauseLevel return early,
        // until StartLevelAfterTutorial switches to DROPS.
        levelState = LevelState.PAUSE_BEFORE_START;
        oldRulerScale = ruler1.transform.localScale;

        if (Constants.DEBUG)
        {
            Instantiate(fpsCounterPrefab);
        }

        // Builds the bit mask by OR-ing one bit per layer index returned by LayerMask.NameToLayer.
        rayCastGuidersLayer = 1 << LayerMask.NameToLayer("dynamic") | 1 << LayerMask.NameToLayer("static") | 1 << LayerMask.NameToLayer("bombStatic");

        // Sprites loading...
       
            roomNum = JKUtils.GetLevelParseNum(currentLevel).numRoom.ToString();
            // roomNum keeps the string form for PlayMusic calls later, and numRoom is shared with
            // the level selector through a static field.
            int numRoom = Convert.ToInt32(roomNum);
            LevelSelectorController.numRoom = numRoom;
            if (GameManager.highDevice && MainFile.Instance.part == 2)
            {
                // spritesHolderMenu_HD are loaded on start
                AnimationsStorage.ClearPrefabsWithPrefixes(new string[] { "spritesHolderMenu" });
            }

            // levels
            worldNumFive = numRoom > 5 ? numRoom - 5 : numRoom;
            if (GameManager.highDevice && MainFile.Instance.part == 2)
            {
                numRoom = worldNumFive;
                
                // The world sprite set is loaded only when it is not already in memory; otherwise
                // any world prefabs from other rooms are cleared first and this room's HD set is
                // loaded.
                if (!AnimationsStorage.IsSpritesPrefabAlreadyLoaded(Constants.WORLDS_PREFABS_PREFIX + numRoom + "_HD"))
                {
                    // for all other worlds, load full sprites
                    AnimationsStorage.ClearPrefabsWithPrefixes(new string[] { Constants.WORLDS_PREFABS_PREFIX });
                    AnimationsStorage.LoadSprites(Constants.WORLDS_PREFABS_PREFIX + numRoom + "_HD", false);
                }
            }

            // The common level sprites are loaded in both HD and SD builds, choosing the set by
            // GameManager.highDevice.
            AnimationsStorage.LoadSprites(GameManager.highDevice ?  "spritesHolderCommonLevels_HD" : "spritesHolderCommonLevels_SD", true);
        

        // Sprites loading... end
        // Player Prefs
        JKPlayerPrefs.Instance.SetString(Constants.CURRENT_LEVEL_KEY, currentLevel);
        JKPlayerPrefs.Instance.SetBool(Constants.IS_CURRENT_LEVEL_WAS_SET_KEY, true);
        JKPlayerPrefs.Instance.Save();
        // end

        PreloadSounds();
    }

    // Use this for initialization
    void Start()
    {
        // Both rulers start paused and only appear while a drop is dragged, via DrawRulers.
        ruler1.Init();
        ruler2.Init();
        ruler1.Pause(true);
        ruler2.Pause(true);
        
        // When several objects carry the tag, one is chosen at random and only that one is
        // prepared to hold the star; with none, animalWithCoinMC keeps its inspector value.
        GameObject[] animalsWithCoins = GameObject.FindGameObjectsWithTag("animalWithCoin");
        if (animalsWithCoins.Length > 0)
        {
            animalWithCoinMC = animalsWithCoins[UnityEngine.Random.Range(0, animalsWithCoins.Length)].GetComponent<JKAnimationWithCoin>();
            animalWithCoinMC.FindAndProcessStar(radiusOfStar);
        }

        // The fall check runs every second from 1 s on; the ambient check runs every 4.6 s from 7
        // s on and itself plays a sound only half of the time.
        InvokeRepeating("CheckBodyForDeadY", 1f, 1f);
        InvokeRepeating("CheckAndPlayNewAmbientSound", 7f, 4.6f);
        // The garderob orange is used only in part 2, when the player enabled it in prefs and the
        // level has a customizable orange assigned.
        if (MainFile.Instance.part == 2 && JKPlayerPrefs.Instance.GetBool(Constants.USE_GARDEROB_ORANGE_IN_LEVELS_KEY) && customizedOrange != null)
        {
            PrepareCustomizedOrange();
        }
        SoundManager.Instance.PlayMusic(Convert.ToInt32(roomNum), true);

        wasOpenedFromEditor = false;

        // Starts the looping ambient track; the returned handle is what every exit path passes to
        // StopSound.
        ambientAudioClipData = SoundManager.Instance.PlaySound(ambientLevelName, true, true, false);

        wasResetInWinscreen = false;

        // The background is scaled up slightly and its resting position saved so ShakeBackground
        // can return it there before each shake.
        if (backgroundObj != null)
        {
            backgroundObj.transform.localScale *= 1.038f;
            oldBackPosition = backgroundObj.transform.position;
            BackgroundXFix();
        }

        GameManager.gameState = GameState.LEVEL;

        if (MainFile.Instance.part == 2)
        {
            // Pyl objects are created up front, 23 of them, so CreatePyl only has to start one
            // during play.
            for (int i = 0; i < 23; ++i)
            {
                PylController pylcontroller;
                pylcontroller = Instantiate(pylPrefab).GetComponent<PylController>();
                pylcontroller.InitPyl();
                pylControllers.Add(pylcontroller);
            }
        }

        // Lose, reset and next level all go through the ad scene, so the interstitial is requested
        // as soon as the level starts.
        AdsController.Instance.LoadAd(AdsController.AdType.INTERSTICIAL);
    }

    void BackgroundXFix()
    {
        // Only in part 1 on screens wider than 2:1, for example 2400x1080 gives 2.22; the
        // background then gets a fixed x scale and y position.
        if ((float)Screen.width / 
            Screen.height > 2f &&
            MainFile.Instance.part == 1)
        {
            Vector2 newScale = backgroundObj.transform.localScale;
            newScale.x = 0.00475f;
            backgroundObj.transform.localScale = newScale;
            newScale = backgroundObj.transform.position;
            newScale.y = -0.39f;
            backgroundObj.transform.position = newScale;
            // The saved shake position is updated too, otherwise the next shake would snap the
            // background back to its old y.
            oldBackPosition = backgroundObj.transform.position;
        }
    }

    void PreloadSounds()
    {
        // Logs managed heap size before and after loading, to measure what the preloaded sounds
        // cost.
        Debug.Log("memory before preload sounds " + GC.GetTotalMemory(false));
        // The base preloader for the part is always loaded; part 2 adds the preloader for the
        // world, so part 2 room 7 also loads sounds/CO2/_soundsPreloader_2.
        soundPreloaders.Add(Resources.Load<GameObject>("sounds/CO" + MainFile.Instance.part + "/_soundsPreloader_0").GetComponent<SoundPreloader>());
        if (MainFile.Instance.part == 2)
        {
            soundPreloaders.Add(Resources.Load<GameObject>("sounds/CO" + MainFile.Instance.part + "/_soundsPreloader_" + worldNumFive).GetComponent<SoundPreloader>());
        }
        foreach(var soundPreloader in soundPreloaders)
        {
            soundPreloader.LoadSounds();
        }
        Debug.Log("memory after preload sounds " + GC.GetTotalMemory(false));
    }

    void UnloadSounds()
    {
        // Releases what PreloadSounds loaded; called when leaving for the room selector, the comix
        // or the level selector.
        foreach (var soundPreloader in soundPreloaders)
        {
            soundPreloader.UnloadSounds();
        }
    }

    public void CreatePyl(Vector2 _position)
    {
        // With an empty pool, for example in part 1 where Start never fills it, the call does
        // nothing.
        if (pylControllers.Count == 0)
        {
            return;
        }

        // Takes the first pooled pyl, starts it at the given position and removes it from the
        // list, so each pyl is handed out at most once.
        PylController pylController = pylControllers[0];
        pylController.StartPyl(_position);
        pylControllers.Remove(pylController);
    }

    void CheckAndPlayNewAmbientSound()
    {
        // initial chance
        if (UnityEngine.Random.Range(0, 2) != 1)
        {
            return;
        }
        // cloud checks, waiting, going and done
        if (cloud.cloudGoes || cloud.cloudDone)
        {
            return;
        }
        // get new ambient sound
        string newAmbientSound = SoundManager.Instance.soundHolder.GetGroupedSound(ambientLevelName);
        if (newAmbientSound != lastAmbientSound)
        {
            lastAmbientSound = newAmbientSound;
            ambientSoundsArray.Add(SoundManager.Instance.PlaySound(newAmbientSound, false, false, true).audioSourceFader);
        }


        // remove empty from array
        for (int i = 0; i < ambientSoundsArray.Count; i++)
        {
            // A fader counts as finished once its source is not looping and has stopped playing;
            // looping sources are kept until StopAllAmbientSounds.
            if (ambientSoundsArray[i] != null && 
                ambientSoundsArray[i].audioSource.loop == false && 
                ambientSoundsArray[i].audioSource.isPlaying == false)
            {
                ambientSoundsArray[i] = null;
            }
        }
        while (ambientSoundsArray.Remove(null)) { };
    }

    void StopAllAmbientSounds()
    {
        for (int i = 0; i < ambientSoundsArray.Count; i++)
        {
            // Only entries with a clip are faded and cleared; entries without a clip stay in the
            // list.
            if (ambientSoundsArray[i] != null && ambientSoundsArray[i].audioSource.clip != null)
            {
                ambientSoundsArray[i].FadeOutSound();
                ambientSoundsArray[i] = null;
            }
        }
        while (ambientSoundsArray.Remove(null)) { };
    }

    public void StartLevel()
    {
        // The first tutorial is shown only on a fresh load, not after a reset; otherwise the
        // helmet tutorial is shown once, after more than two losses, since the key is written
        // before it is shown; in every other case play starts at once.
        if (levelWithTutorial && !wasLevelReset)
        {
            PauseAll();
            help1Controller = Instantiate(help1Prefab).GetComponent<BaseBoxPanel>();
            if (MainFile.Instance.part == 2)
            {
                help1Controller.InitBox(default(LocalizationItem),
                    default(LocalizationItem),
                    null,
                    null,
                    CloseHelp1);
            }
            else
            {
                help1Controller.InitBox(default(LocalizationItem),
                    default(LocalizationItem),
                    null,
                    null,
                    CloseHelp1);
            }
            GameManager.gameState = GameState.LEVEL_TUTORIAL_1;

        }
        else if (!JKPlayerPrefs.Instance.HasKey(Constants.TUTOR_ABOUT_HELMETS_WAS_SHOWED_KEY) && 
            levelWasLostTimes > 2)
        {
            JKPlayerPrefs.Instance.SetBool(Constants.TUTOR_ABOUT_HELMETS_WAS_SHOWED_KEY, true);
            ShowHelmetsTutorial();
        }
        else
        {
            StartLevelAfterTutorial();
        }
    }

    public void ShowHelmetsTutorialDebug()
    {
        // Shows the same helmet box as ShowHelmetsTutorial but leaves the loss count alone and
        // does not start the level on close.
        PauseAll();
        helpHelmetsController = Instantiate(helpHelmetsPrefab).GetComponent<BaseBoxPanel>();
        helpHelmetsController.InitBox(default(LocalizationItem),
                default(LocalizationItem),
                CloseHelmetsTutorialDebug,
                null,
                null,
                true,
                true);
        GameManager.gameState = GameState.LEVEL_TUTORIAL_HELMETS;
    }

    void CloseHelmetsTutorialDebug()
    {
        Destroy(helpHelmetsController.gameObject);
        ResumeAll();
        GameManager.gameState = GameState.LEVEL;
    }

    public void ShowHelmetsTutorial()
    {
        PauseAll();
        helpHelmetsController = Instantiate(helpHelmetsPrefab).GetComponent<BaseBoxPanel>();
        helpHelmetsController.InitBox(default(LocalizationItem),
                default(LocalizationItem),
                CloseHelmetsTutorial,
                null,
                null,
                true,
                true);
        // The loss count is cleared together with the tutorial, so the later helmet message in
        // OrangeIsDead needs three new losses.
        levelWasLostTimes = 0;
        GameManager.gameState = GameState.LEVEL_TUTORIAL_HELMETS;
    }

    void CloseHelmetsTutorial()
    {
        Destroy(helpHelmetsController.gameObject);
        ResumeAll();
        StartLevelAfterTutorial();
    }

    public void StartLevelAfterTutorial()
    {
        // Both tutorial paths end here; switching to DROPS lets Update run DealWithDrops, and
        // SetNextDrop launches the first drop.
        GameManager.gameState = GameState.LEVEL;
        levelState = LevelState.DROPS;
        SetNextDrop();
        levelUIController.canUpdateStar = true;
        levelUIController.canUpdateScore = true;
        levelUIController.EnableAllButtons(true);
        if(MainFile.Instance.part == 2)
        {
            levelUIController.EffectForStar();
        }
    }

    void CloseHelp1()
    {
        // In part 2 the first box's objects are destroyed directly and a second help box follows,
        // whose callbacks either resume play through CloseHelp2 or close the first box through
        // CloseAllHelps; in part 1 the first box closes and play starts.
        if(MainFile.Instance.part == 2)
        {
            for (int i = 0; i < help1Controller.gameObjects.Length; ++i)
            {
                Destroy(help1Controller.gameObjects[i]);
            }
            help2Controller = Instantiate(help2Prefab).GetComponent<BaseBoxPanel>();
            help2Controller.InitBox(default(LocalizationItem),
                default(LocalizationItem),
                CloseHelp2,
                null,
                CloseAllHelps, 
                true, 
                true,
                false,
                null,
                false,
                false,
                null);
            GameManager.gameState = GameState.LEVEL_TUTORIAL_2;
        }
        else
        {
            help1Controller.CloseBox();
            ResumeAll();
            StartLevelAfterTutorial();
        }
    }

    void CloseAllHelps()
    {
        help1Controller.CloseBox();
    }

    void CloseHelp2()
    {
        ResumeAll();
        StartLevelAfterTutorial();
    }

    public void ShowHelpAboutCoin()
    {
        PauseAll();
        help3Controller = Instantiate(help3Prefab).GetComponent<BaseBoxPanel>();
        help3Controller.InitBox(default(LocalizationItem),
            default(LocalizationItem),
            CloseCoinTutorial,
            null,
            null,
            true, 
            true);
        GameManager.gameState = GameState.LEVEL_TUTORIAL_STAR;
    }


    void CloseCoinTutorial()
    {
        ResumeAll();
        // The key is written so that after a reset ShowCoin no longer shows this help. The coin
        // appears 0.6 s after the box closes, a delay measured in scaled time.
        JKPlayerPrefs.Instance.SetBool(Constants.WAS_SHOWED_TUTOR_ABOUT_STAR_KEY, true);
        Invoke("_ShowCoin", 0.6f);
        GameManager.gameState = GameState.LEVEL;
    }

    public void ShowCoin()
    {
        // No coin is offered once a helmet has been spent or the orange has died.
        if (helmetUsed || orangeIsDead)
        {
            return;
        }

        // Reduces to levelWithTutorial and (not reset or help not yet shown): a tutorial level
        // loaded fresh always shows the help first, while a replay after a reset shows it only if
        // the key was never written.
        if (levelWithTutorial && ((wasLevelReset && !JKPlayerPrefs.Instance.GetBool(Constants.WAS_SHOWED_TUTOR_ABOUT_STAR_KEY)) || !wasLevelReset))
        {
            ShowHelpAboutCoin();
        }
        else
        {
            _ShowCoin();
        }
    }

    void _ShowCoin()
    {
        animalWithCoinMC.ShowCoinAnimation(levelWithTutorial);
    }

    void CheckBodyForDeadY()
    {
        // Each body below Constants.DEAD_Y is handled once: an actor gets LowerDeadlyY, anything
        // else is destroyed, and the slot is set to null so later passes and IsAllObjectsSleeping
        // skip it.
        for (int i = 0; i < dynamicBodies.Length; i++)
        {
            if (dynamicBodies[i] != null)
            {
                if (dynamicBodies[i].transform.position.y < Constants.DEAD_Y)
                {
                    BaseActor actor = dynamicBodies[i].GetComponent<BaseActor>();
                    if (actor != null)
                    {
                        actor.LowerDeadlyY();
                    }
                    else
                    {
                        Destroy(dynamicBodies[i].gameObject);
                    }
                    dynamicBodies[i] = null;
                }
            }
        }
    }

    Vector3 oldBackPosition;
    public void ShakeBackground()
    {
        if (backgroundObj != null)
        {
            // The background is put back to its saved position before every shake, so overlapping
            // shakes cannot leave it drifted; the shake moves it by up to 0.052 units on x and y
            // for 0.4 s.
            backgroundObj.transform.position = oldBackPosition;
            iTween.ShakePosition(backgroundObj.gameObject, new Vector3(0.052f, 0.052f, 0f), 0.4f);
        }
    }

    void SetNextDrop()
    {
        // A non-negative index means a drop is left to play; -1 ends the drop phase in the else
        // branch.
        if (nextDropPoint > -1)
        {
            bigDropState = BigDropState.NEXT_SMALL_DROP_JUMPING;

            // select a small drop
            JKSmallDrop smallDrop = smallDrops[nextDropPoint];

            // select coresponded big drop
            foreach (BaseActor bigDrop in bigDrops)
            {
                // The first big drop whose numDrop equals the small drop's num is taken; null
                // entries are skipped.
                if (bigDrop != null &&
                    bigDrop.numDrop == smallDrop.num)
                {
                    currentBigDropController = bigDrop;
                    bigDropAdditionalProps = currentBigDropController.GetComponent<BigDropAdditionalProps>();
                    break;
                }
            }
            // big drop is ready to jump (and comes off story line)
            oldBigDropSize = currentBigDropController.transform.localScale;
            // The big drop starts at the small drop's place and size; the 0.002 factor converts
            // the small drop's rect scale into the big drop's world scale.
            currentBigDropController.transform.localScale = smallDrop.rectTransform.localScale * 0.002f;
            currentBigDropController.transform.position = smallDrop.transform.position;

            //small drop go wait for the destruction
            Destroy(smallDrop.gameObject);

            // big drop jumps to the top center
            iTween.MoveTo(currentBigDropController.gameObject,
                iTween.Hash(
                    "name", "SmallDropCenterTween",
                    "position", levelUIController.pointForSmallDrop.position,
                    "time", 1f,
                    "easetype", iTween.EaseType.easeOutCubic));

            iTween.ScaleTo(currentBigDropController.gameObject,
                iTween.Hash(
                    "name", "SmallDropCenterTween",
                    "scale", oldBigDropSize * 0.85f,
                    "time", 1f,
                    "easetype", iTween.EaseType.linear));

            iTween.ScaleTo(currentBigDropController.gameObject,
                iTween.Hash(
                    "name", "SmallDropCenterTween",
                    "scale", oldBigDropSize,
                    "delay", 0.71f,
                    "time", 0.7f,
                    "oncompletetarget", gameObject,
                    "oncomplete", "EndOfJumpSmallDropToCenterScreen",
                    "easetype", iTween.EaseType.easeOutElastic));

            // The trigger component decides, through canBeDropped, whether the drop may be
            // released where it is held.
            dropTriggerController = currentBigDropController.gameObject.AddComponent<JKDropTrigger>();

            nextDropPoint--;
        }
        else
        {
            // With no drops left the cloud starts, the line limit hides, and NO_MORE_DROPS stops
            // DealWithDrops; score and star updates freeze.
            cloud.CloudIsWaiting();
            lineLimitController.Disappear();
            levelState = LevelState.NO_MORE_DROPS;
            levelUIController.canUpdateScore = false;
            levelUIController.canUpdateStar = false;
        }
    }


    /// <summary>
    /// Runs either when the elastic tween completes or early when the player taps during the jump;
    /// in the tap case DealWithDrops overwrites the state set here with BIG_DROP_TAPPED right
    /// after.
    /// </summary>
    void EndOfJumpSmallDropToCenterScreen()
    {
        iTween.Stop(currentBigDropController.gameObject);
        // Fix scaling for the orange bug, when it can jump with bad tune
        currentBigDropController.transform.localScale = oldBigDropSize;

        blinkerController = currentBigDropController.GetComponent<JKDropBlinker>();
        blinkerController.InitBlinker();

        dropTriggerController.CheckTrigger();
        blinkerController.Blink();

        bigDropState = BigDropState.DROP_READY_AND_WAITING;
    }

    public void OrangeIsDead()
    {
        // Guards against repeated death reports, so the loss count rises at most once per attempt.
        if (orangeIsDead)
        {
            return;
        }

        orangeIsDead = true;
        if (JKUtils.GetLevelFromPrefs(SceneManager.GetActiveScene().name).state == LevelSaveState.OPENED)
        {
            // Increase levels because of the lost - to show the tutorial for the helmet if need.
            // Will be reset if level is won
            levelWasLostTimes += 1;
        }
        // Cancels the delayed win scheduled by LevelWon, so a death during the win window turns
        // the level into a loss.
        CancelInvoke("_ActualWinLevel");
        NotificationCenter.getI.postNotification("CRY_ANIMATION_NOTIFY", gameObject);

        // The helmet message is shown after more than two losses only when the
        // SYSTEM_ERASE_FUNCTION int is 0, the VERSION_2 flag is not set and the helmet tutorial
        // was already shown; the count is cleared so it can come up again after three more losses.
        if (levelWasLostTimes > 2 &&
            JKPlayerPrefs.Instance.GetInt("SYSTEM_ERASE_FUNCTION") == 0 &&
            !JKPlayerPrefs.Instance.GetBool("SYSTEM_ERASE_FUNCTION_VERSION_2") &&
            JKPlayerPrefs.Instance.HasKey(Constants.TUTOR_ABOUT_HELMETS_WAS_SHOWED_KEY))
        {
            // restore level was lost times for each level separately
            if (JKUtils.GetLevelFromPrefs(SceneManager.GetActiveScene().name).state == LevelSaveState.OPENED)
            {
                levelWasLostTimes = 0;
                ShowMessageAboutWherePlayerCangetMoreHelmets();
            }
        }
    }

    public void LevelLose()
    {
        // Runs once; the actual reload waits for the fade through actionAfterFadeOut.
        if (levelLost)
        {
            return;
        }
        levelLost = true;

        levelUIController.ShiftOutGamePanel(false);
        actionAfterFadeOut = _ActualLose;
        FadeOut(true);
        StopAllAmbientSounds();
        NotificationCenter.getI.postNotification(Constants.STOP_LOOPED_SOUND_NOTIFY, this);
        SoundManager.Instance.StopSound(ambientAudioClipData);
    }

    void _ActualLose()
    {
        Dictionary<string, object> analytic = new Dictionary<string, object>();
        analytic.Add("level", SceneManager.GetActiveScene().name);
        JKUtils.SendAnalytic("Level lost", analytic);

        Time.timeScale = 1f;
        // A loss reloads the same level, going through the ad scene first.
        InterstitialAdScene.levelToLoadAfterAd = SceneManager.GetActiveScene().name;
        InterstitialAdScene.adToShow = AdsController.AdType.INTERSTICIAL;
        SceneManager.LoadScene(Constants.AD_SCENE_NAME);
    }

    public bool IsAllObjectsSleeping()
    {
        // Null entries, the fallen bodies, are skipped, so an empty or fully cleared array counts
        // as sleeping.
        for (int i = 0; i < dynamicBodies.Length; i++)
        {
            if (dynamicBodies[i] != null && !dynamicBodies[i].IsSleeping())
            {
                return false;
            }
        }
        return true;
    }

    public void CloudEndsWaiting()
    {
        NotificationCenter.getI.postNotification("SCARE_ANIMATION_NOTIFY", gameObject);
    }

    public void CloudStoppedAndNoMoreKaka()
    {
        // A win is reported only while the orange is alive.
        if (orangeIsDead)
        {
            return;
        }
        NotificationCenter.getI.postNotification("JOY_ANIMATION_NOTIFY", gameObject);
        LevelWon();
    }

    public void LevelWon()
    {
        // Runs once and never after the orange has died.
        if (levelWon || orangeIsDead)
        {
            return;
        }
        levelWon = true;
        levelWinning = true;

        // Automatic winning part
        Invoke("_ActualWinLevel", 5.5f);
        // Automatic winning part - end

        StopAllAmbientSounds();
        NotificationCenter.getI.postNotification(Constants.STOP_LOOPED_SOUND_NOTIFY, this);
        if (MainFile.Instance.part == 2)
        {
            SoundManager.Instance.StopMusic();
        }
        SoundManager.Instance.StopSound(ambientAudioClipData);

        // The pause button is disabled because PauseLevel would otherwise interrupt the win
        // sequence.
        levelUIController.pauseButton.enabled = false;

        int maxLaughSound = 2;
        if (MainFile.Instance.part == 2)
        {
            maxLaughSound = 3;
            // Range with int arguments excludes the maximum, so this picks orange_laugh1,
            // orange_laugh2 or orange_laugh3; the handle is kept so _ActualWinLevel can stop the
            // laugh.
            laughAudioData = SoundManager.Instance.PlaySound("orange_laugh" + UnityEngine.Random.Range(1, maxLaughSound + 1));
        }
    }

    public void _CheatNextLevel()
    {
        NotificationCenter.getI.postNotification(Constants.STOP_LOOPED_SOUND_NOTIFY, this);
        if (MainFile.Instance.part == 2)
        {
            SoundManager.Instance.StopMusic();
        }
        SoundManager.Instance.StopSound(ambientAudioClipData);
        // Sets a fixed score and finishes the win at once, skipping the LevelWon delay.
        scorelevel = 500;
        _ActualWinLevel();
    }


    public void _ActualWinLevel()
    {
        levelUIController.ShiftOutGamePanel(false);

        SoundManager.Instance.StopSound(laughAudioData);

        levelWinning = false;
        levelWasLostTimes = 0;
        string currentLevelName = SceneManager.GetActiveScene().name;


        // The time star is earned when the score exceeds starLimit1: with starLimit1 at 600, a
        // score of 601 earns it and 600 does not.
        if (levelUIController.starLimit1 + 1 <= scorelevel)
        {
            timeStarCollected = true;
        }


        // One star for finishing, plus one for the animal star and one for the time star; with the
        // animal star only, starsCount is 2 and the state becomes STAR_2.
        int starsCount = 1;

        if (starCollected)
        {
            starsCount += 1;
            JKPlayerPrefs.Instance.IncreaseValue(Constants.TOTAL_ANIMAL_STARS_KEY, 1);
        }

        if (timeStarCollected)
        {
            starsCount += 1;
            JKPlayerPrefs.Instance.IncreaseValue(Constants.TOTAL_TIME_STARS_KEY, 1);
        }

        LevelSaveState newState = LevelSaveState.STAR_1;
        if (starsCount == 2)
        {
            newState = LevelSaveState.STAR_2;
        }
        else if (starsCount == 3)
        {
            newState = LevelSaveState.STAR_3;
        }

        // The previous save must be read before it is overwritten below; prevState is what tells a
        // first-time room completion apart from a replay.
        LevelFromSave prevProgress = JKUtils.GetLevelFromPrefs(currentLevelName);
        LevelSaveState prevState = prevProgress.state;

        int newScore = prevProgress.score;
        // The saved score only ever rises: 400 saved and 350 now keeps 400, while 450 now stores
        // 450 and sets hasHighScore.
        if (prevProgress.score < scorelevel)
        {
            hasHighScore = true;
            newScore = scorelevel;
        }

        // Relies on the enum order, so a replay with fewer stars keeps the better state already
        // saved.
        if (newState <= prevProgress.state)
        {
            newState = prevProgress.state;
        }

        // A helmet win overrides everything, even a better earlier result: the state becomes
        // HELMET and the score 0, or 500 in part 1, matching the score text set in YesUseHalmet.
        if (helmetUsed)
        {
            newScore = 0;
            newState = LevelSaveState.HELMET;
            JKPlayerPrefs.Instance.IncreaseValue("SYSTEM_S_ERASE_FUNCTION", 1);
            if (MainFile.Instance.part == 1)
            {
                newScore = 500;
            }
        }

        JKPlayerPrefs.Instance.IncreaseValue(Constants.SAVED_ORANGES_KEY, orangeCount);

        // Stored as score, then #, then the integer value of the state, for example a score of 730
        // and a state value of N give "730#N".
        JKPlayerPrefs.Instance.SetString(currentLevelName, "" + newScore + "#" + (int)newState);


        LevelParseNum levelParse = JKUtils.GetLevelParseNum(currentLevelName);



        JKUtils.KeepSomeLevelsOpened(levelParse.numRoom);

        Dictionary<string, object> analytic = new Dictionary<string, object>();
        analytic.Add("level", currentLevelName);
        analytic.Add("score", newScore);
        analytic.Add("state", newState.ToString());
        JKUtils.SendAnalytic("Level won", analytic);

        string nextLevelName = JKUtils.GetNextByCountLevelNameInRoom(currentLevelName);

        // A room counts as completed once its state is past OPENED_WITHOUT_HELMET.
        bool roomCompleted = JKUtils.GetRoomState(levelParse.numRoom) > RoomState.OPENED_WITHOUT_HELMET;
        if (roomCompleted) Debug.Log("Room is completed. State: " + JKUtils.GetRoomState(levelParse.numRoom));
        bool nextComixExists = false;
        bool nextLevelExists = false;
        bool shiftToNextPageOfRoomSelector = false;
        bool shiftToVeryLastPageOfRoomSelector = false;
        // Chooses where the win screen leads: the comix when the room was completed for the first
        // time by this win or when the last level of a completed room was won, the next level when
        // one exists otherwise, and neither when the room is not yet complete.
        if (nextLevelName != null)
        {
            if (roomCompleted && prevState == LevelSaveState.OPENED)
            {
                Debug.Log("Has next level, but room was completed only now - make comixbutton enabled");
                nextComixExists = true;

                JKPlayerPrefs.Instance.SetBool(Constants.SHOULD_SHOW_VIDEO_IN_LEVELSELECTOR_KEY, true);
            }
            else
            {
                Debug.Log("Has next level, but room wasn't completed - make next level button enabled");
                nextLevelExists = true;
                JKPlayerPrefs.Instance.SetString(Constants.CURRENT_LEVEL_KEY, nextLevelName);
            }
        }
        else if (roomCompleted)
        {
            Debug.Log("No next level, but room was completed - make next comix button enabled");
            nextComixExists = true;
            JKPlayerPrefs.Instance.SetBool(Constants.SHOULD_SHOW_VIDEO_IN_LEVELSELECTOR_KEY, true);
        }
        else
        {
            Debug.Log("No next level, but room wasn't completed - make next comix button disabled, no next level button either");
            nextComixExists = false;
        }

        if (nextComixExists)
        {
            JKUtils.CheckAllRoomsAndOpenNextsIfPreviousCompleted();

            // CO2
            // Player can be in the previous rooms, increment 1 to get next room name
            string nextLevelNameFromNextRoom = MainFile.Instance.prefixLevel + (levelParse.numRoom + 1) + "-1";

            if (JKPlayerPrefs.Instance.HasKey(nextLevelNameFromNextRoom))
            {
                JKPlayerPrefs.Instance.SetString(Constants.CURRENT_LEVEL_KEY, nextLevelNameFromNextRoom);
                // if next comix doesn't exist, then shift to next page of room selector and allow player not to go to the next comix?
                if (!JKPlayerPrefs.Instance.HasKey("comix_" + JKUtils.GetLevelParseNum(nextLevelNameFromNextRoom).numRoom))
                {
                    Debug.Log("If comix enabled, disable it, check if there is not any comix scene for the next level, just open room selector and shift to next room after next level button pressing");
                    shiftToNextPageOfRoomSelector = true;
                    nextComixExists = false;
                    nextLevelExists = true;
                }
            }
            else
            {
                // completed very last level in the game, just show buttons and make comix button enabled
                Debug.Log("Completed very last level in the game, make no comix, shift and next level button active");
                // When no next room exists, the current level stays current and the room selector
                // opens on its very last page.
                JKPlayerPrefs.Instance.SetString(Constants.CURRENT_LEVEL_KEY, currentLevelName);
                shiftToNextPageOfRoomSelector = true;
                nextComixExists = false;
                nextLevelExists = true;
                shiftToVeryLastPageOfRoomSelector = true;
            }
        }
        else if (MainFile.Instance.part == 1 && !nextLevelExists)
        {
            Debug.Log("CO1 completed last level in the room, but there is still opened levels, open level selector and set to page with these levels");
            BackToLevelSelectorAndSetToOpenedLevelsPage();

            return;
        }

        if (MainFile.Instance.part == 2)
        {
            // Part 2 shows the win screen box and lets its buttons choose the way on; part 1 runs
            // the achievement, score and sync calls and moves on at once.
            PauseAll();
            winScreenController = Instantiate(winScreenPrefab).GetComponent<BaseBoxPanel>();
            winScreenController.InitBox(default(LocalizationItem), 
                default(LocalizationItem),
                null,
                null,
                null,
                true,
                true);
            WinScreenController winScreen = winScreenController.GetComponent<WinScreenController>();
            winScreen.Init(nextComixExists, shiftToNextPageOfRoomSelector, nextLevelExists, shiftToVeryLastPageOfRoomSelector);
            winScreenController.noBackButton = true;

            GameManager.gameState = GameState.LEVEL_WINSCREEN;
        }
        else
        {
            AchievementsController.Instance.CheckAchievements();
            JKGameServices.Instance.SendTotalScore();
            CloudController.Instance.HandleCloudHelmetsSync(true);
            if (shiftToNextPageOfRoomSelector)
            {
                RoomSelectorController.shiftToVeryLastPage = shiftToVeryLastPageOfRoomSelector;
                OpenRoomsAndShiftToTheNext();
            }
            else
            {
                NextLevelHandler();
            }
        }
    }

    public void OpenRoomsAndShiftToTheNext()
    {
        SoundManager.Instance.StopSound(ambientAudioClipData);
        UnloadSounds();
        // A static flag read after the scene loads, telling the room selector to move to the next
        // page.
        RoomSelectorController.needToShiftToNextPage = true;
        actionAfterFadeOut = LoadRoomSelectorAndShift;
        FadeOut(true);
    }

    void LoadRoomSelectorAndShift()
    {
        Time.timeScale = 1f;
        NotificationCenter.getI.postNotification(Constants.STOP_LOOPED_SOUND_NOTIFY, this);
        if (MainFile.Instance.part == 2)
        {
            SoundManager.Instance.StopMusicAndPlayAfter(0);
        }
        SceneManager.LoadScene(MainFile.Instance.roomSelectorScene);
    }

    void PrepareCustomizedOrange()
    {
        // Saved garderob item names carry a "_garderob" suffix, which is removed before the names
        // are handed to the orange.
        customizedOrange.capFromLevel = JKPlayerPrefs.Instance.GetString(Constants.CAP_FOR_ORANGE_KEY).Replace("_garderob", "");
        customizedOrange.bodyFromLevel = JKPlayerPrefs.Instance.GetString(Constants.BODY_FOR_ORANGE_KEY).Replace("_garderob", "");
        customizedOrange.glassesFromLevel = JKPlayerPrefs.Instance.GetString(Constants.GLASSES_FOR_ORANGE_KEY).Replace("_garderob", "");
        customizedOrange.subjectFromLevel = JKPlayerPrefs.Instance.GetString(Constants.SUBJECT_FOR_ORANGE_KEY).Replace("_garderob", "");
        customizedOrange.WearOrange(polygonObjects);
    }

    /// <summary>
    /// Takes a screen point and returns a world point for the drop's centre, kept above the red
    /// line and inside the screen; it also colours the line as touched when the drop's bottom is
    /// within 0.01 units of it.
    /// </summary>
    Vector3 TuneCurrentDropPositionWithLineLimitAndScreen(Vector3 pPos)
    {
        float halfOrangeHeight = currentBigDropController.heightPhysics / 2;
        float halfOrangeWidth = currentBigDropController.widthMovieClip / 2;


        // check whether the body touches the limit, and the line color
        // don't let drop to be lesser, than red line
        // p.y > lineLimit.y - halfOrangeHeight
        if (lineLimitController.transform.position.y > Camera.main.ScreenToWorldPoint(pPos).y - halfOrangeHeight - 0.01f)
        {
            lineLimitController.MakeTouched();
        }
        else
        {
            lineLimitController.MakeIdle();
        }

        // don't let drop to be out of screen
        // get max available screen for orange
        Vector2 maxAvailable = Camera.main.ScreenToWorldPoint(new Vector2(Screen.width, Screen.height));
        maxAvailable.y -= halfOrangeHeight;
        maxAvailable.x += -halfOrangeWidth;
        maxAvailable = Camera.main.WorldToScreenPoint(maxAvailable);

        // get min available screen for orange
        Vector2 minAvailable = lineLimitController.transform.position;


        minAvailable.y += halfOrangeHeight;
        // The x here is a world offset of minus half the width; if the camera is centred on x = 0,
        // it projects to Screen.width / 2 minus the half width in pixels, for example 440 on a
        // 1080 px wide screen with a 100 px half width.
        minAvailable.x = -halfOrangeWidth;
        minAvailable = Camera.main.WorldToScreenPoint(minAvailable);


        // Subtracting that projection from the screen centre gives the half width in pixels, 100
        // in the example, as the left bound; the lower bound is the line limit raised by half the
        // drop's height.
        pPos = JKUtils.Clamp(pPos, new Vector2(Screen.width / 2 - minAvailable.x, minAvailable.y), maxAvailable);

        pPos = Camera.main.ScreenToWorldPoint(pPos);
        return pPos;
    }

    void DrawRulers(bool clearRulers)
    {
        if (clearRulers)
        {
            ruler1.Pause(true);
            ruler2.Pause(true);
        }
        else
        {
            ruler1.Pause(false);
            ruler2.Pause(false);
            Vector2 bodyPosition = currentBigDropController.transform.position;
            // Rays start at the bottom corners of the drop, or at its centre height for polygon
            // shapes, moved by the per-drop offsets in BigDropAdditionalProps.
            float yShift = bodyPosition.y - currentBigDropController.heightPhysics / 2;
            if (currentBigDropController.shape == JKShape.POLYGON)
            {
                yShift = bodyPosition.y;
            }
            yShift += bigDropAdditionalProps.yShift;

            Vector2 newRuleScale = oldRulerScale / bigDropAdditionalProps.scaleDeltaRuleLine;


            Vector2 posLeft = new Vector2(bodyPosition.x - currentBigDropController.widthPhysics / 2 + bigDropAdditionalProps.leftShiftRuleLine, yShift);
            Vector2 posRight = new Vector2(bodyPosition.x + currentBigDropController.widthPhysics / 2 + bigDropAdditionalProps.rightShiftRuleLine, yShift);
            // Rays reach at most 6.5789475 units down and hit only the layers in
            // rayCastGuidersLayer.
            RaycastHit2D leftCol = Physics2D.Raycast(posLeft, Vector2.down, 6.5789475f, rayCastGuidersLayer);
            RaycastHit2D rightCol = Physics2D.Raycast(posRight, Vector2.down, 6.5789475f, rayCastGuidersLayer);
            if (leftCol.collider != null)
            {
                Vector2 rulerScale = newRuleScale;
                // The ruler's x scale is cut to the hit distance as a fraction of the full ray: a
                // hit 3.29 units down gives about half the base scale, and the ruler is centred
                // halfway between the start and the hit point.
                rulerScale.x = newRuleScale.x * Vector2.Distance(leftCol.point, posLeft) / 6.5789475f;
                ruler1.transform.localScale = rulerScale;
                ruler1.transform.position = Vector2.Lerp(posLeft, leftCol.point, 0.5f);
            }
            else
            {
                // Without a hit the ruler keeps its full base scale and is centred half a ray
                // length below the start point.
                ruler1.transform.localScale = newRuleScale;
                ruler1.transform.position = Vector2.Lerp(posLeft, posLeft + Vector2.down * 6.5789475f, 0.5f);
            }

            if (rightCol.collider != null)
            {
                Vector2 rulerScale = newRuleScale;
                rulerScale.x = newRuleScale.x * Vector2.Distance(rightCol.point, posRight) / 6.5789475f;
                ruler2.transform.localScale = rulerScale;
                ruler2.transform.position = Vector2.Lerp(posRight, rightCol.point, 0.5f);
            }
            else
            {
                ruler2.transform.localScale = newRuleScale;
                ruler2.transform.position = Vector2.Lerp(posRight, posRight + Vector2.down * 6.5789475f, 0.5f);
            }
        }
    }

    void DealWithDrops()
    {
        bool isTouchDown = Input.GetMouseButtonDown(0);
        bool isTouchUp = Input.GetMouseButtonUp(0);

        // A released drop is checked one frame after release, so the trigger sees the final
        // position set in the release frame.
        if (bigDropState == BigDropState.BIG_DROP_SHOULD_CHECK_AFTER_UPDATE)
        {
            dropTriggerController.CheckTrigger();

            // Orange have fixed trigger zone, should check laser beam
            if (dropTriggerController.canBeDropped && currentBigDropController.tag == "orange" && currentBigDropController.GetComponent<JKOrange>().getsLaserBeam)
            {
                dropTriggerController.canBeDropped = false;
            }

            // On success the drop turns into a dynamic physics body on the dynamic layer, its
            // trigger and blinker are removed, and the next drop is launched straight away.
            if (dropTriggerController.canBeDropped)
            {
                levelUIController.DisableHelmetButton();
                currentBigDropController.GetComponent<Collider2D>().isTrigger = false;
                currentBigDropController.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
                currentBigDropController.gameObject.layer = LayerMask.NameToLayer("dynamic");

                currentBigDropController.SendMessage("StartIdleForDropMessage", SendMessageOptions.DontRequireReceiver);

                Destroy(dropTriggerController);
                dropTriggerController = null;

                blinkerController.Drop();
                SoundManager.Instance.PlaySound("drop");

                Destroy(blinkerController);
                blinkerController = null;

                lineLimitController.MakeIdle();

                SetNextDrop();
                if (levelState != LevelState.DROPS)
                {
                    //levelState is PAUSE_BEFORE_START, we cannot drop
                    return;
                }
            }
            else
            {
                // A refused drop goes back to waiting in place and blinks again; the player has to
                // tap and drag it once more.
                bigDropState = BigDropState.DROP_READY_AND_WAITING;
                SoundManager.Instance.PlaySound("cantDrop");
                blinkerController.Blink();
            }
            // Drag state is reset for the next drop or the next grab of this one.
            firstMoveDone = false;
            oldMousePosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            oldMousePositionInited = false;
        }

        // Re-checked every frame so that an orange hit by the laser beam shows as not droppable
        // while it is held or waiting.
        if (dropTriggerController.canBeDropped && currentBigDropController != null && currentBigDropController.tag == "orange" && currentBigDropController.GetComponent<JKOrange>().getsLaserBeam)
        {
            dropTriggerController.canBeDropped = false;
        }

        if (bigDropState == BigDropState.DROP_READY_AND_WAITING)
        {
            blinkerController.MakeDropLook(dropTriggerController.canBeDropped);
        }
        // drop is waiting and player taps on screen
        if (bigDropState == BigDropState.NEXT_SMALL_DROP_JUMPING && isTouchDown && !levelUIController.PointInSafeZone(Input.mousePosition))
        {
            positionBetweenMouseAndCurrentDrop = 0f;
            EndOfJumpSmallDropToCenterScreen();
            blinkerController.StopBlink(true);
            bigDropState = BigDropState.BIG_DROP_TAPPED;
        }

        if (bigDropState == BigDropState.DROP_READY_AND_WAITING && isTouchDown && !levelUIController.PointInSafeZone(Input.mousePosition))
        {
            positionBetweenMouseAndCurrentDrop = 0f;
            iTween.Stop(currentBigDropController.gameObject);
            currentBigDropController.transform.localScale = oldBigDropSize;

            blinkerController.StopBlink(true);
            bigDropState = BigDropState.BIG_DROP_TAPPED;
        }

        // While held, the first frame's delta is forced to zero, because oldMousePosition was
        // taken before the grab.
        if (bigDropState == BigDropState.BIG_DROP_TAPPED)
        {
            Vector2 dragDelta = new Vector2(Input.mousePosition.x, Input.mousePosition.y) - oldMousePosition;
            if (!oldMousePositionInited)
            {
                oldMousePositionInited = true;
                dragDelta = Vector2.zero;
            }

            Vector2 dropScreenPosition = Camera.main.WorldToScreenPoint(currentBigDropController.transform.position);

            Vector3 newDropPosition = TuneCurrentDropPositionWithLineLimitAndScreen(dropScreenPosition + dragDelta);

            // Until the finger moves, the drop glides from its position toward the finger with a
            // factor that grows each frame; once the finger moves, the drop snaps to the finger
            // once and then follows the relative deltas, clamped each time.
            if (dragDelta.magnitude == 0)
            {
                if (!firstMoveDone)
                {
                    newDropPosition = Vector3.Lerp(currentBigDropController.transform.position, TuneCurrentDropPositionWithLineLimitAndScreen(Input.mousePosition), positionBetweenMouseAndCurrentDrop);
                }
            }
            else
            {
                if (!firstMoveDone)
                {
                    firstMoveDone = true;
                    currentBigDropController.transform.position = TuneCurrentDropPositionWithLineLimitAndScreen(Input.mousePosition);
                }
                dropScreenPosition = Camera.main.WorldToScreenPoint(currentBigDropController.transform.position);
                newDropPosition = TuneCurrentDropPositionWithLineLimitAndScreen(dropScreenPosition + dragDelta);
            }
           
            currentBigDropController.transform.position = newDropPosition;

            blinkerController.MakeDropLook(dropTriggerController.canBeDropped);

            positionBetweenMouseAndCurrentDrop += Time.deltaTime;
            DrawRulers(false);
            oldDelta = dragDelta;
        }

        // On release a drop that was never moved snaps to the finger, the check moves to the next
        // frame, and the rulers are hidden.
        if (bigDropState == BigDropState.BIG_DROP_TAPPED && isTouchUp)
        {
            iTween.Stop(currentBigDropController.gameObject);
            if (!firstMoveDone)
            {
                currentBigDropController.transform.position = TuneCurrentDropPositionWithLineLimitAndScreen(Input.mousePosition);
            }
            blinkerController.StopBlink(false);
            bigDropState = BigDropState.BIG_DROP_SHOULD_CHECK_AFTER_UPDATE;
            DrawRulers(true);
        }
        
        // Stored every frame, even when nothing is held, so the next delta is measured from the
        // latest pointer position.
        oldMousePosition = Input.mousePosition;
    }

    public void UseHelmet()
    {
        // Ignored before play starts. The confirm box is offered when the VERSION_2 flag is set or
        // the SYSTEM_ERASE_FUNCTION int is above 0; otherwise the player is told where to get more
        // helmets.
        if (levelState == LevelState.PAUSE_BEFORE_START)
        {
            return;
        }
        if (JKPlayerPrefs.Instance.GetBool("SYSTEM_ERASE_FUNCTION_VERSION_2") ||
            JKPlayerPrefs.Instance.GetInt("SYSTEM_ERASE_FUNCTION") > 0)
        {
            PauseAll();
            LocalizationItem localizationItem = LocalizationController.Instance.GetLocalizedString("_loc_sureWantUseHelmetPart");
            messageBoxController = Instantiate(middleMessageBoxPrefab).GetComponent<BaseBoxPanel>();
            messageBoxController.InitBox(localizationItem, default(LocalizationItem), YesUseHalmet, NoUseHalmet);
            GameManager.gameState = GameState.LEVEL_MESSAGE_ABOUT_HELMET_SPENDING;
        }
        else
        {
            ShowMessageAboutWherePlayerCangetMoreHelmets();
        }
    }

    private void YesUseHalmet()
    {
        ResumeAll();
        helmetUsed = true;

        // Spending a helmet ends the drop phase at once: the held drop is destroyed, score and
        // star updates freeze, and the cloud starts so the level can still be won through
        // CloudStoppedAndNoMoreKaka.
        levelState = LevelState.NO_MORE_DROPS;
        levelUIController.DisableHelmetButton();
        if (currentBigDropController != null)
        {
            Destroy(currentBigDropController.gameObject);
        }
        levelUIController.canUpdateScore = false;
        levelUIController.canUpdateStar = false;
        levelUIController.scoreText.text = "-";
        if(MainFile.Instance.part == 1)
        {
            levelUIController.scoreText.text = "500";
        }
        levelUIController.shiftOutDrops();        

        levelUIController.DecreaseHelmets();
        NotificationCenter.getI.postNotification(Constants.USE_HELMET_NOTIFY, this);
        cloud.GoCloud();

        messageBoxController = null;
        GameManager.gameState = GameState.LEVEL;

        // The follow-up message about more helmets is shown only once, when the
        // SYSTEM_ERASE_FUNCTION int equals 1 and the VERSION_2 flag is not set; the flag is saved
        // before showing.
        if (JKPlayerPrefs.Instance.GetInt("SYSTEM_ERASE_FUNCTION") == 1 &&
            !JKPlayerPrefs.Instance.GetBool(Constants.MESSAGE_ABOUT_HELMETS_WHEN_ONLY_ONE_HELMET_WAS_KEY) &&
            !JKPlayerPrefs.Instance.GetBool("SYSTEM_ERASE_FUNCTION_VERSION_2"))
        {
            JKPlayerPrefs.Instance.SetBool(Constants.MESSAGE_ABOUT_HELMETS_WHEN_ONLY_ONE_HELMET_WAS_KEY, true);
            JKPlayerPrefs.Instance.Save();

            ShowMessageAboutWherePlayerCangetMoreHelmets();
        }
    }

    void NoUseHalmet()
    {
        messageBoxController = null;
        ResumeAll();
        GameManager.gameState = GameState.LEVEL;
    }

    public void ShowMessageAboutWherePlayerCangetMoreHelmets()
    {
        PauseAll();

        messageBoxAboutZeroHelmetsController = Instantiate(messageBoxAboutZeroHelmetsPrefab).GetComponent<BaseBoxPanel>();
        messageBoxAboutZeroHelmetsController.InitBox(LocalizationController.Instance.GetLocalizedString("_loc_wantHelmets"), default(LocalizationItem), CloseMessageAboutMoreHelmets, null, null, true, true, true);
        GameManager.gameState = GameState.LEVEL_MESSAGE_ABOUT_GET_MORE_HELMETS;
    }


    void CloseMessageAboutMoreHelmets()
    {
        messageBoxAboutZeroHelmetsController = null;
        ResumeAll();
        GameManager.gameState = GameState.LEVEL;
    }

    private void _ActualBackToLevelSelector()
    {
        UnloadSounds();
        // Clearing this flag lets the level selector open on the page of levelToSet, this level.
        LevelSelectorController.noNeedToSelectPageWithCurrentLevel = false;
        LevelSelectorController.levelToSet = SceneManager.GetActiveScene().name;
        actionAfterFadeOut = _LoadLevelSelector;
        FadeOut(true);
        NotificationCenter.getI.postNotification(Constants.STOP_LOOPED_SOUND_NOTIFY, this);
        SoundManager.Instance.StopSound(ambientAudioClipData);
    }

    public void BackToLevelSelectorAndSetToOpenedLevelsPage()
    {
        SoundManager.Instance.PlayMusic(Convert.ToInt32(roomNum), false);
        // Unlike the plain return, this sets the flag so the level selector chooses its page
        // itself, as in the part 1 win path where the room still has open levels.
        LevelSelectorController.noNeedToSelectPageWithCurrentLevel = true;
        LevelSelectorController.levelToSet = SceneManager.GetActiveScene().name;
        actionAfterFadeOut = _LoadLevelSelector;
        FadeOut(true);
        NotificationCenter.getI.postNotification(Constants.STOP_LOOPED_SOUND_NOTIFY, this);
        SoundManager.Instance.StopSound(ambientAudioClipData);
    }

    public void BackToLevelSelectorFromPause()
    {
        SoundManager.Instance.PlayMusic(Convert.ToInt32(roomNum), true);
        _ActualBackToLevelSelector();
    }

    public void BackToLevelSelector()
    {
        SoundManager.Instance.PlayMusic(Convert.ToInt32(roomNum), false);
        _ActualBackToLevelSelector();
    }

    void _LoadLevelSelector()
    {
        Time.timeScale = 1f;
        SceneManager.LoadScene(MainFile.Instance.levelSelectorScene);
    }

    public void ShowWinScreenComix()
    {
        SoundManager.Instance.StopSound(ambientAudioClipData);
        UnloadSounds();
        actionAfterFadeOut = ShowComix;
        FadeOut(true);
    }

    void ShowComix()
    {
        // Reads the level that _ActualWinLevel stored as current, the first level of the next
        // room, so the comix scene number is that next room.
        LevelParseNum currentLevel = JKUtils.GetLevelParseNum(JKPlayerPrefs.Instance.GetString(Constants.CURRENT_LEVEL_KEY));

        ComixController.openCurrentLevelAfterClose = true;
        Time.timeScale = 1f;
        NotificationCenter.getI.postNotification(Constants.STOP_LOOPED_SOUND_NOTIFY, this);
        SoundManager.Instance.StopMusicAndPlayAfter(currentLevel.numRoom);
        SceneManager.LoadScene("comix_" + currentLevel.numRoom);
    }

    public void PauseLevel(bool fast = false)
    {
        // Pausing is ignored before play starts, during a reset fade and during the win window.
        if (levelState == LevelState.PAUSE_BEFORE_START || isResetting || levelWinning)
        {
            return;
        }
        NotificationCenter.getI.postNotification(Constants.PAUSE_LEVEL_NOTIFY, this);

        levelUIController.ShiftOutGamePanel(fast);

        PauseAll();

        StopAllAmbientSounds();

        SoundManager.Instance.StopSound(ambientAudioClipData, true, null, false);

        pauseBoxController = Instantiate(pauseBoxPrefab).GetComponent<BaseBoxPanel>();


        // Resume in the box is wired to ResumeLevel, which destroys the box, fades the ambient
        // track back in and returns the state to LEVEL.
        pauseBoxController.InitBox(default(LocalizationItem), default(LocalizationItem), null, ResumeLevel, null, true, true, false, pauseBoxController.gameObject.GetComponent<PauseController>().ShowOrNotAdditionalButtons, false, fast, pauseBoxController.gameObject.GetComponent<PauseController>().HideAdditionalButtonsHandler);
        GameManager.gameState = GameState.LEVEL_PAUSE;
    }

    public void ResetLevel()
    {
        Dictionary<string, object> analytic = new Dictionary<string, object>();
        analytic.Add("level", SceneManager.GetActiveScene().name);
        JKUtils.SendAnalytic("Reset level", analytic);

        // The static flag survives the reload, so the next Awake knows this was a reset and skips
        // the first tutorial.
        wasReset = true;
        isResetting = true;
        levelUIController.ShiftOutGamePanel(false);
        actionAfterFadeOut = _ResetLevel;
        FadeOut(true);
        levelWasLostTimes = 0;

        SoundManager.Instance.StopSound(laughAudioData);
        SoundManager.Instance.StopSound(ambientAudioClipData);
        NotificationCenter.getI.postNotification(Constants.STOP_LOOPED_SOUND_NOTIFY, this);

        // Handler for reset while pause
        NotificationCenter.getI.postNotification(Constants.RESUME_LEVEL_NOTIFY, this);
    }

    /// <summary>
    /// A reset reloads the same level through the ad scene, like a loss.
    /// </summary>
    void _ResetLevel()
    {
        Time.timeScale = 1f;
        InterstitialAdScene.levelToLoadAfterAd = SceneManager.GetActiveScene().name;
        InterstitialAdScene.adToShow = AdsController.AdType.INTERSTICIAL;
        SceneManager.LoadScene(Constants.AD_SCENE_NAME);
    }

    public void ResumeLevel()
    {
        levelUIController.SetHelmets();
        pauseBoxController.gameObject.GetComponent<PauseController>().HideAdditionalButtonsHandler();
        Destroy(pauseBoxController.gameObject);
        pauseBoxController = null;

        SoundManager.Instance.SetActiveLowPassForMusic(false);

        // Fades the looping ambient track back in to its stored volume after PauseLevel stopped
        // it.
        ambientAudioClipData.audioSourceFader.FadeInSound(false, ambientAudioClipData.volume);
        ResumeAll();
        levelUIController.ShiftInGamePanel(false, true);
        GameManager.gameState = GameState.LEVEL;
    }

    public void NextLevelHandler()
    {
        // The rating prompt appears only on the configured rating level, only while the
        // SYS_DEBUG_ER39_KEY_ flag is unset and only on devices without a native rating dialog;
        // otherwise the next level loads after the fade.
        if (SceneManager.GetActiveScene().name == MainFile.Instance.ratingLevel &&
            !JKPlayerPrefs.Instance.GetBool("SYS_DEBUG_ER39_KEY_") &&
            !GameManager.Instance.isDeviceCanShowNativeRating)
        {
            RatingMe();
        }
        else
        {
            NotificationCenter.getI.postNotification(Constants.STOP_LOOPED_SOUND_NOTIFY, this);
            SoundManager.Instance.StopSound(ambientAudioClipData);
            actionAfterFadeOut = _NextlevelActual;
            FadeOut(true);
        }
    }

    public void RatingMe()
    {
        // Part 2 keeps the win screen open behind the prompt with its buttons hidden; part 1
        // pauses instead.
        if (MainFile.Instance.part == 2)
        {
            winScreenController.GetComponent<WinScreenController>().HideAllButBlack();
        }
        else
        {
            PauseAll();
        }
        messageBoxController = Instantiate(smallMessageBoxPrefab).GetComponent<BaseBoxPanel>();
        messageBoxController.InitBox(LocalizationController.Instance.GetLocalizedString("_loc_pleaseRateForHelmetsPart1"),
             LocalizationController.Instance.GetLocalizedString("_loc_thanksForPlaying"),
             RatingPopUp,
             null,
             null,
             true,
             true,
             true,
             null,
             MainFile.Instance.part == 2);
        GameManager.gameState = GameState.LEVEL_RATEME_FIRST_POPUP;

        // Before the flag is first set, SYS_DEBUG_ER391_KEY_ is set and 3 is added to the
        // SYSTEM_SG_ERASE_FUNCTIONs int, so this happens at most once.
        if (!JKPlayerPrefs.Instance.GetBool("SYS_DEBUG_ER39_KEY_"))
        {
            JKPlayerPrefs.Instance.SetBool("SYS_DEBUG_ER391_KEY_", true);
            JKPlayerPrefs.Instance.SetInt("SYSTEM_SG_ERASE_FUNCTIONs",
                JKPlayerPrefs.Instance.GetInt("SYSTEM_SG_ERASE_FUNCTIONs") + 3);
        }

        JKPlayerPrefs.Instance.SetBool("SYS_DEBUG_ER39_KEY_", true);
        CloudController.Instance.HandleCloudHelmetsSync(true);
    }

    void RatingPopUp()
    {
        Destroy(messageBoxController.gameObject);
        BaseBoxPanel ratingPopupController = Instantiate(GameManager.Instance.ratingPopupPrefab).GetComponent<BaseBoxPanel>();
        ratingPanelController = ratingPopupController.GetComponent<RatingPanelController>();
        // Confirming leads to ThanksForRating; the other button loads the next level directly.
        ratingPopupController.InitBox(default(LocalizationItem), default(LocalizationItem), ThanksForRating, _NextlevelActual, null, true, true, false, null, MainFile.Instance.part == 2);
        GameManager.gameState = GameState.LEVEL_RATEME_BOX;
    }

    public void ThanksForRating()
    {
        returnInGameToShowThanksForRating = false;
        Destroy(ratingPanelController.gameObject);
        messageBoxController = Instantiate(smallMessageBoxPrefab).GetComponent<BaseBoxPanel>();
        messageBoxController.InitBox(LocalizationController.Instance.GetLocalizedString("_loc_thanksForRating"),
            default(LocalizationItem),
            _NextlevelActual,
            null,
            null,
            true,
            true,
            true,
            null,
            MainFile.Instance.part == 2);
        GameManager.gameState = GameState.LEVEL_THANKS_FOR_RATING;
    }

    void _NextlevelActual()
    {
        Time.timeScale = 1f;
        // Loads the level stored as current in prefs, set by _ActualWinLevel, going through the ad
        // scene.
        InterstitialAdScene.levelToLoadAfterAd = JKPlayerPrefs.Instance.GetString(Constants.CURRENT_LEVEL_KEY);
        InterstitialAdScene.adToShow = AdsController.AdType.INTERSTICIAL;
        SceneManager.LoadScene(Constants.AD_SCENE_NAME);
    }

    void Update()
    {
        if (isPaused)
        {
            return;
        }
        // wait for tap to "play" or "see next comix"
        if (levelWinning && Input.GetMouseButtonUp(0) && !isResetting)
        {
            CancelInvoke("_ActualWinLevel");
            _ActualWinLevel();
        }

        if (levelState == LevelState.DROPS)
        {
            DealWithDrops();
        }

        // The space key resets the level from any unpaused state.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            ResetLevel();
        }
    }


    public override void AndroidBackButtonPressed()
    {
        // Acts only during plain play; each popup sets its own gameState, so the back button does
        // nothing here while one is open.
        if (GameManager.gameState == GameState.LEVEL)
        {
            levelUIController.PauseHandler();
        }
    }
}
