/*
 * Holds the game's settings, loaded from the Resources text asset named mainFile with JsonUtility,
 * which fills the public fields by matching JSON keys to field names. Instance creates the object
 * on first access and returns the cached one after that. ClearFile drops the cache so the next
 * access reads the asset again. The two save methods write the current field values out as
 * indented JSON, and GetScenesAsList returns the scenes array with surrounding whitespace trimmed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[System.Serializable]
public class MainFile
{
    /// <summary>
    /// Set true on the first load and never reset, not even by ClearFile.
    /// </summary>
    public static bool exists = false;

    public string version;
    public int build;
    public int openedRooms;
    public string otherPartLink;
    public string RPMLink;
    public string nameGame;
    public int part;
    public string prefixLevel;
    public bool withAd;
    public float physicsScale;
    public float cloudCapScale;

    public string initScene;
    public string mainMenuScene;
    public string roomSelectorScene;
    public string levelSelectorScene;
    public string garderobScene;
    public string[] scenes = new string[0];

    //AD DATA
    public string app_id;
    public string interstitialAd_id;
    public string videoAd_id;
    public string rewardedVideoAd_id;

    //Shop DATA
    public string smallHelmetsPackIAP;
    public string bigHelmetsPackIAP;
    public string unlimitedHelmetsIAP;
    public string unlockAllWorldsIAP;
    public string removeAdsIAP;
    public string IAPStoreName;
    public int smallPack;
    public int bigPack;

    //URLS
    public string ratingLevel;
    public string ratingLink;
    public string moreGamesLink;

    public int initialHelmets;
    public int maxScores;
    public int scoreDecreaseFreq;

    //Game Center 
    public string packageName;
    public string leaderboardID;

    public string firstLevel;

    public float frameDelay;
    public float physicsOffset;
    public string androidSavesFileName;

    public static MainFile instance = null;

    public static MainFile Instance
    {
        get
        {

            if (instance == null)
            {
                exists = true;

                // Resources.Load returns null when no asset named mainFile exists, and reading
                // text would then throw.
                TextAsset mainFile = Resources.Load<TextAsset>("mainFile");
                instance = JsonUtility.FromJson<MainFile>(mainFile.text);
            }


            return instance;
        }
    }

    public void SaveTestJsonFile()
    {
        StreamWriter file = File.CreateText("Assets/Resources/testJson.json");
        file.Write(JsonUtility.ToJson(this, true));
        file.Close();

    }

    /// <summary>
    /// File.CreateText replaces any existing file at _path.
    /// </summary>
    public void SaveJsonFile(string _path)
    {
        StreamWriter file = File.CreateText(_path);
        file.Write(JsonUtility.ToJson(this, true));
        file.Close();
    }

    /// <summary>
    /// Each entry is trimmed, so " menu " becomes "menu"; a null entry in scenes would throw.
    /// </summary>
    public List<string> GetScenesAsList()
    {
        List<string> res = new List<string>();

        foreach (string sceneName in scenes)
        {
            res.Add(sceneName.Trim());
        }

        return res;
    }

    public static void ClearFile()
    {
        instance = null;
    }
}
