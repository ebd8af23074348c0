// Old saves, progress strings, helmets, cloud sync, notifications.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Helpers for the saves tests: starting again on a kept saves folder, and writing, reading or
/// building level save strings.
/// </summary>
public static class SavesScene
{
	public static JKPlayerPrefs Prefs => JKPlayerPrefs.Instance;

	/// <summary>A new start of the app on the given saves folder (a new engine, the same files).</summary>
	public static GameObject StartIn(string data)
	{
		// Fresh makes a new folder; Host.Reset then points the new engine back at data, so Start
		// reads the earlier files.
		Play.Fresh();
		Host.Reset(data);
		return Play.Start();
	}

	/// <summary>
	/// The raw save string of a level such as 1-1, under MainFile's level prefix.
	/// </summary>
	public static string Level(string roomLevel) => Prefs.GetString(MainFile.Instance.prefixLevel + roomLevel);

	public static void SetLevel(string roomLevel, int score, LevelSaveState state) =>
		Prefs.SetString(MainFile.Instance.prefixLevel + roomLevel, LevelFromSave.CreateString(new LevelFromSave(score, state)));

	/// <summary>
	/// The string a level save with this score and state is expected to have, for comparison with
	/// Level.
	/// </summary>
	public static string Of(int score, LevelSaveState state) => LevelFromSave.CreateString(new LevelFromSave(score, state));

	/// <summary>This game's save in the saved-games store, parsed.</summary>
	public static Dictionary<string, string> Cloud() =>
		Prefs.ParseDataString(PlayGamesPlatform.Instance.SavedGame.Read(MainFile.Instance.nameGame + Constants.ADDING_FOR_CLOUD_NAME));

	/// <summary>The old Android saves file as the old version wrote it: each character 3 code points up.</summary>
	public static string EncodeAndroid(string xml) => new string(xml.Select(c => (char)(c + 3)).ToArray());
}

public class SavesTests
{
	static JKPlayerPrefs Prefs => SavesScene.Prefs;
	/// <summary>
	/// The current helmet count, which the asserts work out as 3 initial plus the got counts minus
	/// the spent counts.
	/// </summary>
	static int Helmets => Prefs.GetInt(Constants.HELMETS_KEY);

	[Fact]
	public void SavesOldAndroidFileIsMergedAtFirstStartOnly()
	{
		string data = Play.Fresh();
		string xml = "<saves><s music=\"no\"/><s COUNT_OF_GOTTEN_ANIMAL_STARS_KEY=\"4\"/><s countHelmetsKey=\"8\"/><s grdrCap=\"cap3\"/>"
			+ "<gp><lv l=\"1-1\" w=\"900$3$2\"/><lv l=\"1-2\" w=\"300$0$1\"/><lv l=\"1-3\" w=\"0$0$3\"/></gp></saves>";
		// Written into the new folder before Start, so that the first start finds the file.
		File.WriteAllText(Path.Combine(data, MainFile.Instance.androidSavesFileName), SavesScene.EncodeAndroid(xml));
		Play.Start();

		Assert.Equal(SavesScene.Of(900, LevelSaveState.STAR_3), SavesScene.Level("1-1"));
		Assert.Equal(SavesScene.Of(300, LevelSaveState.OPENED), SavesScene.Level("1-2"));
		Assert.Equal(SavesScene.Of(0, LevelSaveState.HELMET), SavesScene.Level("1-3"));
		Assert.False(Prefs.GetBool(Constants.MUSIC_OPTION_KEY));
		Assert.Equal("cap3_staticMovieClip", Prefs.GetString(Constants.CAP_FOR_ORANGE_KEY));
		// 8 helmets over the 3 initial ones leave 5 recorded as got.
		Assert.Equal(5, Prefs.GetInt(Constants.GOT_HELMETS_KEY));
		Assert.Equal(8, Helmets);
		Assert.Empty(Host.Exceptions);

		// The file is still there at the next start: it is not imported again.
		SavesScene.StartIn(data);
		// The values stay as first imported: 8 helmets, not 13.
		Assert.Equal(4, Prefs.GetInt(Constants.TOTAL_ANIMAL_STARS_KEY));
		Assert.Equal(8, Helmets);
	}

	[Fact]
	public void SavesAndroidMergeKeepsTheHigherLevelAndSplitsHelmets()
	{
		SavesScene.StartIn(Play.Fresh());
		SavesScene.SetLevel("1-1", 1200, LevelSaveState.STAR_2);
		string xml = "<saves><s countHelmetsKey=\"1\"/><gp><lv l=\"1-1\" w=\"900$1$2\"/><lv l=\"1-2\" w=\"50$3$0\"/></gp></saves>";
		// Decodes and applies the XML directly, without a new start.
		SavesManager.ApplyAndroidSaves(SavesManager.DecryptAndroidSaves(SavesScene.EncodeAndroid(xml)));

		// 1-1 keeps the local 1200 STAR_2 over the file's 900, and 1-2 is taken from the file. The
		// file's 1 helmet against the 3 initial ones is recorded as 2 spent.
		Assert.Equal(SavesScene.Of(1200, LevelSaveState.STAR_2), SavesScene.Level("1-1"));
		Assert.Equal(SavesScene.Of(50, LevelSaveState.STAR_3), SavesScene.Level("1-2"));
		Assert.Equal(2, Prefs.GetInt(Constants.SPENT_HELMETS_KEY));

		// The first part counts state 2 as completed and ignores the prize.
		MainFile.Instance.part = 1;
		// The same w values read differently under part 1: state 1 becomes STAR_3 and 3 becomes
		// CLOSED.
		SavesManager.ApplyAndroidSaves("<saves><gp><lv l=\"1-3\" w=\"10$1$2\"/><lv l=\"1-4\" w=\"0$3$0\"/></gp></saves>");
		Assert.Equal(SavesScene.Of(10, LevelSaveState.STAR_3), SavesScene.Level("1-3"));
		Assert.Equal(SavesScene.Of(0, LevelSaveState.CLOSED), SavesScene.Level("1-4"));
	}

	[Fact]
	public void SavesOldIOSSavesAndCloudDumpReachTheGameManager()
	{
		Play.Fresh();
		// The game name is set before the first scene, so start waits for the plugin's answer:
		// three frames in, the init scene is still active.
		MainFile.Instance.nameGame = "CO2_IOSPaid";
		Host.SetActiveScene(MainFile.Instance.initScene);
		GameObject gm = FirstScene.LayOut();
		Play.Frames(3);
		Assert.Equal(MainFile.Instance.initScene, SceneManager.GetActiveScene().name);

		// The iOS plugin answers with the old saves.
		gm.SendMessage("GotStringFromIOSCO2", "stateOfLevel_1_2$opened@&@starsOfLevel_1_1$2@&@scoresOfLevel_1_1$800@&@levelUsedHelmet_1_3$yes@&@"
			+ "starsOfLevel_1_3$3@&@countOfAvailableHelmets$10@&@bigOrangeCap$hat@&@enableCapBtnStateKey$yes@&@bigOrangeBody$coat@&@"
			+ "enableBodyBtnStateKey$no@&@isMusicCanPlay$no@&@");
		// After the answer, start goes on to the main menu.
		Play.Until(() => SceneManager.GetActiveScene().name == MainFile.Instance.mainMenuScene);
		Assert.Equal(SavesScene.Of(800, LevelSaveState.STAR_2), SavesScene.Level("1-1"));
		Assert.Equal(SavesScene.Of(0, LevelSaveState.OPENED), SavesScene.Level("1-2"));
		Assert.Equal(SavesScene.Of(0, LevelSaveState.HELMET), SavesScene.Level("1-3"));
		// The hat comes back as a wardrobe name, and the coat is not worn, matching its enable
		// flag of no.
		Assert.Equal("hat_garderob_staticMovieClip", Prefs.GetString(Constants.CAP_FOR_ORANGE_KEY));
		Assert.Equal("", Prefs.GetString(Constants.BODY_FOR_ORANGE_KEY));
		Assert.False(Prefs.GetBool(Constants.MUSIC_OPTION_KEY));
		Assert.Equal(10, Helmets);

		// The old iOS cloud dump: merged, this device's own entry skipped, another device's helmets counted.
		int changed = 0;
		// Counts ICLOUD_CHANGED_NOTIFY posts; one is expected for this merge.
		NotificationCenter.getI.addCallback(Constants.ICLOUD_CHANGED_NOTIFY, s => changed++);
		gm.SendMessage("StoreCloudStringFromOldVersion", "starsOfLevel_1_4$3@&@scoresOfLevel_1_4$700@&@stateOfLevel_1_1$closed@&@"
			+ "countOfGottenAnimalStars$9@&@dictWithOPENUDIDKey${\n    devB = \"6#1\";\n    \"" + JKUtils.DeviceID() + "\" = \"50#0\";\n}@&@");
		// 1-4 comes from the dump, while 1-1 keeps STAR_2 over the dump's closed. devB adds 6 got
		// and 1 spent to 10, giving 15. This device's own 50#0 entry is skipped and leaves no
		// prih_ key.
		Assert.Equal(SavesScene.Of(700, LevelSaveState.STAR_3), SavesScene.Level("1-4"));
		Assert.Equal(SavesScene.Of(800, LevelSaveState.STAR_2), SavesScene.Level("1-1"));
		Assert.Equal(9, Prefs.GetInt(Constants.TOTAL_ANIMAL_STARS_KEY));
		Assert.False(Prefs.HasKey("prih_" + JKUtils.DeviceID()));
		Assert.Equal(10 + 6 - 1, Helmets);
		Assert.Equal(1, changed);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void SavesOldIOSRulesMapLevelsAndPickStates()
	{
		SavesScene.StartIn(Play.Fresh());
		// Old indices map to 20 levels a room. 45 is room 44 / 20 + 1 = 3, level 44 % 20 + 1 = 5,
		// and 40 gives 2-20. A helmet with score 900 is expected as 500 with HELMET.
		SavesManager.ApplyIOSCO1Saves("LevelState_45$0@&@LevelScore_45$-1@&@LevelScore_40$700@&@LevelHel_3$1@&@LevelScore_3$900@&@"
			+ "LevelState_7$1@&@LevelScore_7$-1@&@systemError$1@&@musicOn$0@&@rateThis$no@&@");
		Assert.Equal(SavesScene.Of(0, LevelSaveState.OPENED), SavesScene.Level("3-5"));
		Assert.Equal(SavesScene.Of(700, LevelSaveState.STAR_3), SavesScene.Level("2-20"));
		Assert.Equal(SavesScene.Of(500, LevelSaveState.HELMET), SavesScene.Level("1-3"));
		Assert.Equal(SavesScene.Of(0, LevelSaveState.CLOSED), SavesScene.Level("1-7"));
		Assert.Equal(2, Prefs.GetInt(Constants.SPENT_HELMETS_KEY));
		Assert.False(Prefs.GetBool(Constants.MUSIC_OPTION_KEY));
		Assert.True(Prefs.GetBool(Constants.WAS_RATED));

		// The cloud dump: an explicit state beats stars, any helmet value but "no" is a helmet.
		var cloud = Prefs.ParseDataString(SavesManager.ConvertOldIOSCloudDataToNew(
			"stateOfLevel_2_1$closed@&@starsOfLevel_2_1$3@&@starsOfLevel_2_2$1@&@scoresOfLevel_2_2$40@&@levelUsedHelmet_2_2$no@&@levelUsedHelmet_2_3$@&@"));
		// An explicit closed state beats 3 stars, and an empty helmet value still counts as a
		// helmet.
		Assert.Equal(SavesScene.Of(0, LevelSaveState.CLOSED), cloud["level_2-1"]);
		Assert.Equal(SavesScene.Of(40, LevelSaveState.STAR_1), cloud["level_2-2"]);
		Assert.Equal(SavesScene.Of(0, LevelSaveState.HELMET), cloud["level_2-3"]);
	}

	[Fact]
	public void SavesProgressStringsAndMainFileReadBack()
	{
		SavesScene.StartIn(Play.Fresh());
		SavesScene.SetLevel("1-1", 800, LevelSaveState.STAR_2);
		SavesScene.SetLevel("1-2", 0, LevelSaveState.HELMET);
		SavesScene.SetLevel("1-3", 0, LevelSaveState.OPENED);
		Prefs.SetBool(Constants.FIRST_PRESS_PLAY_BUTTON, true);
		Prefs.SetString("prih_devB", "6");
		Prefs.SetString("rash_devB", "1");

		// The save string parses back to the same prefs, and a new start reads it from PlayerPrefs.
		Dictionary<string, string> saved = new Dictionary<string, string>(Prefs.GetData());
		// The save string must parse back to the same prefs, and an empty string to nothing.
		Assert.Equal(saved, Prefs.ParseDataString(Prefs.GetStringForSave()));
		Assert.Empty(Prefs.ParseDataString(""));
		Prefs.Save();
		// Clearing the instance makes the next Prefs access build a new one, which must read the
		// same data back from PlayerPrefs.
		JKPlayerPrefs.instance = null;
		Assert.Equal(saved, Prefs.GetData());

		// The old iOS cloud string of this progress converts back to the same levels and device pairs.
		string old = Prefs.GetOldCO2ICloudString();
		Assert.Contains("isFirstPlayOfGameKey$yes@&@", old);
		Assert.Contains("stateOfWorld_knights$opened@&@", old);
		// Converting back gives the same strings for 1-1 to 1-4 and the same devB pair.
		var back = Prefs.ParseDataString(SavesManager.ConvertOldIOSCloudDataToNew(old));
		foreach (string level in new[] { "1-1", "1-2", "1-3", "1-4" })
			Assert.Equal(SavesScene.Level(level), back["level_" + level]);
		Assert.Equal("6", back["prih_devB"]);
		Assert.Equal("1", back["rash_devB"]);

		// The settings written back with SaveJsonFile read back the same.
		string path = Path.Combine(Application.persistentDataPath, "mainFile.json");
		// Writes the settings as JSON and reads them back with JsonUtility.
		MainFile.Instance.SaveJsonFile(path);
		MainFile copy = JsonUtility.FromJson<MainFile>(File.ReadAllText(path));
		Assert.Equal(MainFile.Instance.scenes, copy.scenes);
		Assert.Equal(3, copy.initialHelmets);
		Assert.Equal(MainFile.Instance.androidSavesFileName, copy.androidSavesFileName);
		Assert.Equal(MainFile.Instance.frameDelay, copy.frameDelay);
	}

	[Fact]
	public void SavesHelmetPacksBoughtAreCountedAndSynced()
	{
		SavesScene.StartIn(Play.Fresh());
		// 3 is the initial count; without TestPaid the purchase adds nothing.
		Assert.Equal(3, Helmets);
		Purchaser.purchaserObject.BuyProductID(Purchaser.kProductSmallPackBombs);
		Assert.Equal(3, Helmets);

		StandInStore.TestPaid = true;
		Purchaser.purchaserObject.BuyProductID(Purchaser.kProductSmallPackBombs);
		Purchaser.purchaserObject.BuyProductID(Purchaser.kProductBigPackBombs);
		// The small pack adds 5 and the big pack 15: 3 + 5 + 15 = 23.
		Assert.Equal(3 + 5 + 15, Helmets);

		// The cloud holds this device's got/spent pair.
		Assert.Equal("20", SavesScene.Cloud()["prih_" + JKUtils.DeviceID()]);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void SavesHelmetCountIsTheSumOverDevices()
	{
		SavesScene.StartIn(Play.Fresh());
		Prefs.SetInt(Constants.GOT_HELMETS_KEY, 4);
		Prefs.SetInt(Constants.SPENT_HELMETS_KEY, 2);
		Prefs.SetString("prih_devB", "6");
		Prefs.SetString("rash_devB", "1");
		Prefs.SetString(Constants.PRIHOD_LOST_DEVICE, "100");
		// 3 initial, plus this device's 4 got less 2 spent, plus devB's 6 less 1, gives 10; the
		// 100 under PRIHOD_LOST_DEVICE is not added.
		CloudController.Instance.HandleCloudHelmetsSync(false);
		Assert.Equal(3 + 4 - 2 + 6 - 1, Helmets);

		// A level won with a helmet raises the spent count, as LevelControllerCO2 writes it.
		Prefs.IncreaseValue(Constants.SPENT_HELMETS_KEY, 1);
		CloudController.Instance.HandleCloudHelmetsSync(false);
		// One more spent helmet: 10 - 1 = 9.
		Assert.Equal(9, Helmets);
	}

	[Fact]
	public void SavesCloudMergesAnotherDevicesProgress()
	{
		string a = Play.Fresh();
		Play.Start();
		// The first start has already synced with the cloud once.
		Assert.True(Prefs.GetBool(Constants.WAS_SYNCED_ONCE_KEY));
		SavesScene.SetLevel("1-1", 900, LevelSaveState.STAR_3);
		SavesScene.SetLevel("1-2", 0, LevelSaveState.OPENED);
		StandInStore.TestPaid = true;
		Purchaser.purchaserObject.BuyProductID(Purchaser.kProductSmallPackBombs);
		string idA = JKUtils.DeviceID();

		// A second device with the same saved-games cloud: asked once, the player loads it.
		string b = Play.Fresh();
		// Copying the saved-games file gives device b the cloud written by device a.
		File.Copy(Path.Combine(a, SavedGameStore.FileName), Path.Combine(b, SavedGameStore.FileName));
		Play.Start();
		Assert.Equal(SavesScene.Of(900, LevelSaveState.STAR_3), SavesScene.Level("1-1"));
		Assert.Equal(SavesScene.Of(0, LevelSaveState.OPENED), SavesScene.Level("1-2"));
		// 3 initial plus device a's 5 from the small pack; b's own got count is 0.
		Assert.Equal(3 + 5, Helmets);
		Assert.True(Prefs.GetBool(Constants.WAS_ASKED_ABOUT_PROGRESS_INCLOUD));
		Dictionary<string, string> cloud = SavesScene.Cloud();
		Assert.Equal("5", cloud["prih_" + idA]);
		Assert.Equal("0", cloud["prih_" + JKUtils.DeviceID()]);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void SavesCloudAnswerNoOffSignedOutAndReset()
	{
		string a = Play.Fresh();
		Play.Start();
		SavesScene.SetLevel("1-1", 900, LevelSaveState.STAR_3);
		Prefs.SetBool(Constants.HAS_REMOVE_ADS, true);
		CloudController.Instance.SyncCloud();

		// The player keeps the local progress: the cloud gets it.
		string b = Play.Fresh();
		File.Copy(Path.Combine(a, SavedGameStore.FileName), Path.Combine(b, SavedGameStore.FileName));
		// With the answer set to no, b keeps its local progress and the cloud takes it.
		JKExtension.CloudAnswerOk = false;
		Play.Start();
		Assert.Equal(SavesScene.Of(0, LevelSaveState.OPENED), SavesScene.Level("1-1"));
		Assert.Equal(SavesScene.Of(0, LevelSaveState.OPENED), SavesScene.Cloud()["level_1-1"]);
		Assert.True(Prefs.GetBool(Constants.WAS_ASKED_ABOUT_PROGRESS_INCLOUD));

		// Later merges: the higher level stays, a purchase once set stays.
		SavesScene.SetLevel("1-2", 700, LevelSaveState.STAR_2);
		// 1-1 goes from OPENED to 300 STAR_1, 1-2 keeps its higher local 700 STAR_2, and the
		// remove-ads flag stays set after both strings.
		CloudController.Instance.StoreCloudString("level_1-1$300#3@level_1-2$100#3@SYSTEM_ERASE_FUNCTION_INTEL_41$1");
		CloudController.Instance.StoreCloudString("SYSTEM_ERASE_FUNCTION_INTEL_41$0");
		Assert.Equal(SavesScene.Of(300, LevelSaveState.STAR_1), SavesScene.Level("1-1"));
		Assert.Equal(SavesScene.Of(700, LevelSaveState.STAR_2), SavesScene.Level("1-2"));
		Assert.True(Prefs.GetBool(Constants.HAS_REMOVE_ADS));

		// Cloud saving off, or signed out: nothing goes to the cloud.
		Prefs.SetBool(Constants.CAN_SEND_ICLOUD_KEY, false);
		// With cloud saving off, and then signed out, the cloud keeps OPENED; signed in again, it
		// gets 300 STAR_1.
		CloudController.Instance.SyncCloud();
		Assert.Equal(SavesScene.Of(0, LevelSaveState.OPENED), SavesScene.Cloud()["level_1-1"]);
		Prefs.SetBool(Constants.CAN_SEND_ICLOUD_KEY, true);
		Social.SignedIn = false;
		CloudController.Instance.SyncCloud();
		Assert.Equal(SavesScene.Of(0, LevelSaveState.OPENED), SavesScene.Cloud()["level_1-1"]);
		Social.SignedIn = true;
		CloudController.Instance.SyncCloud();
		Assert.Equal(SavesScene.Of(300, LevelSaveState.STAR_1), SavesScene.Cloud()["level_1-1"]);

		// The menu's reset empties the cloud save.
		JNIController.ResetCloudProgress();
		Assert.Empty(SavesScene.Cloud());
	}

	[Fact]
	public void SavesLeavingTheAppSchedulesTheReminderAndTheCounterTicks()
	{
		SavesScene.StartIn(Play.Fresh());
		int ticks = 0;
		NotificationCenter.getI.addCallback(Constants.UPDATE_GLOBAL_TIME_COUNTER_NOTIFY, s => ticks++);
		// 3.05 s is 183 frames; three ticks are expected, one per second.
		Play.Seconds(3.05f);
		Assert.Equal(3, ticks);

		// Pausing the app must schedule one reminder with the English _loc_notification1 text, 3 *
		// 24 * 60 * 60 = 259200 s ahead.
		Host.SendApplicationPause(true);
		string text = XDocument.Load(Path.Combine(Host.ProjectFolder, "Assets/Resources/localization/English.xml")).Descendants("loc")
			.First(e => (string)e.Attribute("name") == "_loc_notification1").Attribute("text").Value;
		JKExtension.Notification reminder = Assert.Single(JKExtension.Notifications);
		Assert.Equal(text, reminder.Text);
		Assert.Equal(3 * 24 * 60 * 60, reminder.Seconds);

		// Resuming clears the scheduled reminder, and running on afterwards must raise nothing.
		Host.SendApplicationPause(false);
		Assert.Empty(JKExtension.Notifications);
		Play.Seconds(2.1f);
		Assert.Empty(Host.Exceptions);
	}
}
