/*
 * Translates older save formats into the current player-prefs store: two iOS "key$value" dumps
 * joined by "@&@", an iOS cloud dump of the same shape, and an Android XML document. Each iOS
 * entry point makes one pass over the pairs. Settings and counters are written at once, while
 * per-level fields are gathered into IOSData records keyed by the new level key. A second pass
 * then turns each record into one LevelFromSave string. The Android path reads settings from "s"
 * elements and levels from the children of the first "gp" element. It merges them with what is
 * already stored instead of overwriting.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Xml;
using System.Linq;

/// <summary>
/// All members are static, so the per-level dictionaries below live for the whole process and are
/// shared by every call.
/// </summary>
public class SavesManager
{

	/// <summary>
	/// Level records for the local iOS saves, keyed by prefixLevel plus "part-level".
	/// ApplyIOSCO1Saves and ApplyIOSCO2Saves both use it, and nothing here clears it, so a second
	/// apply also rewrites the levels collected by the first.
	/// </summary>
	private static Dictionary<string, IOSData> iosSavesDataLevelArray = new Dictionary<string, IOSData> ();
	/// <summary>
	/// Level records for the old iOS cloud dump, used only by ConvertOldIOSCloudDataToNew, which
	/// clears them at each call.
	/// </summary>
	private static Dictionary<string, IOSData> iosCloudDataLevelArray = new Dictionary<string, IOSData> ();

	public SavesManager ()
	{
	}
	#region IOS



	public static void ApplyIOSCO1Saves (string pTxt)
	{
		// A null or empty dump is ignored, so no prefs are touched.
		if(pTxt == null || pTxt.Length == 0)
			return;
				
		pTxt = pTxt.Trim ();
		string[] delimiters = { "@&@" };
		// StringSplitOptions.None keeps empty pieces, such as the one after a trailing "@&@", and
		// the loop skips them.
		string[] pairs = pTxt.Split (delimiters, StringSplitOptions.None);

		foreach(var pair in pairs) {
			if(pair.Length == 0)
				continue;
						
			// Each pair must hold a '$'; without one, parts[1] throws and the whole apply stops
			// partway, leaving the prefs already written in place.
			string[] parts = pair.Split ('$');
			string key = parts [0];
			string val = parts [1];
						
			if(key.StartsWith ("LevelState_")) { // closed //opened
				string levelKey = key.Split ('_') [1];
				// The number after "LevelState_" is a flat level index, which is mapped to the
				// part-and-level key and gets a record created if needed.
				levelKey = ProceedNumLevelCO1IOS (levelKey);
				var data = iosSavesDataLevelArray [levelKey];
				// Each field is read, changed and stored back under the same key, so a level's
				// state, score and helmet can arrive in any order and still end up in one record.
				data.state = Convert.ToInt32 (val);
				iosSavesDataLevelArray [levelKey] = data;
			} else if(key.StartsWith ("LevelScore_")) {
				string levelKey = key.Split ('_') [1];
				levelKey = ProceedNumLevelCO1IOS (levelKey);
				int score = Convert.ToInt32 (val);
				var data = iosSavesDataLevelArray [levelKey];
				data.scores = score;
				iosSavesDataLevelArray [levelKey] = data;
			} else if(key.StartsWith ("LevelHel_")) {
				string levelKey = key.Split ('_') [1];
				levelKey = ProceedNumLevelCO1IOS (levelKey);
				var data = iosSavesDataLevelArray [levelKey];
				// Any non-zero value counts as a used helmet.
				data.helmet = Convert.ToInt32 (val) == 0 ? false : true;
				iosSavesDataLevelArray [levelKey] = data;
			} else if(key.StartsWith ("musicOn")) {
				// StartsWith means any key that begins with "musicOn" also matches; "0" turns the
				// option off and every other value turns it on.
				JKPlayerPrefs.Instance.SetBool (Constants.MUSIC_OPTION_KEY, val != "0");
			} else if(key.StartsWith ("soundOn")) {
				JKPlayerPrefs.Instance.SetBool (Constants.SOUNDS_OPTION_KEY, val != "0");
			} else if(key == "systemError") {
				// The stored count is split against MainFile.Instance.initialHelmets. With
				// initialHelmets 3, a value of 5 stores 2 under the "SG" key, while a value of 1
				// gives -2 and stores 2 under the other key. A value equal to initialHelmets
				// stores 0 under the second key.
				int remainError = Convert.ToInt32 (val) - MainFile.Instance.initialHelmets;
				if(remainError > 0)
					JKPlayerPrefs.Instance.SetInt ("SYSTEM_SG_ERASE_FUNCTIONs", remainError);
				else
					JKPlayerPrefs.Instance.SetInt ("SYSTEM_S_ERASE_FUNCTION", Math.Abs (remainError));
			} else if(key.StartsWith ("rateThis")) {
				// Only "no" is carried over; any other value leaves the key untouched.
				if(val == "no") { //rate later
					JKPlayerPrefs.Instance.SetBool ("SYS_DEBUG_ER39_KEY_", true);
				}
			} else {
			}
		}


		// This second pass runs after all pairs are read, because a level's final state depends on
		// all of its fields together. The checks run in priority order and each one ends with
		// continue.
		foreach(var item in iosSavesDataLevelArray.Keys) {
			var data = iosSavesDataLevelArray [item];
			if(data.helmet) {
				// A helmet level is always saved with score 500, whatever score was read.
				JKPlayerPrefs.Instance.SetString (item, LevelFromSave.CreateString (new LevelFromSave (500, LevelSaveState.HELMET)));
				continue;
			}
			// A score of -1 with state 0 becomes OPENED; any score from 0 up becomes STAR_3 with
			// that score; -1 with state 1 becomes CLOSED. Any other combination writes nothing for
			// that level.
			if(data.scores == -1 && data.state == 0) {
				JKPlayerPrefs.Instance.SetString (item, LevelFromSave.CreateString (new LevelFromSave (0, LevelSaveState.OPENED)));
				continue;
			}
			if(data.scores > -1) {
				JKPlayerPrefs.Instance.SetString (item, LevelFromSave.CreateString (new LevelFromSave (data.scores, LevelSaveState.STAR_3)));
				continue;
			}
			if(data.scores == -1 && data.state == 1) {
				JKPlayerPrefs.Instance.SetString (item, LevelFromSave.CreateString (new LevelFromSave (0, LevelSaveState.CLOSED)));
				continue;
			}
		}
	}


	private static string ProceedNumLevelCO1IOS (string num)
	{
		int numLevel = Convert.ToInt32 (num);
		// Levels are grouped twenty to a part and numbered from 1 within it. For example, 45 gives
		// part trunc(2.25)+1 = 3 and level 45-40 = 5, so the key ends in "3-5".
		int part = (int)Math.Truncate ((numLevel / 20.0)) + 1;
		int numLevelForName = numLevel - ((int)Math.Truncate ((numLevel / 20.0)) * 20);
		// An exact multiple of 20 belongs to the end of the previous part. For example, 40 first
		// gives part 3 and level 0, which becomes part 2, level 20.
		if(numLevelForName == 0) {
			part = (int)Math.Truncate ((numLevel / 20.0));
			numLevelForName = 20;
		}
		string keyOldSave = MainFile.Instance.prefixLevel + part + "-" + numLevelForName;
		// The record is created here, so callers can index the dictionary straight away without
		// checking for the key.
		if(!iosSavesDataLevelArray.ContainsKey (keyOldSave))
			iosSavesDataLevelArray [keyOldSave] = new IOSData ();
		return keyOldSave;
	}

	// ios old cloud save
	public static string ConvertOldIOSCloudDataToNew (string pTxt)
	{
		// Unlike the other entry points, there is no null or empty check here, so a null argument
		// throws at Trim.
		pTxt = pTxt.Trim ();
		string[] delimiters = { "@&@" };
		string[] pairs = pTxt.Split (delimiters, StringSplitOptions.None);
		iosCloudDataLevelArray.Clear ();

		// Nothing is written to prefs; every converted value goes into this dictionary, which is
		// serialised and returned at the end.
		Dictionary<string, string> dict = new Dictionary<string, string> ();

		foreach(var pair in pairs) {
			if(pair.Length == 0)
				continue;
						
			string[] parts = pair.Split ('$');
			string key = parts [0];
			string val = parts [1];
						
			if(key.StartsWith ("stateOfLevel_")) { // closed //opened
				// Replace removes the prefix, leaving "part_level", which
				// ProceedNumLevelCO2IOSCloud turns into "part-level".
				key = key.Replace ("stateOfLevel_", string.Empty);
				string levelKey = ProceedNumLevelCO2IOSCloud (key);
				var data = iosCloudDataLevelArray [levelKey];
				data.stateSTR = val;
				iosCloudDataLevelArray [levelKey] = data;
			} else if(key.StartsWith ("starsOfLevel_")) {
				key = key.Replace ("starsOfLevel_", string.Empty);
				string levelKey = ProceedNumLevelCO2IOSCloud (key);
				var data = iosCloudDataLevelArray [levelKey];
				data.stars = Convert.ToInt32 (val);
				iosCloudDataLevelArray [levelKey] = data;
			} else if(key.StartsWith ("scoresOfLevel_")) {
				key = key.Replace ("scoresOfLevel_", string.Empty);
				string levelKey = ProceedNumLevelCO2IOSCloud (key);
				var data = iosCloudDataLevelArray [levelKey];
				data.scores = Convert.ToInt32 (val);
				iosCloudDataLevelArray [levelKey] = data;
			} else if(key.StartsWith ("levelUsedHelmet_")) {
				key = key.Replace ("levelUsedHelmet_", string.Empty);
				string levelKey = ProceedNumLevelCO2IOSCloud (key);
				var data = iosCloudDataLevelArray [levelKey];
				// Only the exact value "no" means no helmet; any other value, including an empty
				// one, counts as used.
				data.helmet = val == "no" ? false : true;
				iosCloudDataLevelArray [levelKey] = data;
			} else if(key == "isFirstPlayOfGameKey") {
				// Booleans are stored as the strings "1" and "0", because the dictionary holds
				// only strings.
				dict [Constants.FIRST_PRESS_PLAY_BUTTON] = (val == "yes" ? "1" : "0");
			} else if(key == "isAskedRateMeKey") {
				dict ["SYS_DEBUG_ER39_KEY_"] = (val == "yes" ? "1" : "0");
			} else if(key == "countOfGottenTimeStars") {
				dict [Constants.TOTAL_TIME_STARS_KEY] = val;
			} else if(key == "countOfGottenAnimalStars") {
				dict [Constants.TOTAL_ANIMAL_STARS_KEY] = val;
			} else if(key == "countofSavedOranges") {
				dict [Constants.SAVED_ORANGES_KEY] = val;
			} else if(key == "GotFreeHelmetAfter10DaysKey") {
				dict [Constants.GOT_FREE_NOTIFY_HELMET] = (val == "yes" ? "1" : "0");
			} else if(key == "dictWithOPENUDIDKey") {
				// The value is a braced list of entries like "id" = "a#b"; with the braces
				// replaced by spaces and the ends trimmed, only the entries separated by ';'
				// remain.
				val = val.Replace ('{', ' ');
				val = val.Replace ('}', ' ');
				val = val.Trim ();
				string[] otherDevIDS = val.Split (';');
				foreach(string item in otherDevIDS) {
					if(item.Length == 0)
						continue;
					string itemTrim = item.Trim ();
					if(itemTrim.Length == 0)
						continue;
					// Each entry needs an '=' and a '#' in its value; otherwise separ[1] or
					// valSepar[1] throws.
					string[] separ = itemTrim.Split ('=');
					string devIDSTR = separ [0].Replace ('"', ' ');
					devIDSTR = devIDSTR.Trim ();
					string valIDSTR = separ [1].Trim ();
					valIDSTR = valIDSTR.Replace ('"', ' ');
					valIDSTR = valIDSTR.Trim ();
					string[] valSepar = valIDSTR.Split ('#');
					// The entry for the device running this code is skipped. Every other device ID
					// gets a "prih_" and a "rash_" key, holding the parts before and after '#'.
					if(devIDSTR != JKUtils.DeviceID ()) {
						dict ["prih_" + devIDSTR] = valSepar [0];
						dict ["rash_" + devIDSTR] = valSepar [1];
					}
				}
			} else {
			}
		}


		// The priority order differs from the CO1 pass: helmet first, then an explicit "closed" or
		// "opened" state, then stars. A record with no state string and a star count outside 1–3
		// gets no entry.
		foreach(var item in iosCloudDataLevelArray.Keys) {
			var data = iosCloudDataLevelArray [item];
			if(data.helmet) {
				// Here a helmet level keeps score 0, unlike the 500 used for the CO1 saves.
				dict [item] = LevelFromSave.CreateString (new LevelFromSave (0, LevelSaveState.HELMET));
				continue;
			}
			if(data.stateSTR == "closed") {
				dict [item] = LevelFromSave.CreateString (new LevelFromSave (0, LevelSaveState.CLOSED));
				continue;
			} else if(data.stateSTR == "opened") {
				dict [item] = LevelFromSave.CreateString (new LevelFromSave (0, LevelSaveState.OPENED));
				continue;
			}
			if(data.stars > 0) {
				if(data.stars == 1)
					dict [item] = LevelFromSave.CreateString (new LevelFromSave (data.scores, LevelSaveState.STAR_1));
				else if(data.stars == 2)
					dict [item] = LevelFromSave.CreateString (new LevelFromSave (data.scores, LevelSaveState.STAR_2));
				else if(data.stars == 3)
					dict [item] = LevelFromSave.CreateString (new LevelFromSave (data.scores, LevelSaveState.STAR_3));
				continue;
			}
		}

		// The dictionary is serialised by JKPlayerPrefs; the caller decides what to do with the
		// string.
		return JKPlayerPrefs.GetStringForSaveFromDict (dict);
	}


	private static string ProceedNumLevelCO2IOSCloud (string num)
	{
		// The cloud key keeps its part and level and only swaps '_' for '-'. For example, "2_7"
		// becomes prefixLevel + "2-7".
		string keyOldSave = MainFile.Instance.prefixLevel + num.Replace ("_", "-");
		if(!iosCloudDataLevelArray.ContainsKey (keyOldSave))
			iosCloudDataLevelArray [keyOldSave] = new IOSData ();
		return keyOldSave;
	}


	// co2 inapp
	public static void ApplyIOSCO2Saves (string pTxt)
	{
		if(pTxt == null || pTxt.Length == 0)
			return;
		
		pTxt = pTxt.Trim ();
		string[] delimiters = { "@&@" };
		string[] pairs = pTxt.Split (delimiters, StringSplitOptions.None);

		// Holds the enable-button flag for each costume slot until every pair is read, so a
		// disabled slot is cleared even if its costume value appears later in the dump.
		Dictionary<string, bool> costumeSlotEnabled = new Dictionary<string, bool> ();

		foreach(var pair in pairs) {
			if(pair.Length == 0)
				continue;
						
			string[] parts = pair.Split ('$');
			string key = parts [0];
			string val = parts [1];
						
			if(key.StartsWith ("stateOfLevel_")) { // closed //opened
				key = key.Replace ("stateOfLevel_", string.Empty);
				string levelKey = ProceedNumLevelCO2IOS (key);
				var data = iosSavesDataLevelArray [levelKey];
				data.stateSTR = val;
				iosSavesDataLevelArray [levelKey] = data;
			} else if(key.StartsWith ("starsOfLevel_")) {
				key = key.Replace ("starsOfLevel_", string.Empty);
				string levelKey = ProceedNumLevelCO2IOS (key);
				var data = iosSavesDataLevelArray [levelKey];
				data.stars = Convert.ToInt32 (val);
				iosSavesDataLevelArray [levelKey] = data;
			} else if(key.StartsWith ("scoresOfLevel_")) {
				key = key.Replace ("scoresOfLevel_", string.Empty);
				string levelKey = ProceedNumLevelCO2IOS (key);
				var data = iosSavesDataLevelArray [levelKey];
				data.scores = Convert.ToInt32 (val);
				iosSavesDataLevelArray [levelKey] = data;
			} else if(key.StartsWith ("levelUsedHelmet_")) {
				key = key.Replace ("levelUsedHelmet_", string.Empty);
				string levelKey = ProceedNumLevelCO2IOS (key);
				var data = iosSavesDataLevelArray [levelKey];
				data.helmet = val == "no" ? false : true;
				iosSavesDataLevelArray [levelKey] = data;
			} else if(key == "isFirstPlayOfGameKey") {
				// Unlike the cloud converter, this method writes every setting straight into prefs
				// as it is read.
				JKPlayerPrefs.Instance.SetBool (Constants.FIRST_PRESS_PLAY_BUTTON, val == "yes");
			} else if(key == "isAskedRateMeKey") {
				JKPlayerPrefs.Instance.SetBool ("SYS_DEBUG_ER39_KEY_", val == "yes");
			} else if(key == "countOfGottenTimeStars") {
				JKPlayerPrefs.Instance.SetInt (Constants.TOTAL_TIME_STARS_KEY, Convert.ToInt32 (val));
			} else if(key == "countOfGottenAnimalStars") {
				JKPlayerPrefs.Instance.SetInt (Constants.TOTAL_ANIMAL_STARS_KEY, Convert.ToInt32 (val));
			} else if(key.StartsWith ("isIcloudEnableKey")) { // notify can send to icloud
				JKPlayerPrefs.Instance.SetBool (Constants.CAN_SEND_ICLOUD_KEY, val == "yes");
			} else if(key == "isAskedAboutICloudKey") {
				JKPlayerPrefs.Instance.SetBool (Constants.WAS_ASKED_ABOUT_PROGRESS_FLAG, val == "yes");
			} else if(key == "countofSavedOranges") {
				JKPlayerPrefs.Instance.SetInt (Constants.SAVED_ORANGES_KEY, Convert.ToInt32 (val));
			} else if(key == "isUseCustomOrangeInLevelsKey") {
				JKPlayerPrefs.Instance.SetBool (Constants.USE_GARDEROB_ORANGE_IN_LEVELS_KEY, val == "yes");
			} else if(key == "countOfAvailableHelmets") {
				// The same split as in the CO1 "systemError" branch; both branches set one of the
				// two keys, never add to them.
				int remained = Convert.ToInt32 (val) - MainFile.Instance.initialHelmets;
				if(remained > 0)
					JKPlayerPrefs.Instance.SetInt ("SYSTEM_SG_ERASE_FUNCTIONs", remained);
				else
					JKPlayerPrefs.Instance.SetInt ("SYSTEM_S_ERASE_FUNCTION", Math.Abs (remained));
			} else if(key == "GotFreeHelmetAfter10DaysKey") {
				JKPlayerPrefs.Instance.SetBool (Constants.GOT_FREE_NOTIFY_HELMET, val == "yes");
			} else if(key == "isSoundCanPlay") {
				JKPlayerPrefs.Instance.SetBool (Constants.SOUNDS_OPTION_KEY, val == "yes");
			} else if(key == "isMusicCanPlay") {
				JKPlayerPrefs.Instance.SetBool (Constants.MUSIC_OPTION_KEY, val == "yes");
			} else if(key == "bigOrangeCap") {
				// Costume values get the "_garderob_staticMovieClip" suffix, while the Android
				// path uses "_staticMovieClip".
				JKPlayerPrefs.Instance.SetString (Constants.CAP_FOR_ORANGE_KEY, val + "_garderob_staticMovieClip");
			} else if(key == "bigOrangeBody") {
				JKPlayerPrefs.Instance.SetString (Constants.BODY_FOR_ORANGE_KEY, val + "_garderob_staticMovieClip");
			} else if(key == "bigOrangeGlasses") {
				JKPlayerPrefs.Instance.SetString (Constants.GLASSES_FOR_ORANGE_KEY, val + "_garderob_staticMovieClip");
			} else if(key == "bigOrangeSubject") {
				JKPlayerPrefs.Instance.SetString (Constants.SUBJECT_FOR_ORANGE_KEY, val + "_garderob_staticMovieClip");
			} else if(key == "enableCapBtnStateKey") {
				if(val == "yes")
					costumeSlotEnabled [Constants.CAP_FOR_ORANGE_KEY] = true;
				else
					costumeSlotEnabled [Constants.CAP_FOR_ORANGE_KEY] = false;
			} else if(key == "enableBodyBtnStateKey") {
				if(val == "yes")
					costumeSlotEnabled [Constants.BODY_FOR_ORANGE_KEY] = true;
				else
					costumeSlotEnabled [Constants.BODY_FOR_ORANGE_KEY] = false;
			} else if(key == "enableGlassesBtnStateKey") {
				if(val == "yes")
					costumeSlotEnabled [Constants.GLASSES_FOR_ORANGE_KEY] = true;
				else
					costumeSlotEnabled [Constants.GLASSES_FOR_ORANGE_KEY] = false;
			} else {
			}
		}
		// A false flag blanks the costume key for that slot, even though a value may have been
		// written above; a true flag leaves the written value as it is.
		foreach(var item in costumeSlotEnabled.Keys) {
			if(!costumeSlotEnabled [item])
				JKPlayerPrefs.Instance.SetString (item, string.Empty);
		}
		// The same priority as the cloud pass (helmet, explicit state, then stars), except the
		// result goes straight into prefs.
		foreach(var item in iosSavesDataLevelArray.Keys) {
			var data = iosSavesDataLevelArray [item];
			if(data.helmet) {
				JKPlayerPrefs.Instance.SetString (item, LevelFromSave.CreateString (new LevelFromSave (0, LevelSaveState.HELMET)));
				continue;
			}
			if(data.stateSTR == "closed") {
				JKPlayerPrefs.Instance.SetString (item, LevelFromSave.CreateString (new LevelFromSave (0, LevelSaveState.CLOSED)));
				continue;
			} else if(data.stateSTR == "opened") {
				JKPlayerPrefs.Instance.SetString (item, LevelFromSave.CreateString (new LevelFromSave (0, LevelSaveState.OPENED)));
				continue;
			}
			if(data.stars > 0) {
				if(data.stars == 1)
					JKPlayerPrefs.Instance.SetString (item, LevelFromSave.CreateString (new LevelFromSave (data.scores, LevelSaveState.STAR_1)));
				else if(data.stars == 2)
					JKPlayerPrefs.Instance.SetString (item, LevelFromSave.CreateString (new LevelFromSave (data.scores, LevelSaveState.STAR_2)));
				else if(data.stars == 3)
					JKPlayerPrefs.Instance.SetString (item, LevelFromSave.CreateString (new LevelFromSave (data.scores, LevelSaveState.STAR_3)));
				continue;
			}
		}
	}


	private static string ProceedNumLevelCO2IOS (string num)
	{
		// This is the same key mapping as ProceedNumLevelCO2IOSCloud, but records go into the
		// local-saves dictionary, which CO1 also fills.
		string keyOldSave = MainFile.Instance.prefixLevel + num.Replace ("_", "-");
		if(!iosSavesDataLevelArray.ContainsKey (keyOldSave))
			iosSavesDataLevelArray [keyOldSave] = new IOSData ();
		return keyOldSave;
	}

	#endregion

	#region ANDROID
	// android propose
	public static string DecryptAndroidSaves (string pTxt)
	{
		// Null or empty input returns an empty string rather than throwing.
		if(pTxt == null || pTxt.Length == 0)
			return string.Empty;

		pTxt = pTxt.Trim ();

		string result = string.Empty;
		foreach(char item in pTxt.ToCharArray()) {
			// Each character is moved down by 3 code points. For example, 'd' (100) becomes 'a'
			// (97).
			int charNum = item - 3;
			// Any result below 10, including characters whose codes are below 13 to begin with,
			// becomes char 10, so no output character is ever lower than 10.
			if(charNum < 10)
				charNum = 10;
			// The output is built by string concatenation, one new string per character, so the
			// time grows with the square of the input length.
			result += (char)(charNum);
		}
		return result;
	}


	// android ITEMS CO1, 2, 3 save 
	public static void ApplyAndroidSaves (string txt)
	{
		XmlDocument xmlDoc = new XmlDocument ();
		// With a null resolver, the parser does not fetch any external DTD or entity referenced by
		// the document.
		xmlDoc.XmlResolver = null;
		xmlDoc.LoadXml (txt);
		// Settings are stored one per "s" element; the first attribute's name is the setting key
		// and its value is the setting value.
		XmlNodeList sharedObjElements = xmlDoc.GetElementsByTagName ("s");
		foreach(XmlNode node in sharedObjElements) {
			string key = node.Attributes [0].Name;
			string val = node.Attributes [0].Value;
			if(key == "music") {
				// Any value containing a 'y' turns the option on.
				JKPlayerPrefs.Instance.SetBool (Constants.MUSIC_OPTION_KEY, val.Contains ("y"));
			} else if(key == "sounds") {
				JKPlayerPrefs.Instance.SetBool (Constants.SOUNDS_OPTION_KEY, val.Contains ("y"));
			} else if(key == "COUNT_OF_GOTTEN_ANIMAL_STARS_KEY") {
				// IncreaseValue adds to the stored total instead of replacing it, so applying the
				// same file twice counts its stars twice.
				JKPlayerPrefs.Instance.IncreaseValue (Constants.TOTAL_ANIMAL_STARS_KEY, Convert.ToInt32 (val));
			} else if(key == "COUNT_OF_GOTTEN_TIME_STARS_KEY") {
				JKPlayerPrefs.Instance.IncreaseValue (Constants.TOTAL_TIME_STARS_KEY, Convert.ToInt32 (val));
			} else if(key == "COUNT_OF_SAVED_ORANGES_KEY") {
				JKPlayerPrefs.Instance.IncreaseValue (Constants.SAVED_ORANGES_KEY, Convert.ToInt32 (val));
			} else if(key == "countHelmetsKey") {
				// The same initialHelmets split as on iOS, but the difference is added to the
				// value already stored under the chosen key.
				int remainError = Convert.ToInt32 (val) - MainFile.Instance.initialHelmets;
				if(remainError > 0)
					JKPlayerPrefs.Instance.SetInt ("SYSTEM_SG_ERASE_FUNCTIONs", JKPlayerPrefs.Instance.GetInt ("SYSTEM_SG_ERASE_FUNCTIONs") + remainError);
				else
					JKPlayerPrefs.Instance.SetInt ("SYSTEM_S_ERASE_FUNCTION", JKPlayerPrefs.Instance.GetInt ("SYSTEM_S_ERASE_FUNCTION") + Mathf.Abs (remainError));
			} else if(key == "frstPlay") { // notify fp
				JKPlayerPrefs.Instance.SetBool (Constants.FIRST_PRESS_PLAY_BUTTON, val.Contains ("y"));
			} else if(key == "useInLevelKey") {
				JKPlayerPrefs.Instance.SetBool (Constants.USE_GARDEROB_ORANGE_IN_LEVELS_KEY, val.Contains ("y"));
			} else if(key == "grdrBody") {
				Debug.Log ("old co2 android body: ");
				// The Debug.Log lines print only a label, not the value being stored.
				JKPlayerPrefs.Instance.SetString (Constants.BODY_FOR_ORANGE_KEY, val + "_staticMovieClip");
			} else if(key == "grdrCap") {
				Debug.Log ("old co2 android cap: ");
				JKPlayerPrefs.Instance.SetString (Constants.CAP_FOR_ORANGE_KEY, val + "_staticMovieClip");
			} else if(key == "grdrGlasses") {
				Debug.Log ("old co2 android glasses: ");
				JKPlayerPrefs.Instance.SetString (Constants.GLASSES_FOR_ORANGE_KEY, val + "_staticMovieClip");
			} else if(key == "grdrSubject") {
				Debug.Log ("old co2 android subject: ");
				JKPlayerPrefs.Instance.SetString (Constants.SUBJECT_FOR_ORANGE_KEY, val + "_staticMovieClip");
			}
		}

		// Only the first "gp" element is read; if there is none, indexing returns null and
		// ChildNodes throws.
		XmlNode elementLevels = xmlDoc.GetElementsByTagName ("gp") [0];
		XmlNodeList arrayOfLevels = elementLevels.ChildNodes;
		foreach(XmlNode level in arrayOfLevels) {
			string numLevel = level.Attributes ["l"].Value;

			string keyOldSave = MainFile.Instance.prefixLevel + numLevel;
			// Each level's "w" attribute holds score$prize$state, and all three parts must parse
			// as integers.
			var parts = level.Attributes ["w"].Value.Split ('$');
			int savedScore = Convert.ToInt32 (parts [0]);
			int savedPrize = Convert.ToInt32 (parts [1]);
			int savedState = Convert.ToInt32 (parts [2]);

			// The level already stored under this key is the starting point, so the old save can
			// only raise it.
			LevelFromSave levelSaves = JKUtils.GetLevelFromPrefs (keyOldSave);
			// State 1 maps to OPENED and 3 to HELMET; 0, 2 and unknown values start as CLOSED
			// before the part-specific rules below.
			LevelSaveState state = LevelSaveState.CLOSED;
			if(savedState == 1)
				state = LevelSaveState.OPENED;
			else if(savedState == 3)
				state = LevelSaveState.HELMET;

			// When MainFile.Instance.part is 2, a prize of 1–3 sets the matching star state and
			// overrides the state chosen above; a prize outside 1–3 leaves that state unchanged.
			if(MainFile.Instance.part == 2) {
				if(savedPrize == 1)
					state = LevelSaveState.STAR_1;
				else if(savedPrize == 2)
					state = LevelSaveState.STAR_2;
				else if(savedPrize == 3)
					state = LevelSaveState.STAR_3;
			} else {
				// For other parts, state 2 means the level was completed and becomes STAR_3.
				if(savedState == 2) {
					state = LevelSaveState.STAR_3;
				}
			}
			// Keeps the higher score. For example, with 1200 already stored and 900 in the old
			// save, 1200 stays.
			if(levelSaves.score < savedScore)
				levelSaves.score = savedScore;
			// Comparing enums compares their underlying values, so "higher" follows the order in
			// which LevelSaveState declares its members.
			if(levelSaves.state < state)
				levelSaves.state = state;

			// The merged level is written back under the same key, replacing the string read at
			// the start of this iteration.
			JKPlayerPrefs.Instance.SetString (keyOldSave, LevelFromSave.CreateString (levelSaves));
		}
	}
	#endregion
}
