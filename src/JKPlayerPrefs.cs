/*
 * Keeps the game's save data as an in-memory string dictionary and persists it to Unity
 * PlayerPrefs as one string under MainFile.Instance.nameGame. The lazily created singleton loads
 * that string on first access, seeds entries for the scenes, and writes everything back. The typed
 * setters and getters only touch the dictionary, so nothing is persisted until Save runs.
 * GetOldCO2ICloudString separately renders the same data in a key$value@&@ layout, expanding each
 * level entry and adding per-device and per-world entries.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class JKPlayerPrefs
{
	/// <summary>
	/// Level keys map to "score#state" strings; other keys map to plain text or integer strings.
	/// EraseProgress and InitPlayerPrefs can replace the whole dictionary, so a reference obtained
	/// earlier from GetData then points at the old one.
	/// </summary>
	private Dictionary<string, string> data = new Dictionary<string, string>();

	public static JKPlayerPrefs instance = null;

	public static JKPlayerPrefs Instance
	{
		get
		{
			if (instance == null)
			{
				// The field is assigned before InitPlayerPrefs runs, so code reached during
				// initialisation that reads Instance gets this same object instead of building
				// another.
				instance = new JKPlayerPrefs();
				instance.InitPlayerPrefs();
			}
			return instance;
		}
	}

	public void EraseProgress()
	{
		// Clearing memory first matters because InitPlayerPrefs only loads when the PlayerPrefs
		// key exists. DeleteAll removes every PlayerPrefs key, not just this game's entry, and the
		// re-init then writes the defaults straight back.
		this.data = new Dictionary<string, string>();
		PlayerPrefs.DeleteAll();
		this.InitPlayerPrefs();
	}

	public void InitPlayerPrefs()
	{
		if (PlayerPrefs.HasKey(MainFile.Instance.nameGame))
		{
			this.data = this.ParseDataString(PlayerPrefs.GetString(MainFile.Instance.nameGame));
		}
		
		this.AddLevelSaves();
		this.Save();
	}

	/// <summary>
	/// Level scenes (names starting with prefixLevel) get "0#0", score 0 and state value 0, only
	/// when their room is at most openedRooms and no entry exists yet, so earlier progress is kept.
	/// Every other scene is set to "present" on each call.
	/// </summary>
	private void AddLevelSaves()
	{
		List<string> scenesAsList = MainFile.Instance.GetScenesAsList();
		for (int i = 0; i < scenesAsList.Count; i++)
		{
			string sceneName = scenesAsList[i];
			if (sceneName.StartsWith(MainFile.Instance.prefixLevel))
			{
				// With openedRooms 2, a room 3 level gets no entry, so the JKUtils counts and star
				// totals leave it out.
				if (JKUtils.GetLevelParseNum(sceneName).numRoom <= MainFile.Instance.openedRooms && !this.data.ContainsKey(sceneName))
				{
					this.data[sceneName] = "0#0";
				}
			}
			else
			{
				this.data[sceneName] = "present";
			}
		}
	}

	/// <summary>
	/// Returns the live dictionary, not a copy; edits through it are persisted on the next Save.
	/// </summary>
	public Dictionary<string, string> GetData()
	{
		return this.data;
	}

	/// <summary>
	/// Serialises the whole dictionary and flushes PlayerPrefs to disk.
	/// </summary>
	public void Save()
	{
		PlayerPrefs.SetString(MainFile.Instance.nameGame, this.GetStringForSave());
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Makes one pass over the keys. Each recognised key becomes one or more name$value@&amp;@
	/// entries, and other keys are dropped. Keys starting with "prih_" are only gathered as device
	/// ids here and are emitted afterwards as one bracketed block. A state entry for each of five
	/// named worlds is added last.
	/// </summary>
	public string  GetOldCO2ICloudString()
	{
		string icloudString = string.Empty;
		List<string> otherDeviceIds = new List<string>();
		foreach (string key in this.data.Keys)
		{
			if (key.StartsWith("prih_") && !(key == "prih_initdebugsession"))
			{
				// The id is the text between the first and second '_'. The initdebugsession key
				// and ids containing "debugsession" are skipped, and repeated ids are kept once.
				string deviceId = key.Split(new char[]
				{
					'_'
				})[1];
				if (!otherDeviceIds.Contains(deviceId) && !deviceId.Contains("debugsession"))
				{
					otherDeviceIds.Add(deviceId);
				}
				continue;
			}
			if (key.StartsWith(MainFile.Instance.prefixLevel))
			{
				LevelFromSave levelFromPrefs = JKUtils.GetLevelFromPrefs(key);
				LevelParseNum levelParseNum = JKUtils.GetLevelParseNum(key);
				// CLOSED and OPENED emit only a state entry. HELMET emits 0 stars, 0 score and
				// helmet "yes". The star states emit their star count, the stored score and helmet
				// "no". For a key whose part after the first '_' is "2-3", in STAR_2 with score
				// 150, this gives starsOfLevel_2_3$2, scoresOfLevel_2_3$150,
				// stateOfLevel_2_3$passed and levelUsedHelmet_2_3$no, each followed by @&@.
				if (levelFromPrefs.state == LevelSaveState.CLOSED)
				{
					icloudString = icloudString + "stateOfLevel_" + levelParseNum.numRoom + "_" + levelParseNum.numLevel + "$closed@&@";
				}
				else if (levelFromPrefs.state == LevelSaveState.OPENED)
				{
					icloudString = icloudString + "stateOfLevel_" + levelParseNum.numRoom + "_" + levelParseNum.numLevel + "$opened@&@";
				}
				else if (levelFromPrefs.state == LevelSaveState.HELMET)
				{
					icloudString = string.Concat(new object[]
					{
						icloudString,
						"starsOfLevel_",
						levelParseNum.numRoom,
						"_",
						levelParseNum.numLevel,
						"$",
						0,
						"@&@"
					});
					icloudString = string.Concat(new object[]
					{
						icloudString,
						"scoresOfLevel_",
						levelParseNum.numRoom,
						"_",
						levelParseNum.numLevel,
						"$",
						0,
						"@&@"
					});
					icloudString = icloudString + "stateOfLevel_" + levelParseNum.numRoom + "_" + levelParseNum.numLevel + "$passed@&@";
					icloudString = icloudString + "levelUsedHelmet_" + levelParseNum.numRoom + "_" + levelParseNum.numLevel + "$yes@&@";
				}
				else if (levelFromPrefs.state == LevelSaveState.STAR_1)
				{
					icloudString = string.Concat(new object[]
					{
						icloudString,
						"starsOfLevel_",
						levelParseNum.numRoom,
						"_",
						levelParseNum.numLevel,
						"$",
						1,
						"@&@"
					});
					icloudString = string.Concat(new object[]
					{
						icloudString,
						"scoresOfLevel_",
						levelParseNum.numRoom,
						"_",
						levelParseNum.numLevel,
						"$",
						levelFromPrefs.score.ToString(),
						"@&@"
					});
					icloudString = icloudString + "stateOfLevel_" + levelParseNum.numRoom + "_" + levelParseNum.numLevel + "$passed@&@";
					icloudString = icloudString + "levelUsedHelmet_" + levelParseNum.numRoom + "_" + levelParseNum.numLevel + "$no@&@";
				}
				else if (levelFromPrefs.state == LevelSaveState.STAR_2)
				{
					icloudString = string.Concat(new object[]
					{
						icloudString,
						"starsOfLevel_",
						levelParseNum.numRoom,
						"_",
						levelParseNum.numLevel,
						"$",
						2,
						"@&@"
					});
					icloudString = string.Concat(new object[]
					{
						icloudString,
						"scoresOfLevel_",
						levelParseNum.numRoom,
						"_",
						levelParseNum.numLevel,
						"$",
						levelFromPrefs.score.ToString(),
						"@&@"
					});
					icloudString = icloudString + "stateOfLevel_" + levelParseNum.numRoom + "_" + levelParseNum.numLevel + "$passed@&@";
					icloudString = icloudString + "levelUsedHelmet_" + levelParseNum.numRoom + "_" + levelParseNum.numLevel + "$no@&@";
				}
				else if (levelFromPrefs.state == LevelSaveState.STAR_3)
				{
					icloudString = string.Concat(new object[]
					{
						icloudString,
						"starsOfLevel_",
						levelParseNum.numRoom,
						"_",
						levelParseNum.numLevel,
						"$",
						3,
						"@&@"
					});
					icloudString = string.Concat(new object[]
					{
						icloudString,
						"scoresOfLevel_",
						levelParseNum.numRoom,
						"_",
						levelParseNum.numLevel,
						"$",
						levelFromPrefs.score.ToString(),
						"@&@"
					});
					icloudString = icloudString + "stateOfLevel_" + levelParseNum.numRoom + "_" + levelParseNum.numLevel + "$passed@&@";
					icloudString = icloudString + "levelUsedHelmet_" + levelParseNum.numRoom + "_" + levelParseNum.numLevel + "$no@&@";
				}
				continue;
			}
			if (key == Constants.FIRST_PRESS_PLAY_BUTTON)
			{
				// Flags go through GetBool, so a missing or zero value is exported as "no"; the
				// counters below copy the stored string unchanged.
				icloudString = icloudString + "isFirstPlayOfGameKey$" + ((!this.GetBool(key)) ? "no" : "yes") + "@&@";
				continue;
			}
			if (key == "SYS_DEBUG_ER39_KEY_")
			{
				icloudString = icloudString + "isAskedRateMeKey$" + ((!this.GetBool(key)) ? "no" : "yes") + "@&@";
				continue;
			}
			if (key == Constants.GOT_FREE_NOTIFY_HELMET)
			{
				icloudString = icloudString + "GotFreeHelmetAfter10DaysKey$" + ((!this.GetBool(key)) ? "no" : "yes") + "@&@";
				continue;
			}
			if (key == Constants.TOTAL_TIME_STARS_KEY)
			{
				icloudString = icloudString + "countOfGottenTimeStars$" + this.data[key] + "@&@";
				continue;
			}
			if (key == Constants.TOTAL_ANIMAL_STARS_KEY)
			{
				icloudString = icloudString + "countOfGottenAnimalStars$" + this.data[key] + "@&@";
				continue;
			}
			if (key == Constants.SAVED_ORANGES_KEY)
			{
				icloudString = icloudString + "countofSavedOranges$" + this.data[key] + "@&@";
				continue;
			}
			if (key == "SYSTEM_ERASE_FUNCTION_VERSION_2")
			{
				icloudString = icloudString + "isUnlimitedHelmetsAvailableKey$" + ((!this.GetBool(key)) ? "no" : "yes") + "@&@";
				continue;
			}
			if (key == "SYSTEM_ERASE_FUNCTION_CRITICAL_3")
			{
				icloudString = icloudString + "isUnlockAllWorldsAvailableKey$" + ((!this.GetBool(key)) ? "no" : "yes") + "@&@";
				continue;
			}
			if (key == "SYSTEM_ERASE_FUNCTION_INTEL_41")
			{
				icloudString = icloudString + "isRemoveAdsAvailableKey$" + ((!this.GetBool(key)) ? "no" : "yes") + "@&@";
			}
		}
		// Each id becomes "id" = "prih#rash"; and the last semicolon is stripped. Ids A and B give
		// {"A" = "p1#r1";"B" = "p2#r2"}. With no ids the last character is '{', so the result is
		// {}.
		string deviceDict = "{";
		foreach (string otherDeviceId in otherDeviceIds)
		{
			deviceDict = deviceDict + "\"" + otherDeviceId + "\" = \"" + this.data["prih_" + otherDeviceId] + "#" + this.data["rash_" + otherDeviceId] + "\";";
		}
		if (deviceDict[deviceDict.Length - 1] == ';')
		{
			deviceDict = deviceDict.Remove(deviceDict.Length - 1);
		}
		deviceDict += "}";
		icloudString = icloudString + "dictWithOPENUDIDKey$" + deviceDict + "@&@";
		JKPlayerPrefs.ProceedWorldForOldCloud("knights", 1, ref icloudString);
		JKPlayerPrefs.ProceedWorldForOldCloud("pirates", 2, ref icloudString);
		JKPlayerPrefs.ProceedWorldForOldCloud("wildwest", 3, ref icloudString);
		JKPlayerPrefs.ProceedWorldForOldCloud("gangsters", 4, ref icloudString);
		JKPlayerPrefs.ProceedWorldForOldCloud("space", 5, ref icloudString);
		return icloudString;
	}

	/// <summary>
	/// Either complete state maps to passed and either opened state maps to opened. GetRoomState is
	/// re-run for each comparison, and each run scans the whole dictionary.
	/// </summary>
	private static void ProceedWorldForOldCloud(string oldNameWorld, int numNewRoom, ref string icloudString)
	{
		if (JKUtils.GetRoomState(numNewRoom) == RoomState.CLOSED)
		{
			icloudString = icloudString + "stateOfWorld_" + oldNameWorld + "$closed@&@";
		}
		else if (JKUtils.GetRoomState(numNewRoom) == RoomState.COMPLETE_WITHOUT_HELMET || JKUtils.GetRoomState(numNewRoom) == RoomState.COMPLETE_WITH_HELMET)
		{
			icloudString = icloudString + "stateOfWorld_" + oldNameWorld + "$passed@&@";
		}
		else if (JKUtils.GetRoomState(numNewRoom) == RoomState.OPENED_WITH_HELMET || JKUtils.GetRoomState(numNewRoom) == RoomState.OPENED_WITHOUT_HELMET)
		{
			icloudString = icloudString + "stateOfWorld_" + oldNameWorld + "$opened@&@";
		}
	}

	/// <summary>
	/// Entries are joined as key$value with '@' between them and no trailing separator. For
	/// example, {a:1, b:2} gives "a$1@b$2", and an empty dictionary gives an empty string.
	/// </summary>
	public static string GetStringForSaveFromDict(Dictionary<string, string> _data)
	{
		string text = string.Empty;
		foreach (string key in _data.Keys)
		{
			string entry = key+ "$" + _data[key];
			text = text + entry + "@";
		}
		if (text.Length > 0)
		{
			text = text.Remove(text.Length - 1, 1);
		}
		return text;
	}

	public string GetStringForSave()
	{
		return JKPlayerPrefs.GetStringForSaveFromDict(this.data);
	}

	/// <summary>
	/// Reverses GetStringForSave: splits on '@', then each piece on '$', keeping the first two
	/// parts as key and value. Pieces without '$' are skipped, and a later duplicate key overwrites
	/// an earlier one.
	/// </summary>
	public Dictionary<string, string> ParseDataString(string txt)
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		if (txt.Length == 0)
		{
			return dictionary;
		}
		string[] dictLines = txt.Split(new char[]
		{
			'@'
		});
		foreach (string entry in dictLines)
		{
			string[] values = entry.Split(new char[]
			{
				'$'
			});
			if (values.Length > 1)
			{
				dictionary[values[0]] = values[1];
			}
		}
		return dictionary;
	}

	public void SetInt(string pKey, int pValue)
	{
		this.data[pKey] = pValue.ToString();
	}

	public void SetBool(string pKey, bool pValue)
	{
		this.SetInt(pKey, (!pValue) ? 0 : 1);
	}

	public void SetString(string pKey, string pValue)
	{
		this.data[pKey] = pValue;
	}

	/// <summary>
	/// A missing key reads as 0; a stored value that is not an integer string makes Convert.ToInt32
	/// throw.
	/// </summary>
	public int GetInt(string pKey)
	{
		if (!this.data.ContainsKey(pKey))
		{
			return 0;
		}
		return Convert.ToInt32(this.data[pKey]);
	}

	public bool GetBool(string pKey)
	{
		return this.data.ContainsKey(pKey) && Convert.ToInt32(this.data[pKey]) != 0;
	}

	public string GetString(string pKey)
	{
		if (!this.data.ContainsKey(pKey))
		{
			return string.Empty;
		}
		return this.data[pKey];
	}

	public bool HasKey(string pKey)
	{
		return this.data.ContainsKey(pKey);
	}

	/// <summary>
	/// A missing key starts from 0, so adding 3 to a new key stores "3". DecreaseValue passes the
	/// negated amount, so decreasing "5" by 2 stores "3".
	/// </summary>
	public void IncreaseValue(string pKey, int adding = 1)
	{
		this.SetInt(pKey, this.GetInt(pKey) + adding);
	}

	public void DecreaseValue(string pKey, int decreasing = 1)
	{
		this.IncreaseValue(pKey, -decreasing);
	}
}
