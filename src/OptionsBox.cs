/*
 * Runs the options box. Init copies the music, sound and cloud-save prefs into the toggles, and
 * the toggle handlers write changes back to JKPlayerPrefs, apply them through SoundManager or
 * CloudController, and save. canEventToggles is cleared whenever the code itself sets a toggle, so
 * the handlers fired by those changes return at once. The box can also open a credits box on top
 * of itself and blocks its own back button until the credits close. Instance points at the box
 * from Init until it is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;


public class OptionsBox : MonoBehaviour
{

    public static OptionsBox Instance = null;

    public BaseBoxPanel baseBoxPanel;

    public Toggle soundToggle;

    public Toggle musicToggle;

    public Toggle cloudToggle;

    public Image musicImage;

    public Image soundImage;

    public GameObject creditsPanelPrefab;
    public BaseBoxPanel creditsBasePanel;

    /// <summary>
    /// False while code sets toggle values, so the change events they raise are ignored by the
    /// handlers.
    /// </summary>
    private bool canEventToggles = false;

    public void Init()
    {
        Instance = this;

        canEventToggles = false;
        // Cloud saving counts as available when signed in on Android or when running on iPhone.
        // The toggle is on only if the pref is set and this holds, so an Android player who is not
        // signed in sees it off even with the pref true.
        bool cloudAvailable = (Social.localUser.authenticated && Application.platform == RuntimePlatform.Android) || Application.platform == RuntimePlatform.IPhonePlayer;

        cloudToggle.isOn = JKPlayerPrefs.Instance.GetBool(Constants.CAN_SEND_ICLOUD_KEY) && cloudAvailable;
        musicToggle.isOn = JKPlayerPrefs.Instance.GetBool(Constants.MUSIC_OPTION_KEY);
        soundToggle.isOn = JKPlayerPrefs.Instance.GetBool(Constants.SOUNDS_OPTION_KEY);

        canEventToggles = true;
    }

    public void OpenCreditsHandler()
    {
        JKUtils.SendAnalytic("Open Credits");
        baseBoxPanel.SoundClickButton();

        // The credits box gets CreditsClosing and CreditsShowed as callbacks; CreditsShowed starts
        // the CreditsController.
        creditsBasePanel = Instantiate(creditsPanelPrefab).GetComponent<BaseBoxPanel>();
        creditsBasePanel.InitBox(default(LocalizationItem), default(LocalizationItem), null, null, CreditsClosing, true, true, true, CreditsShowed);
        // Keeps a back press from closing options under the credits; CreditsClosing turns it back
        // on.
        baseBoxPanel.canBackButton = false;
        GameManager.gameState = GameState.OPTIONS_CREDITS;
    }

    void CreditsShowed()
    {
        creditsBasePanel.GetComponent<CreditsController>().StartCredits();
    }

    void CreditsClosing()
    {
        creditsBasePanel.GetComponent<CreditsController>().HideCredits();
        GameManager.gameState = GameState.MAIN_MENU_OPTIONS;
        baseBoxPanel.canBackButton = true;
    }

	public void SwitchMusic()
	{
        if (!canEventToggles)
            return;

        JKUtils.SendAnalytic("Switch Music");
        baseBoxPanel.SoundClickButton();

        // While JNIController reports iPod music playing, music is forced off and the toggle reset
        // with events suppressed, so switching music on has no effect.
        if (!JNIController.IsIpodMusicPlaying())
        {
            JKPlayerPrefs.Instance.SetBool(Constants.MUSIC_OPTION_KEY, musicToggle.isOn);
        }             
        else
        {
            JKPlayerPrefs.Instance.SetBool(Constants.MUSIC_OPTION_KEY, false);
            canEventToggles = false;
            musicToggle.isOn = false;
            canEventToggles = true;
        }   

        // Applies the new pref through SoundManager before saving.
        SoundManager.Instance.SetMusicActivity();

        JKPlayerPrefs.Instance.Save();
	}

	public void SwitchSound()
	{

        if (!canEventToggles)
            return;

        JKUtils.SendAnalytic("Switch Sounds");
        baseBoxPanel.SoundClickButton();

        JKPlayerPrefs.Instance.SetBool(Constants.SOUNDS_OPTION_KEY, soundToggle.isOn);
        SoundManager.Instance.SetSoundsActivity();
        JKPlayerPrefs.Instance.Save();
    }

    public void iCloudSwitch()
    {
        if (!canEventToggles)
            return;

        JKUtils.SendAnalytic("Switch cloud");

        Debug.Log("Icloud setting switch");

        baseBoxPanel.SoundClickButton();

        // Same availability test as Init: only then is the toggle value stored, and switching on
        // also starts a cloud sync.
        if ((Social.localUser.authenticated && Application.platform == RuntimePlatform.Android) || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Debug.Log("Connected to google or ios platform, change can cloud setting to " + cloudToggle.isOn);
            JKPlayerPrefs.Instance.SetBool(Constants.CAN_SEND_ICLOUD_KEY, cloudToggle.isOn);

            if (!JKPlayerPrefs.Instance.GetBool(Constants.CAN_SEND_ICLOUD_KEY))
            {
                Debug.Log("Player disabled can cloud setting, make special flag for progress message false");
            }
            else
            {
                CloudController.Instance.SyncCloud();
            }
        }
        else
        {
            Debug.Log("No google connection, connect and after enable icloud");
            // On Android without sign-in the toggle change is not stored; a sign-in starts
            // instead, and only success turns cloud saving on, sets the social-login pref and
            // syncs. A failed sign-in changes nothing, and other platforms store nothing here.
            if (Application.platform == RuntimePlatform.Android)
            {
                Social.localUser.Authenticate(delegate (bool success)
                {
                    if (success)
                    {
                        JKPlayerPrefs.Instance.SetBool(Constants.SHOULD_TO_LOGIN_IN_SOCIAL_KEY, true);
                        JKPlayerPrefs.Instance.SetBool(Constants.CAN_SEND_ICLOUD_KEY, true);
                        CloudController.Instance.SyncCloud();
                    }
                }); 
            }
            
        }

        // Runs on every path, including those that changed nothing.
        JKPlayerPrefs.Instance.Save();

    }

    /// <summary>
    /// Re-reads the cloud pref into the toggle with events suppressed, without the platform test
    /// Init applies.
    /// </summary>
    public void UpdateICloudButton()
    {
        canEventToggles = false;
        cloudToggle.isOn = JKPlayerPrefs.Instance.GetBool(Constants.CAN_SEND_ICLOUD_KEY);
        canEventToggles = true;
    }

    public void PrivatePrivacyHandler()
    {
        Application.OpenURL("http://publisher.example/en/privacy-policy.html");
    }
    
    void OnDestroy()
    {
        Instance = null;
    }
}
