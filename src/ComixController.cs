/*
 * Plays a comic scene one frame at a time, then offers a close button that leads to the ad scene
 * or to the level selector. Awake hides every frame and starts a chain: DelayBeforeNextFrame waits
 * that frame's delay, ShowFrame starts the ShowingFrame fade, and the fade calls back for the next
 * frame. After the last frame, SkipAll reveals everything and shows the close button. A click or
 * back press after the first second jumps straight to SkipAll. The static
 * openCurrentLevelAfterClose flag, read once in Awake, picks where closing goes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ComixController : BasePanel
{
    public float delayBeforeCloseButton = 1f;
    public ComixFrameData[] comixData;
    public GameObject closeComixButton;
    public static bool openCurrentLevelAfterClose = false;
    private Image currentFrame;
    private float currentComixFadingSpeed;
    private int framePointer = 0;
    private int comixNumber;
    private bool isComixShowing = true;
    private bool canSkipComix = false;

    void Awake()
    {
        string currentSceneName = SceneManager.GetActiveScene().name;
        // When the GameManager check fails, Awake stops here and none of the comic setup runs.
        if (!GameManager.IsGMCreatedAndCreateIfNotAndLoadScene(currentSceneName)) return;
        InitPanel();
        // Takes the number after the first underscore of the scene name, e.g. "comix_3" gives 3; a
        // name without an underscore or a number there throws.
        comixNumber = System.Convert.ToInt32(currentSceneName.Split('_')[1]);
        actionAfterFadeOut = LoadLevelSelector;
        if (openCurrentLevelAfterClose) actionAfterFadeOut = LoadSceneToOpen;
        // The flag applies to one opening only, so it is cleared as soon as it is read.
        openCurrentLevelAfterClose = false;
        // Frames start fully transparent and the fade raises alpha from zero.
        foreach (ComixFrameData frame in comixData) frame.frame.color = new Color(1f, 1f, 1f, 0f);
        closeComixButton.SetActive(false);
        DelayBeforeNextFrame();
        // Skipping is blocked for the first second so a click that opened the scene cannot skip it
        // at once.
        Invoke("CanSkipComix", 1f);
        FadeIn(true);
        GameManager.gameState = GameState.LEVEL_COMIX;
    }

    private void CanSkipComix()
    {
        canSkipComix = true;
    }

    private void DelayBeforeNextFrame()
    {
        Invoke("ShowFrame", comixData[framePointer].delayBeforeShow);
    }

    private void ShowFrame()
    {
        currentFrame = comixData[framePointer].frame;
        currentComixFadingSpeed = comixData[framePointer].showingSpeed;
        StartCoroutine("ShowingFrame");
    }

    IEnumerator ShowingFrame()
    {
        while (currentFrame.color.a < 1f)
        {
            // Alpha rises by showingSpeed each frame and can end above 1, e.g. a speed of 0.3
            // gives 0.3, 0.6, 0.9, 1.2.
            currentFrame.color = new Color(1f, 1f, 1f, currentFrame.color.a + currentComixFadingSpeed);
            yield return new WaitForEndOfFrame();
        }
        framePointer++;
        // After the last frame, SkipAll runs after delayBeforeCloseButton and shows the close
        // button.
        if (framePointer == comixData.Length) Invoke("SkipAll", delayBeforeCloseButton);
        else DelayBeforeNextFrame();
    }

    private void SkipAll()
    {
        isComixShowing = false;
        // Cancels the pending ShowFrame and SkipAll calls and stops the fade, so no frame appears
        // after skipping and SkipAll cannot run twice.
        CancelInvoke("ShowFrame");
        CancelInvoke("SkipAll");
        StopAllCoroutines();
        foreach (ComixFrameData frame in comixData) frame.frame.color = new Color(1f, 1f, 1f, 1f);
        closeComixButton.SetActive(true);
    }

    void Update()
    {
        // Once isComixShowing is false, clicks are ignored and only the close button acts.
        if (canSkipComix && isComixShowing)
            if (Input.GetMouseButtonUp(0)) SkipAll();
    }

    public void CloseComixHandler()
    {
        SoundManager.Instance.PlaySound("anyButtonsPressure", false, false, true);
        // Restores normal time before leaving, whatever time scale was in use.
        Time.timeScale = 1f;
        FadeOut(true);
    }

    private void LoadSceneToOpen()
    {
        // The ad scene reads the stored current level to know which level to load after the ad.
        InterstitialAdScene.levelToLoadAfterAd = JKPlayerPrefs.Instance.GetString(Constants.CURRENT_LEVEL_KEY);
        InterstitialAdScene.adToShow = AdsController.AdType.INTERSTICIAL;
        SceneManager.LoadScene(Constants.AD_SCENE_NAME);
    }

    private void LoadLevelSelector()
    {
        LevelSelectorController.noNeedToSelectPageWithCurrentLevel = true;
        // Opens the selector on the room that matches this comic's number.
        LevelSelectorController.numRoom = comixNumber;
        SceneManager.LoadScene(MainFile.Instance.levelSelectorScene);
    }

    public override void AndroidBackButtonPressed()
    {
        if (GameManager.gameState == GameState.LEVEL_COMIX && canSkipComix)
        {
            // The first back press skips to the full comic; the next one closes it like the close
            // button.
            if (isComixShowing) SkipAll();
            else CloseComixHandler();
        }
    }
}
