/*
 * Bootstraps the game: on Awake it classifies the device as low or high, creates localization,
 * prepares the saved progress, optionally imports saves from an older install through a native
 * callback, and only then finishes setup and loads the first scene. The object persists across
 * scenes and afterwards handles purchase results, cloud and rating messages, local notification
 * scheduling on pause and resume, and a once-per-second global time tick. The static Instance and
 * sceneAfterGMInit let any scene redirect startup through the init scene and come back to itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
/// <summary>
/// Assigned in Awake, so it stays null until the init scene has run.
/// </summary>
public static GameManager Instance;

/// <summary>
/// Starts true and is only set to false in Awake.
/// </summary>
public static bool highDevice=true;

	/// <summary>
	/// Scene requested before the manager existed; loaded and cleared at the end of
	/// ContinueLoadGameManager1, otherwise the main menu loads.
	/// </summary>
	public static string sceneAfterGMInit;

public static GameState gameState;

public Font commonFont;
public Font arialFont;
public LanguagesList debugLanguage;

public TextAsset creditsFile;

/***	RATING VARIABLES	***/
public GameObject ratingPopupPrefab;
public HDTextureAndSpritesHolder spritesHolder;
/// <summary>
/// Filled from the native query in ContinueLoadGameManager1.
/// </summary>
public bool isDeviceCanShowNativeRating;
/***	---	***/

/**	SOUND VARIABLES	**/
public SoundManager soundManager;

string[] gameTextures = {
};

/// <summary>
/// Continuation saved by DealWithOldSaves and run by whichever native callback answers.
/// </summary>
System.Action tempAction;

	/// <summary>
	/// Set only by a debug schedule, so repeated debug requests are ignored until the next pause or
	/// resume clears it.
	/// </summary>
	bool debugNotifyWasSet;
	/// <summary>
	/// Guards OnApplicationPause from scheduling notifications before native registration has
	/// happened.
	/// </summary>
	bool localNotifiesRegistered;

/***	---	***/

public static bool IsGMCreatedAndCreateIfNotAndLoadScene(string _scene)
{
	// Returns false when the caller's scene is being replaced by the init scene; the requested
	// scene loads again once startup completes.
	if(Instance==null){
		sceneAfterGMInit = _scene;
		SceneManager.LoadScene (MainFile.Instance.initScene);
		return false;
	}else
		return true;
}

void Awake()
{
	Instance = this;
	Debug.Log (Application.companyName);
	Debug.Log (Application.cloudProjectId);
	Debug.Log ("Initializing Game Manager");
	Application.targetFrameRate = 60;
	Debug.Log ("max texture: "+SystemInfo.maxTextureSize);
	Debug.Log ("screen width: "+Screen.width);
	Debug.Log ("screen height: "+Screen.height);

	var deviceParams = new Dictionary<string, object>();
	deviceParams.Add ("width", Screen.width);
	deviceParams.Add ("height", Screen.height);
	JKUtils.SendAnalytic ("Device Screen", deviceParams);

	// Low device when the maximum texture size is exactly 2048, or when both screen sides are
	// below the frontier; one side above it is enough for high if the texture limit allows.
	if (SystemInfo.maxTextureSize == 2048 || (Screen.width<Constants.LOW_DEVICE_FRONTIER&&Screen.height<Constants.LOW_DEVICE_FRONTIER)) {
		Debug.Log ("this is low device");
		JKUtils.SendAnalytic ("Low Device");
		highDevice = false;
	} else {
		Debug.Log ("this is high device");
		JKUtils.SendAnalytic ("High Device");
		highDevice = true;
		// Only high devices preload the HD common sprites here.
		AnimationsStorage.LoadSprites ("spritesHolderCommonGame_HD", false);
	}
	// Creation of LocalizationController
	new LocalizationController (commonFont, arialFont, debugLanguage);

	// Saves must exist before old-save import, which writes into them.
	InitSaves ();

	// Startup continues in ContinueLoadGameManager1 either at once or later from a native
	// callback, so nothing after this line may depend on it having run.
	DealWithOldSaves (ContinueLoadGameManager1);
}

void Start(){
	soundManager.SetMusicActivity ();
	soundManager.SetSoundsActivity ();
}

void ContinueLoadGameManager1(){
	soundManager.Init ();
	CloudController.Instance.SetIosGameCloudKey ();
    // Part 1 starts music during init; part 2 starts it only on the way to the main menu.
    if (MainFile.Instance.part == 1) {
        AnimationsStorage.LoadAnimation(string.Empty);

        Debug.Log("Play music for first version");
        soundManager.PlayMusic(0, true);
    }
    AnimationsStorage.LoadAnimation("orange");
    JNIController.RegisterLocalNotifications();
    // Notifications left from a previous session are cleared; new ones are scheduled only when the
    // app is paused.
    JNIController.CancelAllLocalNotify();
    localNotifiesRegistered = true;
    CreditsController.FillCreditData(creditsFile.text);
    JKGameServices.Instance.InitGameServices();
    CloudController.Instance.HandleCloudHelmetsSync(false);
	isDeviceCanShowNativeRating = JNIController.CanShowNativeRatingWindow ();
	StartCoroutine (RealTimeCounter ());
    // Must happen before the scene load below, or this manager would be destroyed with the init
    // scene.
    DontDestroyOnLoad(gameObject);
	if (sceneAfterGMInit!=null){
		soundManager.Init ();
		soundManager.SetMusicActivity ();
		soundManager.SetSoundsActivity ();
		SceneManager.LoadScene (sceneAfterGMInit);
		sceneAfterGMInit = null;
	}else{
        if (MainFile.Instance.part == 2) {
            Debug.Log("Play main menu music for second version");
            soundManager.PlayMusic(0, true);
        }
        Debug.Log ("Load main menu scene");
		SceneManager.LoadScene (MainFile.Instance.mainMenuScene);
	}
}

void DealWithOldSaves(System.Action _action){
	Debug.Log ("Try to deal with old saves");
	// The imported flag is written before the native request, so the import is attempted once even
	// if no callback ever arrives.
	if (!JKPlayerPrefs.Instance.HasKey (Constants.OLD_SAVES_IMPORTED_KEY)) {
		tempAction = _action;
		Debug.Log ("Old saves was not imported. Importing");
		JKPlayerPrefs.Instance.SetBool (Constants.OLD_SAVES_IMPORTED_KEY, true);
        if (MainFile.Instance.nameGame == "CO1_Android") {
            // The method names passed are looked up on the object named GameManager, so renaming
            // the callbacks below breaks the import.
            JNIController.GetSavesStringAndroid ("GotStringFromAndroid", "GameManager", MainFile.Instance.androidSavesFileName, "NoOldSaves");
		}
        else if (MainFile.Instance.nameGame == "CO2_Android") {
            JNIController.GetSavesStringAndroid ("GotStringFromAndroid", "GameManager", MainFile.Instance.androidSavesFileName, "NoOldSaves");
        }
        else if(MainFile.Instance.nameGame == "CO1_IOSPaidHD" || MainFile.Instance.nameGame == "CO1_IOSPaid"){
            JNIController.GetSavesStringIOSHD("GameManager", "GotStringFromIOSCO1");
        }
        else if (MainFile.Instance.nameGame == "CO2_IOSPaid") {
            JNIController.GetSavesStringIOSCO2("GameManager", "GotStringFromIOSCO2");
        }
        else {
            Debug.Log ("This version doesn't need any old saver importing");
			// Versions with nothing to import continue synchronously.
			_action ();
		}
	} else {
		Debug.Log ("Old saves was imported before");
		_action ();
	}
}

void NoOldSaves(string txt){
	tempAction ();
}

void GotStringFromAndroid(string txt){
	// The native string is decrypted before being applied; tempAction then resumes startup.
	SavesManager.ApplyAndroidSaves (SavesManager.DecryptAndroidSaves (txt));
	tempAction ();
}

void GotStringFromIOSCO1(string txt){
	Debug.Log ("this is from ios hd:");
	SavesManager.ApplyIOSCO1Saves (txt);
	tempAction ();
}

void GotStringFromIOSCO2(string txt){
	Debug.Log ("this is from ios hd:");
	SavesManager.ApplyIOSCO2Saves (txt);
	tempAction ();
}

IEnumerator RealTimeCounter(){
	// Runs for the lifetime of the object; WaitForSecondsRealtime keeps the tick at one real
	// second even when time scale is zero.
	while (true) {
		NotificationCenter.getI.postNotification (Constants.UPDATE_GLOBAL_TIME_COUNTER_NOTIFY, gameObject);
		yield return new WaitForSecondsRealtime (1);
	}
}

public void InitSaves()
{
    Debug.Log("Try to initialize saves");
    // The marker lives in Unity PlayerPrefs under a key that includes DEBUG_VERSION, so changing
    // that constant erases progress on the next launch.
    if (!PlayerPrefs.HasKey(Constants.INITED_KEY + Constants.DEBUG_VERSION))
    {
        Debug.Log("No saves. Create one");
		JKPlayerPrefs.Instance.EraseProgress();
        InitialSaves();
    }else
    {
        Debug.Log("Game already has saves");
		JKPlayerPrefs.Instance.SetBool (Constants.GAME_WAS_STARTED_SECOND_TIME_KEY, true);
		JKPlayerPrefs.Instance.IncreaseValue (Constants.TIMES_GAME_STARTED_KEY, 1);
    }
		// Runs for both branches, so first-run defaults and the start counter are persisted
		// together.
		JKPlayerPrefs.Instance.Save ();
}

public void InitialSaves()
{
    PlayerPrefs.SetInt(Constants.INITED_KEY + Constants.DEBUG_VERSION,1);
    // Level entries use the form state#value; the first level starts as 0#1.
    JKPlayerPrefs.Instance.SetString(MainFile.Instance.firstLevel, 0 + "#" + 1);
    JKPlayerPrefs.Instance.SetString(Constants.CURRENT_LEVEL_KEY, MainFile.Instance.firstLevel);
    JKPlayerPrefs.Instance.SetBool(Constants.USE_GARDEROB_ORANGE_IN_LEVELS_KEY, false);
    JKPlayerPrefs.Instance.SetBool(Constants.FIRST_PRESS_PLAY_BUTTON, false);
    JKPlayerPrefs.Instance.SetInt("SYSTEM_ERASE_FUNCTION", 0);
    JKPlayerPrefs.Instance.SetBool("SYSTEM_ERASE_FUNCTION_VERSION_2", false);
		JKPlayerPrefs.Instance.SetBool("SYSTEM_ERASE_FUNCTION_CRITICAL_3", false);
    // Starts true in builds without ads, the same key RemoveAdsBought sets.
    JKPlayerPrefs.Instance.SetBool("SYSTEM_ERASE_FUNCTION_INTEL_41", (!MainFile.Instance.withAd));
    JKPlayerPrefs.Instance.SetBool(Constants.MESSAGE_ABOUT_HELMETS_WHEN_ONLY_ONE_HELMET_WAS_KEY, false);
    JKPlayerPrefs.Instance.SetString(Constants.CAP_FOR_ORANGE_KEY, string.Empty);
    JKPlayerPrefs.Instance.SetString(Constants.BODY_FOR_ORANGE_KEY, string.Empty);
    JKPlayerPrefs.Instance.SetString(Constants.GLASSES_FOR_ORANGE_KEY, string.Empty);
    JKPlayerPrefs.Instance.SetString(Constants.SUBJECT_FOR_ORANGE_KEY, string.Empty);
    JKPlayerPrefs.Instance.SetBool(Constants.WAS_SHOWED_TUTOR_ABOUT_STAR_KEY, false);
    JKPlayerPrefs.Instance.SetBool(Constants.MUSIC_OPTION_KEY, true);
    JKPlayerPrefs.Instance.SetBool(Constants.SOUNDS_OPTION_KEY, true);
    JKPlayerPrefs.Instance.SetString(Constants.LAST_TIME_REWARDED_VIDEO_KEY, "-1");
    JKPlayerPrefs.Instance.SetInt(Constants.TOTAL_ANIMAL_STARS_KEY, 0);
    JKPlayerPrefs.Instance.SetInt(Constants.TOTAL_TIME_STARS_KEY, 0);
    JKPlayerPrefs.Instance.SetBool("SYS_DEBUG_ER39_KEY_", false);
    JKPlayerPrefs.Instance.SetBool("SYS_DEBUG_ER391_KEY_", false);
    JKPlayerPrefs.Instance.SetBool(Constants.GOT_FREE_NOTIFY_HELMET, false);
		JKPlayerPrefs.Instance.SetBool (Constants.CAN_SEND_ICLOUD_KEY, true);
		JKPlayerPrefs.Instance.SetBool (Constants.WAS_ASKED_ABOUT_PROGRESS_FLAG, false);
		JKPlayerPrefs.Instance.SetBool (Constants.WAS_SYNCED_ONCE_KEY, false);
		JKPlayerPrefs.Instance.SetBool (Constants.SHOULD_SHOW_VIDEO_IN_LEVELSELECTOR_KEY, false);
		JKPlayerPrefs.Instance.SetBool (Constants.OTHER_VERSION_BUTTON_WAS_PRESSED_KEY, false);
		JKPlayerPrefs.Instance.SetBool (Constants.RPM_VERSION_BUTTON_WAS_PRESSED_KEY, false);
		JKPlayerPrefs.Instance.SetInt ("SYSTEM_SG_ERASE_FUNCTIONs", 0);
		JKPlayerPrefs.Instance.SetInt ("SYSTEM_S_ERASE_FUNCTION", 0);
		// Starts at 1 because this run counts as the first start; later runs add 1 in InitSaves.
		JKPlayerPrefs.Instance.SetInt (Constants.TIMES_GAME_STARTED_KEY, 1);
		JKPlayerPrefs.Instance.SetBool (Constants.WAS_ASKED_ABOUT_PROGRESS_INCLOUD, false);
		JKPlayerPrefs.Instance.SetBool (Constants.CLOTH_WAS_CHANGED_KEY, false);
}

public void SmallPackBought(){
    Debug.Log("bought small pack");
		JKUtils.SendAnalytic ("Bought small pack");
		SoundManager.Instance.PlaySound ("purchase");
		// Adds 5 to the stored counter; BigPackBought adds 15 to the same key.
		JKPlayerPrefs.Instance.SetInt ("SYSTEM_SG_ERASE_FUNCTIONs", JKPlayerPrefs.Instance.GetInt ("SYSTEM_SG_ERASE_FUNCTIONs") + 5);
		CloudController.Instance.HandleCloudHelmetsSync ();
}

public void BigPackBought(){
    Debug.Log("bought big pack");
		JKUtils.SendAnalytic ("Bought big pack");
		SoundManager.Instance.PlaySound ("purchase");
		JKPlayerPrefs.Instance.SetInt ("SYSTEM_SG_ERASE_FUNCTIONs", JKPlayerPrefs.Instance.GetInt ("SYSTEM_SG_ERASE_FUNCTIONs") + 15);
		CloudController.Instance.HandleCloudHelmetsSync ();
}

public void UnlimitedHelmetsBought(){
	Debug.Log ("bought unlim bombs");
		JKUtils.SendAnalytic ("Bought unlimited helmets");
		SoundManager.Instance.PlaySound ("purchase");
		// Sets the flag InitialSaves created as false, then syncs and saves immediately.
		JKPlayerPrefs.Instance.SetBool ("SYSTEM_ERASE_FUNCTION_VERSION_2", true);
		CloudController.Instance.SyncCloud ();
		JKPlayerPrefs.Instance.Save ();
}

public void UnlockAllWorldsBought(){
	Debug.Log ("bought unlock all worlds");
		JKUtils.SendAnalytic ("Bought unlock all worlds");
		SoundManager.Instance.PlaySound ("purchase");
		JKPlayerPrefs.Instance.SetBool ("SYSTEM_ERASE_FUNCTION_CRITICAL_3", true);
		UnlockAllWorldsHandler ();
}

	/// <summary>
	/// Shared by the purchase path and any other caller; refreshes the room selector only if one is
	/// currently loaded.
	/// </summary>
	public void UnlockAllWorldsHandler(){
		ManageUnlockingAllWorlds ();
		if (RoomSelectorController.Instance != null) {
			RoomSelectorController.Instance.UpdateRoomSelector ();
		}
		CloudController.Instance.SyncCloud ();
		JKPlayerPrefs.Instance.Save ();
	}

	public void ManageUnlockingAllWorlds(){
		// Scans keys prefixLevel+2-1, prefixLevel+3-1 and so on, stopping at the first world whose
		// first level has no saved entry; world 1 is never touched.
		int i = 2;
		while (true) {
			string key = MainFile.Instance.prefixLevel + i + "-1";
			if (!JKPlayerPrefs.Instance.HasKey (key))
				break;
			if (JKUtils.GetLevelFromPrefs(key).state == LevelSaveState.CLOSED) {
				// Closed entries are rewritten as CLOSED#1; entries in any other state are left as
				// they are.
				JKPlayerPrefs.Instance.SetString (key, (int)LevelSaveState.CLOSED + "#" + 1);
			}
		i++;
		}
	}

public void RemoveAdsBought(){
	Debug.Log ("bought remove ads");
		JKUtils.SendAnalytic ("Bought remove ads");
		SoundManager.Instance.PlaySound ("purchase");
		JKPlayerPrefs.Instance.SetBool ("SYSTEM_ERASE_FUNCTION_INTEL_41", true);
		CloudController.Instance.SyncCloud ();
		JKPlayerPrefs.Instance.Save ();
	}

public int GetSecondsSinceLastStoreTimeForRewardedVideo(){
		System.DateTime now = System.DateTime.Now;
		long prevTime = 0;
		if (JKPlayerPrefs.Instance.HasKey (Constants.LAST_TIME_REWARDED_VIDEO_KEY)) {
			// The stored string is parsed as a 64-bit DateTime binary value; with no key, 0 is
			// used.
			prevTime = Convert.ToInt64 (JKPlayerPrefs.Instance.GetString (Constants.LAST_TIME_REWARDED_VIDEO_KEY));
        }
        System.DateTime prev = System.DateTime.FromBinary(prevTime);
		// Fractional seconds are dropped by the int cast.
		return (int)(now.Subtract (prev)).TotalSeconds;
}

public void StoreCloudStringFromOldVersion(string _string){
	// Old-format cloud data is converted first, then stored like a new string.
	StoreCloudString (SavesManager.ConvertOldIOSCloudDataToNew (_string));
}

public void StoreCloudString(string _string){
	CloudController.Instance.StoreCloudString (_string);
}

public void iCloudMessageOk(){
	CloudController.Instance.iCloudMessageOk ();
}

public void iCloudMessageNo(){
	CloudController.Instance.iCloudMessageNo ();
}

public void EmptyMethod(){
}

public void SetLocalNotifycations(bool debug){
	if (debugNotifyWasSet)
		return;
	// Clears earlier schedules so only one notification is pending.
	JNIController.CancelAllLocalNotify ();
	// A day in seconds; the notification is scheduled at three times this, 259200 seconds, or 180
	// seconds in debug mode.
	int timer = 60 * 60 * 24;
	if (debug) {
		timer = 60;
		debugNotifyWasSet = true;
	}
    // The body text comes from localization each time, so it follows the current language.
    JNIController.SetShceduledNotify("Cover Orange", LocalizationController.Instance.GetLocalizedString("_loc_notification1").text, timer *3, 1);
}

void OnApplicationPause(bool pause){
	if (pause) {
		// A level is paused only while the tracked game state is LEVEL.
		if (gameState == GameState.LEVEL) {
			LevelControllerCO2.Instance.PauseLevel (true);
		}
		if (localNotifiesRegistered) {
			SetLocalNotifycations (false);
			// Cleared after scheduling so a debug schedule does not block the next real one.
			debugNotifyWasSet = false;
		}
	} else {
		// On resume, pending notifications are dropped because the player is back.
		JNIController.CancelAllLocalNotify ();
		debugNotifyWasSet = false;
		if(LevelControllerCO2.Instance!=null&&LevelControllerCO2.returnInGameToShowThanksForRating)
			LevelControllerCO2.Instance.ThanksForRating ();
		// The music check runs 2 seconds after resume rather than immediately.
		Invoke ("DelayedChekingPlayerMusic",2f);
	}
}

void DelayedChekingPlayerMusic(){
	SoundManager.Instance.SetMusicSettingByIpodMusic (true);
}

void OnDestroy()
{
		// Persists any changes that were not saved explicitly before the object is destroyed.
		JKPlayerPrefs.Instance.Save ();
}

void OnApplicationQuit(){
}
}
