/*
 * Syncs progress with a Google Play Games saved game whose name SetIosGameCloudKey sets; that call
 * must come before any read or write. SyncCloud reads the save and merges it into the prefs with
 * StoreCloudString, then writes back with SendToCloud. Until the player has answered once, cloud
 * data with further progress raises a question instead, and the answer returns through
 * iCloudMessageOk or iCloudMessageNo. Each device stores its own got and spent helmet totals under
 * "prih_" and "rash_" plus its device id, and HandleCloudHelmetsSync sums them.
 */
using System;
using System.Collections.Generic;
using GooglePlayGames;
using UnityEngine;

public class CloudController
{
    private static CloudController instance = null;
    private string cloudSaveName;

    public static CloudController Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new CloudController();
            }
            return instance;
        }
    }

    public void SetIosGameCloudKey()
    {
        cloudSaveName = MainFile.Instance.nameGame + Constants.ADDING_FOR_CLOUD_NAME;
    }

    // Helmets = initial + got - spent on this device + got - spent of every other device known from the cloud.
    public void HandleCloudHelmetsSync(bool sync = true)
    {
        JKPlayerPrefs prefs = JKPlayerPrefs.Instance;
        // Example: 3 initial, 5 got and 2 spent here, and another device with prih 4 and rash 1
        // gives 3 + 5 - 2 + 4 - 1 = 9.
        int helmets = MainFile.Instance.initialHelmets + prefs.GetInt(Constants.GOT_HELMETS_KEY) - prefs.GetInt(Constants.SPENT_HELMETS_KEY);
        foreach (string key in prefs.GetData().Keys)
        {
            if (key.StartsWith("prih_") && !key.EndsWith("initdebugsession"))
            {
                // The five-character prefix is cut off so each "prih_" entry is paired with the
                // "rash_" entry of the same device id.
                helmets += prefs.GetInt(key) - prefs.GetInt("rash_" + key.Substring(5));
            }
        }
        prefs.SetInt(Constants.HELMETS_KEY, helmets);
        prefs.Save();
        if (sync)
        {
            SyncCloud();
        }
    }

    public void SyncCloud()
    {
        // Syncing needs the player's permission flag and a signed-in user.
        if (!JKPlayerPrefs.Instance.GetBool(Constants.CAN_SEND_ICLOUD_KEY) || !Social.localUser.authenticated)
        {
            return;
        }
        Debug.Log("Sync cloud");
        string cloudString = PlayGamesPlatform.Instance.SavedGame.Read(cloudSaveName);
        // Until the player answers, syncing stops here without merging or writing;
        // DealWithCloudData sets the flag that ends this.
        if (!JKPlayerPrefs.Instance.GetBool(Constants.WAS_ASKED_ABOUT_PROGRESS_INCLOUD) && CloudHasNewProgress(cloudString))
        {
            ShowCloudPopUp(false);
            return;
        }
        StoreCloudString(cloudString);
        SendToCloud();
    }

    // Merges progress in JKPlayerPrefs' save format into the local prefs.
    public void StoreCloudString(string cloudString)
    {
        JKPlayerPrefs prefs = JKPlayerPrefs.Instance;
        string deviceId = JKUtils.DeviceID();
        foreach (KeyValuePair<string, string> pair in prefs.ParseDataString(cloudString))
        {
            string key = pair.Key;
            // Score and state each keep their higher value separately: local score 120 with state
            // 1 and cloud score 90 with state 2 give 120 and 2.
            if (key.StartsWith(MainFile.Instance.prefixLevel))
            {
                LevelFromSave local = JKUtils.GetLevelFromPrefs(key);
                LevelFromSave cloud = LevelFromSave.CreateStruct(pair.Value);
                if (local.score < cloud.score)
                    local.score = cloud.score;
                if (local.state < cloud.state)
                    local.state = cloud.state;
                prefs.SetString(key, LevelFromSave.CreateString(local));
            }
            else if (key == Constants.TOTAL_ANIMAL_STARS_KEY || key == Constants.TOTAL_TIME_STARS_KEY || key == Constants.SAVED_ORANGES_KEY)
            {
                // Totals keep the maximum rather than the sum, so merging the same cloud string
                // twice changes nothing.
                prefs.SetInt(key, Math.Max(prefs.GetInt(key), Convert.ToInt32(pair.Value)));
            }
            else if (key == Constants.HAS_UNLIMITED_HELMETS || key == Constants.HAS_UNLOCK_ALL_WORLDS || key == Constants.HAS_REMOVE_ADS)
            {
                // Purchases can only be switched on from the cloud, never off.
                if (Convert.ToInt32(pair.Value) != 0)
                    prefs.SetBool(key, true);
            }
            else if ((key.StartsWith("prih_") || key.StartsWith("rash_")) && key.Substring(5) != deviceId)
            {
                prefs.SetString(key, pair.Value);
            }
        }
        // False keeps this from calling SyncCloud, which would merge again and loop.
        HandleCloudHelmetsSync(false);
        NotificationCenter.getI.postNotification(Constants.ICLOUD_CHANGED_NOTIFY, null);
    }

    // The bool only marks a debug call (the menu's debug button); SyncCloud asks with false.
    public void ShowCloudPopUp(bool debug)
    {
        Debug.Log("Ask about progress in cloud, debug: " + debug);
        LocalizationController loc = LocalizationController.Instance;
        // The last two strings are the method names the answer is sent back to.
        JNIController.ShowMessageAboutDataInCloud(loc.GetLocalizedString("_loc_cloudQuestionTitle").text, loc.GetLocalizedString("_loc_cloudQuestionText").text,
            loc.GetLocalizedString("_loc_cloudQuestionOk").text, loc.GetLocalizedString("_loc_cloudQuestionNo").text, "iCloudMessageOk", "iCloudMessageNo");
    }

    public void iCloudMessageOk()
    {
        DealWithCloudData(HowToDealWithnonProgressData.APPLY_FROM_CLOUD);
    }

    public void iCloudMessageNo()
    {
        DealWithCloudData(HowToDealWithnonProgressData.SEND_TO_CLOUD);
    }

    public void ResetAndroidCloudProgress()
    {
        PlayGamesPlatform.Instance.SavedGame.Write(cloudSaveName, string.Empty);
    }

    private void DealWithCloudData(HowToDealWithnonProgressData how)
    {
        // Both answers end in SendToCloud, which writes the merged state after Ok and the local
        // state after No.
        JKPlayerPrefs.Instance.SetBool(Constants.WAS_ASKED_ABOUT_PROGRESS_INCLOUD, true);
        if (how == HowToDealWithnonProgressData.APPLY_FROM_CLOUD)
        {
            StoreCloudString(PlayGamesPlatform.Instance.SavedGame.Read(cloudSaveName));
        }
        SendToCloud();
    }

    // A level in the cloud further on than here.
    private bool CloudHasNewProgress(string cloudString)
    {
        foreach (KeyValuePair<string, string> pair in JKPlayerPrefs.Instance.ParseDataString(cloudString))
        {
            // Only level state is compared here; scores alone never trigger the question.
            if (pair.Key.StartsWith(MainFile.Instance.prefixLevel) && LevelFromSave.CreateStruct(pair.Value).state > JKUtils.GetLevelFromPrefs(pair.Key).state)
            {
                return true;
            }
        }
        return false;
    }

    // Writes the local progress with this device's got/spent helmets as its "prih_"/"rash_" pair.
    private void SendToCloud()
    {
        JKPlayerPrefs prefs = JKPlayerPrefs.Instance;
        string deviceId = JKUtils.DeviceID();
        // This flag is set before the copy, so it is included in the written data.
        prefs.SetBool(Constants.WAS_SYNCED_ONCE_KEY, true);
        // A copy is taken so the per-device helmet keys go only to the cloud, not into the local
        // prefs.
        Dictionary<string, string> data = new Dictionary<string, string>(prefs.GetData());
        data["prih_" + deviceId] = prefs.GetInt(Constants.GOT_HELMETS_KEY).ToString();
        data["rash_" + deviceId] = prefs.GetInt(Constants.SPENT_HELMETS_KEY).ToString();
        PlayGamesPlatform.Instance.SavedGame.Write(cloudSaveName, JKPlayerPrefs.GetStringForSaveFromDict(data));
        prefs.Save();
    }
}
