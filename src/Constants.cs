/*
 * Shared values for the whole game, kept as static members of a component: notification names,
 * PlayerPrefs key strings, timing, layout and scale values, atlas and resource names. Most are
 * compile-time constants. DEBUG, the two atlas arrays and FULL_STAR_COLOR are static fields and
 * can be changed at runtime.
 */
using UnityEngine;

public class Constants : MonoBehaviour {
	/// <summary>
	/// A static field, not a constant, so it can be switched at runtime; when false, Debug_AutoKill
	/// destroys its own object in Awake.
	/// </summary>
	public static bool DEBUG = false;
	public const string version = "0.1";
	public const int bundleVersionCode = 1;
	
	public const int DEBUG_VERSION = 559;

    public const float LOW_DEVICE_FRONTIER = 1334f;

    //Notification constants
    public const string ANIMATION_PAUSE_NOTIFY = "ANIMATION_PAUSE_NOTIFY";
	public const string PAUSE_LEVEL_NOTIFY = "PAUSE_LEVEL_NOTIFY";
	public const string RESUME_LEVEL_NOTIFY = "RESUME_LEVEL_NOTIFY";
	public const string ANIMATION_RESUME_NOTIFY = "ANIMATION_RESUME_NOTIFY";
	public const string USE_HELMET_NOTIFY = "USE_HELMET_NOTIFY";
	public const string STOP_LOOPED_SOUND_NOTIFY = "STOP_LOOPED_SOUND_NOTIFY";
    public const string UPDATE_GLOBAL_TIME_COUNTER_NOTIFY = "UPDATE_GLOBAL_TIME_COUNTER_NOTIFY";
    public const string ICLOUD_CHANGED_NOTIFY = "ICLOUD_CHANGED_NOTIFY";

    //PlayerPref keys
    public const string INITED_KEY = "INITED_KEY";
    public const string GAME_WAS_STARTED_SECOND_TIME_KEY = "GAME_WAS_STARTED_SECOND_TIME_KEY";
    public const string WAS_SHOWED_TUTOR_ABOUT_STAR_KEY = "WAS_SHOWED_TUTOR_ABOUT_STAR_KEY";
    public const string USE_GARDEROB_ORANGE_IN_LEVELS_KEY = "USE_GARDEROB_ORANGE_IN_LEVELS_KEY";
    public const string CAP_FOR_ORANGE_KEY = "CAP_FOR_ORANGE_KEY";
    public const string BODY_FOR_ORANGE_KEY = "BODY_FOR_ORANGE_KEY";
    public const string GLASSES_FOR_ORANGE_KEY = "GLASSES_FOR_ORANGE_KEY";
    public const string SUBJECT_FOR_ORANGE_KEY = "SUBJECT_FOR_ORANGE_KEY";
    public const string WAS_TRIED_TO_LOGIN_IN_SOCIAL_KEY = "WAS_TRIED_TO_LOGIN_IN_SOCIAL_KEY";
    public const string SHOULD_TO_LOGIN_IN_SOCIAL_KEY = "SHOULD_TO_LOGIN_IN_SOCIAL_KEY";
    public const string SAVED_ORANGES_KEY = "SAVED_ORANGES_KEY";
    public const string FRAME_GARDEROB_KEY = "FRAME_GARDEROB_KEY";
    public const string BG_GARDEROB_KEY = "BG_GARDEROB_KEY";
    /// <summary>
    /// ComixController reads this key through JKPlayerPrefs to pass the current level to the ad
    /// scene.
    /// </summary>
    public const string CURRENT_LEVEL_KEY = "Cov_Oran_CURRENT_LEVEL_KEY";
    public const string IS_CURRENT_LEVEL_WAS_SET_KEY = "IS_CURRENT_LEVEL_WAS_SET_KEY";
    public const string FIRST_PRESS_PLAY_BUTTON = "FIRST_PRESS_PLAY_BUTTON";
    public const string CLOTH_WAS_CHANGED_KEY = "CLOTH_WAS_CHANGED_KEY";
    public const string OTHER_VERSION_BUTTON_WAS_PRESSED_KEY = "OTHER_VERSION_BUTTON_WAS_PRESSED_KEY";
    public const string RPM_VERSION_BUTTON_WAS_PRESSED_KEY = "RPM_VERSION_BUTTON_WAS_PRESSED_KEY";
    public const string TIMES_GAME_STARTED_KEY = "TIMES_GAME_STARTED_KEY";
    public const string WAS_SYNCED_ONCE_KEY = "WAS_SYNCED_ONCE_KEY";
    public const string HELMETS_KEY = "SYSTEM_ERASE_FUNCTION";
    public const string GOT_HELMETS_KEY = "SYSTEM_SG_ERASE_FUNCTIONs";
    public const string SPENT_HELMETS_KEY = "SYSTEM_S_ERASE_FUNCTION";
    public const string TOTAL_ANIMAL_STARS_KEY = "TOTAL_ANIMAL_STARS_KEY";
    public const string TOTAL_TIME_STARS_KEY = "TOTAL_TIME_STARS_KEY";
    public const string CREATED_ORANGE_KEY = "CREATED_ORANGE_KEY";
    public const string FACEBOOK_PRESSED_KEY = "FACEBOOK_PRESSED_KEY";
    public const string OLD_SAVES_IMPORTED_KEY = "OLD_SAVES_IMPORTED_KEY";
    /// <summary>
    /// Only the stored string matters here, not the constant's name.
    /// </summary>
    public const string HAS_UNLIMITED_HELMETS = "SYSTEM_ERASE_FUNCTION_VERSION_2";
    public const string HAS_UNLOCK_ALL_WORLDS = "SYSTEM_ERASE_FUNCTION_CRITICAL_3";
    public const string HAS_REMOVE_ADS = "SYSTEM_ERASE_FUNCTION_INTEL_41";
    public const string MESSAGE_ABOUT_HELMETS_WHEN_ONLY_ONE_HELMET_WAS_KEY = "MESSAGE_ABOUT_HELMETS_WHEN_ONLY_ONE_HELMET_WAS_KEY";
    public const string MUSIC_OPTION_KEY = "MUSIC_OPTION_KEY";
    public const string SOUNDS_OPTION_KEY = "SOUNDS_OPTION_KEY";
    public const string LAST_TIME_REWARDED_VIDEO_KEY = "LAST_TIME_REWARDED_VIDEO_KEY";
    /// <summary>
    /// Ends with an underscore so an identifier can be appended to form a separate key for each
    /// achievement.
    /// </summary>
    public const string ACHIEVEMENT_PREFIX = "ACHIEVEMENT_PREFIX_KEY_";
    public const string WAS_RATED = "SYS_DEBUG_ER39_KEY_";
    public const string WAS_RATED_LOCAL = "SYS_DEBUG_ER391_KEY_";
    public const string WAS_ASKED_ABOUT_PROGRESS_INCLOUD = "WAS_ASKED_ABOUT_PROGRESS_INCLOUD_KEY";
    public const string GOT_FREE_NOTIFY_HELMET = "GOT_FREE_NOTIFY_HELMET_KEY";
    public const string CAN_SEND_ICLOUD_KEY = "CAN_SEND_ICLOUD_KEY";
    public const string WAS_ASKED_ABOUT_PROGRESS_FLAG = "SPECIAL_ICLOUD_KEY";
    public const string DEVICE_ID_KEY = "DEVICE_ID_KEY";
    public const string SHOULD_SHOW_VIDEO_IN_LEVELSELECTOR_KEY = "SHOULD_SHOW_VIDEO_IN_LEVELSELECTOR_KEY";
    public const string PRIHOD_LOST_DEVICE = "prih_initdebugsession";
    public const string RASHOD_LOST_DEVICE = "rash_initdebugsession";
    /// <summary>
    /// The trailing digit is part of the stored key, so changing it makes the game read a new,
    /// unset key.
    /// </summary>
    public const string TUTOR_ABOUT_HELMETS_WAS_SHOWED_KEY = "TUTOR_ABOUT_HELMETS_WAS_SHOWED_KEY5";

	public const float MIN_VOLUME = -80;

    public const int SECONDS_BETWEEN_REWARDED_VIDEO = 21600; //60 * 60 * 6;

    /// <summary>
    /// CreditsController waits this long between its scroll updates, which gives about 33 steps per
    /// second.
    /// </summary>
    public const float DELAY_BETWEEN_FRAMES = 0.03f;
	/// <summary>
	/// Written as a ratio that evaluates to 1.2.
	/// </summary>
	public const float DELAY_BEFORE_NEXT_ROOM_SLIDE = 1200f / 1000f;

	public const float topPosPanelY = 610f;
	public const float speedPanelOpening = 55f;
	public const float fadingSpeed = 0.045f;

    public const int REWARDED_VIDEO_HELMETS = 1;
    /// <summary>
    /// Number of levels shown on each level-selector page.
    /// </summary>
    public const int LEVELS_ON_PAGE = 20;
    public const int SHARE_HELMETS = 3;

    /// <summary>
    /// ComixController loads this scene by name, so it must match the scene's name in the build.
    /// </summary>
    public const string AD_SCENE_NAME = "adScene";
    public const float LOADING_INDICATOR_SPEED = 7f;
    public const string ADDING_FOR_CLOUD_NAME = "cocldt36";

    //Geometric constant
    public const float SCALE_FOR_OBJECTS = 0.004385965f;
    public const float SCALE_FOR_COORDS = 114f;
    public const float DEAD_Y = -5.03f;

    public const string COMMON_ATLASES = "cmm";
    public const string LEVEL_ATLASES = "lvl";
    public const string MENU_ATLASES = "menu";
    public const string GARDEROB_ATLASES = "grd";

    /// <summary>
    /// Two atlas names per quality level. The arrays are static fields, so their contents can be
    /// changed at runtime.
    /// </summary>
    public static string[] atlasesSD = new string[2] { "allCO2_2048_0", "allCO2_2048_1" };
    public static string[] atlasesHD = new string[2] { "allCO2_4096_0", "allCO2_4096_1" };

    public const string ANIM_FILES_PREFIX = "animjk_";
    public const string WORLDS_PREFABS_PREFIX = "spritesHolderW";

    /// <summary>
    /// Static rather than const, because Color32 cannot be a compile-time constant.
    /// </summary>
    public static Color32 FULL_STAR_COLOR = new Color32(255, 254, 0, 255);

    /// <summary>
    /// A folder prefix that ends with a slash so file names can be appended directly.
    /// </summary>
    public const string LOCALIZATION_DIR_PATH = "localization/";
    public const string SUB_TITLE_IMG_PATH = "localization/titles/title_journey_";
}
