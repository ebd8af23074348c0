/*
 * Static bridge from game code to native platform features: notifications, a cloud-save prompt,
 * save loading and a few queries. Android calls go through AndroidJavaClass to static methods of
 * one Java plugin class, and each proxy is disposed by its using declaration when the method
 * returns. The iOS entry points are declared as statically linked externs, but only the music
 * query calls one, behind a platform check; the other iOS-named wrappers have empty bodies or
 * fixed results.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

public class JNIController
{

    //GLOBAL NOTIFICATIONS IOS

    [DllImport("__Internal")]
    private static extern void _SetShceduledNotify(string pTitle, string pText, int pSeconds);

    [DllImport("__Internal")]
    private static extern void _CancelAllLocalNotify();

    [DllImport("__Internal")]
    private static extern void _RegisterLocalNotifications();

    [DllImport("__Internal")]
    private static extern void _ShowMessageAboutDataInCloud(string pTitle, string pText, string okText, string noText, string pMethodOk, string pMethodNo, string classs);

    [DllImport("__Internal")]
    private static extern void _GorFromUnityCombinedLocalAndCloudStrings(string pString);

    [DllImport("__Internal")]
    private static extern void _GetSavesStringIOSHD(string classReciever, string methodReciever);

    [DllImport("__Internal")]
    private static extern void _GetSavesStringIOSCO2(string classReciever, string methodReciever);

    [DllImport("__Internal")]
    private static extern void _ResetCloudProgress();

    [DllImport("__Internal")]
    private static extern void _ResetOldCloudProgress();

    [DllImport("__Internal")]
    private static extern bool _CanShowNativeRatingWindow();

    [DllImport("__Internal")]
    private static extern void _ShowRatingIosPopup();

    [DllImport("__Internal")]
    private static extern bool _IsIpodMusicPlaying();

    public static void SetShceduledNotify(string pTitle, string pText, int pSeconds, int id)
    {
        using AndroidJavaClass pluginClass = new AndroidJavaClass("com.TalbeVel.CoverOrange.gp.jkextension.JKExtension");
        if (pluginClass != null)
        {
            // Seconds are cast to long so the Java call is matched against a long parameter rather
            // than an int one.
            pluginClass.CallStatic("SetNotification", pTitle, pText, (long)pSeconds, id);
        }

    }

    public static void CancelAllLocalNotify()
    {
        using AndroidJavaClass pluginClass = new AndroidJavaClass("com.TalbeVel.CoverOrange.gp.jkextension.JKExtension");
        if (pluginClass != null)
        {
            pluginClass.CallStatic("ClearNotifys");
        }
    }

    public static void RegisterLocalNotifications()
    {
    }

    public static void ShowMessageAboutDataInCloud(string pTitle, string pText, string okText, string noText, string pMethodOk, string pMethodNo)
    {
        using AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        using AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        using AndroidJavaClass pluginClass = new AndroidJavaClass("com.TalbeVel.CoverOrange.gp.jkextension.JKExtension");
        if (pluginClass != null)
        {
            // The method names and the fixed receiver name GameManager reach the plugin only as
            // plain strings, so the compiler will not catch a rename of those methods or of that
            // object.
            pluginClass.CallStatic("ShowNotifyAboutCloud", pTitle, pText, okText, noText, pMethodOk, pMethodNo , "GameManager");
        }
    }

    public static void GorFromUnityCombinedLocalAndCloudStrings(string pString)
    {
    }

    public static void GetSavesStringIOSHD(string classReciever, string methodReciever)
    {

    }

    public static void GetSavesStringIOSCO2(string classReciever, string methodReciever)
    {

    }

    public static void GetSavesStringAndroid(string methodReciever,string classReciever, string nameFIle, string methodNoSaves)
    {
        using AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        using AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        using AndroidJavaClass pluginClass = new AndroidJavaClass("com.TalbeVel.CoverOrange.gp.jkextension.JKExtension");
        if (pluginClass != null)
        {
            // Arguments go in the order method, class, file name, no-saves method, following this
            // method's own parameter order rather than putting the class first.
            pluginClass.CallStatic("GetSavesString", methodReciever, classReciever, nameFIle , methodNoSaves);
        }
    }

    public static void ResetCloudProgress()
    {
        Debug.Log("Reset Cloud Progress");
        // On Android the reset is delegated to the CloudController singleton, and no native call
        // is made here.
        CloudController.Instance.ResetAndroidCloudProgress();
    }

    public static void ResetOldCloudProgress()
    {
        Debug.Log("Reset old Cloud Progress");
    }

    public static bool CanShowNativeRatingWindow()
    {
        // Always false, so callers never take the native rating path through this class.
        return false;
    }

    public static void ShowRatingIosPopup()
    {
    }

    public static bool IsIpodMusicPlaying()
    {
        // Outside iOS the extern is never touched, because an __Internal symbol exists only in a
        // statically linked native build; every other platform gets false.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return _IsIpodMusicPlaying();
        }
        return false;
    }
}
