/*
 * Drives the level-complete screen. Init fills in the level number and score and picks a title
 * from the stars earned. Without a helmet it stages a timed reveal of stars, medals and a record
 * badge; with a helmet it shows the helmet panel instead. Reveals wait on unscaled time, so they
 * advance even at time scale zero, and each delayed coroutine calls a method by name through
 * SendMessage. A polling coroutine lets the player skip after 0.2 seconds. Skipping shows the
 * final layout at once and stops every pending reveal. Button handlers hand reset, next level,
 * room change, comic and selector routes to the level controller.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Runtime.CompilerServices;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class WinScreenController : MonoBehaviour
{
    public Button nextlevelButton;
    public Button resetButton;
    public Button levelSelectorButton;
    public Button comixButton;

    public GameObject panelWithStars;

    public Text score;
    public Text levelNum;
    public Text levelNumHelmet;
    public Text newLevelRecord;

    public Text congrat;


    public Image timeMedal;
    public Image collectStarmedal;

    public Image star1;
    public Image star2;
    public Image star3;

    public GameObject uiHelmetUsed;
    public GameObject uiHelmetNoUsed;

    /// <summary>
    /// Every entry is deactivated by HideAllButBlack.
    /// </summary>
    public GameObject[] objectsToHide;

    /// <summary>
    /// Seconds of unscaled time. The star and medal delays count from when StartWinScreen runs, not
    /// from the previous star. For example, star one appears at about 1.1 s after Init, star two at
    /// 2.3 s and star three at 3.5 s.
    /// </summary>
    const float pausebeforeStart = 1.1f;
    const float pausebeforeSecondStar = 1.2f;
    const float pausebeforeThirdStar = 2.4f;

    /// <summary>
    /// Star one is shown on every non-helmet win. Init adds one each for the collected star and the
    /// time star, giving a range of 1 to 3.
    /// </summary>
    private int collectedStars = 1;

    /// <summary>
    /// One effect per reveal, created only in the non-helmet branch of Init; each Show method moves
    /// its effect onto its image before playing it.
    /// </summary>
    ParticleSystem star1PS;
    ParticleSystem star2PS;
    ParticleSystem star3PS;
    ParticleSystem newRecordPS;
    ParticleSystem timeStarPS;
    ParticleSystem collectedStarPS;

    /// <summary>
    /// Init arguments kept for the button handlers to choose a route.
    /// </summary>
    private bool needToShiftToNextFromCurrentRoom;
    private bool tempComixButtonEnabled;
    private bool tempHasNextLevel;
    private bool tempBeatLastLevel;

    /// <summary>
    /// canSkipWinScreen turns true 0.2 s after Init; skipped keeps the skip from running more than
    /// once.
    /// </summary>
    private bool canSkipWinScreen;
    private bool skipped;



    #region MainScripts

    public void Init(bool comixButtonEnabled, bool pNeedToShiftToNextFromCurrentRoom, bool nextLevelButtonEnabled, bool beatLastLevel)
    {
        needToShiftToNextFromCurrentRoom = pNeedToShiftToNextFromCurrentRoom;
        tempComixButtonEnabled = comixButtonEnabled;
        tempHasNextLevel = nextLevelButtonEnabled;
        tempBeatLastLevel = beatLastLevel;

        // Both labels get the same room-level text parsed from the active scene's name.
        levelNum.text = JKUtils.GetLevelParseNum(SceneManager.GetActiveScene().name).roomLevel;
        levelNumHelmet.text = JKUtils.GetLevelParseNum(SceneManager.GetActiveScene().name).roomLevel;

        // Without a helmet the full reveal is staged. With a helmet, only the helmet title and
        // panel are set: no particles are created and no reveal is scheduled.
        if (!LevelControllerCO2.Instance.helmetUsed)
        {
            uiHelmetNoUsed.SetActive(true);
            uiHelmetUsed.SetActive(false);

            // The localized score label, a space, then the level score.
            score.text = LocalizationController.Instance.GetLocalizedString("_loc_score").text + " " + LevelControllerCO2.Instance.scorelevel.ToString();

            // Example: with both star and time star collected the count becomes 3, which selects
            // the three-star title below.
            if (LevelControllerCO2.Instance.starCollected)
            {
                collectedStars++;
            }

            if (LevelControllerCO2.Instance.timeStarCollected)
            {
                collectedStars++;
            }

            string title = LocalizationController.Instance.GetLocalizedString("_loc_titleWinLevelOneStar").text;
            if (collectedStars == 2)
            {
                title = LocalizationController.Instance.GetLocalizedString("_loc_titleWinLevelTwoStars").text;
            }
            else if (collectedStars == 3)
            {
                title = LocalizationController.Instance.GetLocalizedString("_loc_titleWinLevelThreeStars").text;
            }

            // Everything to be revealed starts hidden so StartWinScreen or SkipWinScreen can turn
            // it on.
            congrat.text = title;
            star1.enabled = false;
            star2.enabled = false;
            star3.enabled = false;
            timeMedal.enabled = false;
            collectStarmedal.enabled = false;
            newLevelRecord.enabled = false;

            // Each effect comes from the same prefab and is stopped and deactivated until its
            // reveal positions and plays it.
            star1PS = Instantiate(LevelControllerCO2.Instance.levelStarEffectWinScreenPrefab).GetComponent<ParticleSystem>();
            star1PS.Stop();
            star1PS.gameObject.SetActive(false);

            star2PS = Instantiate(LevelControllerCO2.Instance.levelStarEffectWinScreenPrefab).GetComponent<ParticleSystem>();
            star2PS.Stop();
            star2PS.gameObject.SetActive(false);

            star3PS = Instantiate(LevelControllerCO2.Instance.levelStarEffectWinScreenPrefab).GetComponent<ParticleSystem>();
            star3PS.Stop();
            star3PS.gameObject.SetActive(false);

            newRecordPS = Instantiate(LevelControllerCO2.Instance.levelStarEffectWinScreenPrefab).GetComponent<ParticleSystem>();
            newRecordPS.Stop();
            newRecordPS.gameObject.SetActive(false);

            timeStarPS = Instantiate(LevelControllerCO2.Instance.levelStarEffectWinScreenPrefab).GetComponent<ParticleSystem>();
            timeStarPS.Stop();
            timeStarPS.gameObject.SetActive(false);

            collectedStarPS = Instantiate(LevelControllerCO2.Instance.levelStarEffectWinScreenPrefab).GetComponent<ParticleSystem>();
            collectedStarPS.Stop();
            collectedStarPS.gameObject.SetActive(false);

            // StartWinScreen runs after 1.1 s of unscaled time, reached through SendMessage.
            StartCoroutine(InvokeRealTimeHelper1("StartWinScreen", pausebeforeStart));
        }
        else
        {
            congrat.text = LocalizationController.Instance.GetLocalizedString("_loc_titleWinLevelWithHelmet").text;

            uiHelmetNoUsed.SetActive(false);
            uiHelmetUsed.SetActive(true);
        }


        // Exactly one of the comic and next-level buttons is active.
        comixButton.gameObject.SetActive(comixButtonEnabled);
        nextlevelButton.gameObject.SetActive(!comixButtonEnabled);

        // Achievement checks, total score sending and the prefs save run on every win, helmet or
        // not.
        AchievementsController.Instance.CheckAchievements();

        JKGameServices.Instance.SendTotalScore();

        JKPlayerPrefs.Instance.Save();

        // Skip input is ignored for the first 0.2 s.
        StartCoroutine(InvokeRealTimeHelperCanSkip(0.2f));

        // Started by name; this polling loop runs every frame until a skip stops all coroutines.
        StartCoroutine("InvokeRealTimeHelperUpdate");
    }


    /// <summary>
    /// Adds unscaled frame time until the delay is reached, so enabling can land up to one frame
    /// late.
    /// </summary>
    IEnumerator InvokeRealTimeHelperCanSkip(float delay)
    {
        float timeElapsed = 0f;
        while (timeElapsed < delay)
        {
            timeElapsed += Time.unscaledDeltaTime;
            yield return null;
        }

        canSkipWinScreen = true;
    }

    /// <summary>
    /// Shows star one at once, and the record badge if hasHighScore is set, then schedules stars
    /// two and three by the star count. Example: with a count of 2, only star two is scheduled, at
    /// 1.2 s.
    /// </summary>
    void StartWinScreen()
    {
        ShowStar1();

        if (LevelControllerCO2.Instance.hasHighScore)
        {
            ShowNewLevelRecord();
        }

        if (collectedStars > 1)
        {
            StartCoroutine(InvokeRealTimeHelper2("ShowStar2", pausebeforeSecondStar));
            if (collectedStars > 2)
            {
                StartCoroutine(InvokeRealTimeHelper3("ShowStar3", pausebeforeThirdStar));
            }
        }

        // With both bonuses, the time medal arrives with star two and the collected-star medal
        // with star three. With a single bonus, its medal arrives with star two at 1.2 s.
        if (LevelControllerCO2.Instance.starCollected && LevelControllerCO2.Instance.timeStarCollected)
        {
            StartCoroutine(InvokeRealTimeHelper4("ShowTimeMedal", pausebeforeSecondStar));
            StartCoroutine(InvokeRealTimeHelper5("ShowCollectedStarMedal", pausebeforeThirdStar));
        }
        else if (LevelControllerCO2.Instance.starCollected && !LevelControllerCO2.Instance.timeStarCollected)
        {
            StartCoroutine(InvokeRealTimeHelper4("ShowCollectedStarMedal", pausebeforeSecondStar));
        }
        else if (!LevelControllerCO2.Instance.starCollected && LevelControllerCO2.Instance.timeStarCollected)
        {
            StartCoroutine(InvokeRealTimeHelper4("ShowTimeMedal", pausebeforeSecondStar));
        }
    }

    /// <summary>
    /// Deactivates each listed object; an empty array does nothing, and entries must be non-null.
    /// </summary>
    public void HideAllButBlack()
    {
        foreach (GameObject objectToHide in objectsToHide)
        {
            objectToHide.SetActive(false);
        }
    }

    /// <summary>
    /// Enables the image, moves the particle effect to it and plays it, shakes the panel and plays
    /// the sound. This relies on star1PS having been created in Init.
    /// </summary>
    void ShowStar1()
    {
        star1.enabled = true;

        star1PS.transform.position = star1.gameObject.transform.position;
        star1PS.gameObject.SetActive(true);
        star1PS.Play();
        ShakePanel();
        SoundManager.Instance.PlaySound("winScreenFirstStar");
    }

    /// <summary>
    /// Same steps as ShowStar1 for the second star, with its own sound.
    /// </summary>
    void ShowStar2()
    {
        star2.enabled = true;

        star2PS.transform.position = star2.gameObject.transform.position;
        star2PS.gameObject.SetActive(true);
        star2PS.Play();
        ShakePanel();
        SoundManager.Instance.PlaySound("winScreenSecondStar");
    }

    void ShowStar3()
    {
        star3.enabled = true;

        star3PS.transform.position = star3.gameObject.transform.position;
        star3PS.gameObject.SetActive(true);
        star3PS.Play();
        ShakePanel();
        SoundManager.Instance.PlaySound("winScreenThirdStar");
    }

    /// <summary>
    /// Medal and record reveals play particles but neither shake the panel nor play a sound.
    /// </summary>
    void ShowTimeMedal()
    {
        timeMedal.enabled = true;

        timeStarPS.transform.position = timeMedal.transform.position;
        timeStarPS.gameObject.SetActive(true);
        timeStarPS.Play();
    }

    void ShowCollectedStarMedal()
    {
        collectStarmedal.enabled = true;

        collectedStarPS.transform.position = collectStarmedal.transform.position;
        collectedStarPS.gameObject.SetActive(true);
        collectedStarPS.Play();

    }

    void ShowNewLevelRecord()
    {
        newLevelRecord.enabled = true;

        newRecordPS.transform.position = newLevelRecord.transform.position;
        newRecordPS.gameObject.SetActive(true);
        newRecordPS.Play();
    }

    /// <summary>
    /// Shakes the star panel in local space by up to about 5 units on x and y for 0.3 s. It ignores
    /// time scale, so it runs even when the game is paused. The tween is named "shaking".
    /// </summary>
    void ShakePanel()
    {
        iTween.ShakePosition(panelWithStars, iTween.Hash("name", "shaking", "amount", new Vector3(5.06f, 5.06f, 1f),
        "isLocal", true, "time", 0.3f, "ignoretimescale", true));
    }

    #endregion

    #region PublicButtonHandlers

    public void ResetHandler()
    {
        SoundManager.Instance.PlaySound("anyButtonsPressure");

        // Set before ResetLevel, so it is already true while the reset runs.
        LevelControllerCO2.wasResetInWinscreen = true;

        // The room number is converted to an int to pick the music track.
        SoundManager.Instance.PlayMusic(Convert.ToInt32(LevelControllerCO2.Instance.roomNum));

        LevelControllerCO2.Instance.ResetLevel();
    }

    /// <summary>
    /// Picks one route in priority order. Moving to the next room comes first. Otherwise, if a next
    /// level exists, room music restarts and that level opens. With neither, it returns to the
    /// selector on the opened-levels page.
    /// </summary>
    public void NextlevelHandler()
    {
        SoundManager.Instance.PlaySound("anyButtonsPressure");

        if (needToShiftToNextFromCurrentRoom)
        {
            // Set before the room shift, so the room selector can read whether to jump to its last
            // page.
            RoomSelectorController.shiftToVeryLastPage = tempBeatLastLevel;
            LevelControllerCO2.Instance.OpenRoomsAndShiftToTheNext();
        }
        else if (tempHasNextLevel)
        {
            SoundManager.Instance.PlayMusic(Convert.ToInt32(LevelControllerCO2.Instance.roomNum));
            LevelControllerCO2.Instance.NextLevelHandler();
        }
        else
        {
            LevelControllerCO2.Instance.BackToLevelSelectorAndSetToOpenedLevelsPage();
        }
    }

    /// <summary>
    /// Opens the rating prompt directly through the level controller.
    /// </summary>
    public void DEBUG_ShowRateMeBox()
    {
        LevelControllerCO2.Instance.RatingMe();
    }

    public void ShowComixOfNextRoom()
    {
        SoundManager.Instance.PlaySound("anyButtonsPressure");

        LevelControllerCO2.Instance.ShowWinScreenComix();
    }

    public void BackToLevelControllerHandler()
    {
        SoundManager.Instance.PlaySound("anyButtonsPressure");

        LevelControllerCO2.Instance.BackToLevelSelector();
    }

    #endregion

    /// <summary>
    /// Builds the same final layout as StartWinScreen, but at once and without particles, shakes or
    /// sounds. Images already revealed simply stay enabled.
    /// </summary>
    void SkipWinScreen()
    {
        star1.enabled = true;

        if (LevelControllerCO2.Instance.hasHighScore)
        {
            newLevelRecord.enabled = true;
        }

        if (collectedStars > 1)
        {
            star2.enabled = true;
            if (collectedStars > 2)
            {
                star3.enabled = true;
            }
        }

        // Same medal rule as StartWinScreen: each collected bonus shows its medal.
        if (LevelControllerCO2.Instance.starCollected && LevelControllerCO2.Instance.timeStarCollected)
        {
            timeMedal.enabled = true;
            collectStarmedal.enabled = true;
        }
        else if (LevelControllerCO2.Instance.starCollected && !LevelControllerCO2.Instance.timeStarCollected)
        {
            collectStarmedal.enabled = true;
        }
        else if (!LevelControllerCO2.Instance.starCollected && LevelControllerCO2.Instance.timeStarCollected)
        {
            timeMedal.enabled = true;
        }
    }

    #region Coroutines

    /// <summary>
    /// Polls once per frame. After the grace period, a left mouse or touch release or an Escape
    /// press triggers the skip.
    /// </summary>
    IEnumerator InvokeRealTimeHelperUpdate()
    {
        while (true)
        {
            if (canSkipWinScreen && canSkipWinScreen && !skipped)
            {
                if (Input.GetMouseButtonUp(0) || Input.GetKeyDown(KeyCode.Escape))
                {
                    skipped = true;
                    SkipWinScreen();

                    // Stops every coroutine on this behaviour, this loop included, so no pending
                    // SendMessage reveal fires after the skip.
                    StopAllCoroutines();
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// Waits the delay in unscaled time, then calls the named method by SendMessage; the name must
    /// match a method on this GameObject's components.
    /// </summary>
    IEnumerator InvokeRealTimeHelper1(string functionName, float delay)
    {
        float timeElapsed = 0f;
        while (timeElapsed < delay)
        {
            timeElapsed += Time.unscaledDeltaTime;
            yield return null;
        }

        SendMessage(functionName);
    }

    /// <summary>
    /// InvokeRealTimeHelper2 through 5 repeat the same wait-then-SendMessage steps for the other
    /// reveals.
    /// </summary>
    IEnumerator InvokeRealTimeHelper2(string functionName, float delay)
    {
        float timeElapsed = 0f;
        while (timeElapsed < delay)
        {
            timeElapsed += Time.unscaledDeltaTime;
            yield return null;
        }

        SendMessage(functionName);
    }

    IEnumerator InvokeRealTimeHelper3(string functionName, float delay)
    {
        float timeElapsed = 0f;
        while (timeElapsed < delay)
        {
            timeElapsed += Time.unscaledDeltaTime;
            yield return null;
        }

        SendMessage(functionName);
    }

    IEnumerator InvokeRealTimeHelper4(string functionName, float delay)
    {
        float timeElapsed = 0f;
        while (timeElapsed < delay)
        {
            timeElapsed += Time.unscaledDeltaTime;
            yield return null;
        }

        SendMessage(functionName);
    }

    IEnumerator InvokeRealTimeHelper5(string functionName, float delay)
    {
        float timeElapsed = 0f;
        while (timeElapsed < delay)
        {
            timeElapsed += Time.unscaledDeltaTime;
            yield return null;
        }

        SendMessage(functionName);
    }
    #endregion   
        
    /// <summary>
    /// Runs helmet cloud sync whenever this screen is destroyed, whichever button led there.
    /// </summary>
    void OnDestroy()
    {
        CloudController.Instance.HandleCloudHelmetsSync();
    }
}
