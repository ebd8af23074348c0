/*
 * Runs the in-level pause menu: sound and music toggles saved to JKPlayerPrefs, the level number
 * shown in part 2, reset and exit, and help and shop boxes opened over the pause box. While a help
 * or shop box is open, the pause box's back button is turned off and GameManager.gameState names
 * the sub-screen; the box's close callback restores both. Music gets a low-pass effect while
 * paused, which ResetHandler and BackToLevelControllerHandler turn off again. The two promo
 * buttons start hidden and appear only when ShowOrNotAdditionalButtons is called.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PauseController : MonoBehaviour 
{
	public GameObject RPMButton;
	public GameObject OtherCOButton;
	public Text numLevel;
	public Toggle musicButton;
	public Toggle soundButton;
	public GameObject helpbigPrefab;
	public BaseBoxPanel helpBigController;
	public GameObject shopPrefab;
	public BaseBoxPanel shopBoxController;

	/// <summary>
	/// Blocks SoundHandler and MusicHandler while the code itself sets a toggle, so a programmatic
	/// change is not handled as a user press.
	/// </summary>
	private bool canEventToggles = false;

	void Start()
	{
		// Set before canEventToggles becomes true, so loading the saved values does not replay the
		// click sound or save again.
		musicButton.isOn = JKPlayerPrefs.Instance.GetBool(Constants.MUSIC_OPTION_KEY);
		soundButton.isOn = JKPlayerPrefs.Instance.GetBool(Constants.SOUNDS_OPTION_KEY);
		canEventToggles = true;
		SetNumLevel();
		SoundManager.Instance.SetActiveLowPassForMusic(true);

		// Both promo buttons start hidden; ShowOrNotAdditionalButtons is what reveals the ones not
		// yet pressed.
		HideAdditionalButtonsHandler();
	}

	/// <summary>
	/// A button whose pressed flag is already saved stays hidden; otherwise it is shown with a
	/// looping shake that ignores time scale, so it moves while the game is paused.
	/// </summary>
	public void ShowOrNotAdditionalButtons()
	{
		Debug.Log("Show or not additional buttons");
		if(JKPlayerPrefs.Instance.GetBool(Constants.OTHER_VERSION_BUTTON_WAS_PRESSED_KEY))
		{
			HideOtherCOButton();
		}
		else
		{
			OtherCOButton.SetActive(true);

			iTween.ShakePosition(OtherCOButton, iTween.Hash("name", "shakingOtherVersionButton",
				"amount", new Vector3(0.026f, 0.026f, 1),
				"isLocal", false,
				"time", 0.3f,
				"ignoretimescale", true,
				"looptype", iTween.LoopType.pingPong
			));
		}

		if(JKPlayerPrefs.Instance.GetBool(Constants.RPM_VERSION_BUTTON_WAS_PRESSED_KEY))
		{
			HideRPMButton();
		}
		else
		{
			RPMButton.SetActive(true);
			iTween.ShakePosition(RPMButton, iTween.Hash("name", "shakingOtherVersionButton",
				"amount", new Vector3(0.026f, 0.026f, 1),
				"isLocal", false,
				"time", 0.3f,
				"ignoretimescale", true,
				"looptype", iTween.LoopType.pingPong
			));
		}
	}

	private void SetNumLevel()
	{
		if(MainFile.Instance.part == 2)
		{
			// Only roomLevel is taken from the parse of the active scene's name; outside part 2
			// the label is left as it is.
			var levelCoords = JKUtils.GetLevelParseNum(SceneManager.GetActiveScene().name);
			numLevel.text = levelCoords.roomLevel;
		}
	}

	public void OtherCOButtonHandler()
	{
		JKUtils.SendAnalytic("Other version button pressed from pause: " + MainFile.Instance.nameGame);
		SoundManager.Instance.PlaySound("anyButtonsPressure", false, false, true);
		// Saving the pressed flag before opening the link makes ShowOrNotAdditionalButtons keep
		// this button hidden from then on.
		JKPlayerPrefs.Instance.SetBool(Constants.OTHER_VERSION_BUTTON_WAS_PRESSED_KEY, true);
		JKPlayerPrefs.Instance.Save();
		Application.OpenURL(MainFile.Instance.otherPartLink);
	}

	public void RPMButtonHandler()
	{
		JKUtils.SendAnalytic("RPM button pressed from pause: " + MainFile.Instance.nameGame);
		SoundManager.Instance.PlaySound("anyButtonsPressure", false, false, true);
		JKPlayerPrefs.Instance.SetBool(Constants.RPM_VERSION_BUTTON_WAS_PRESSED_KEY, true);
		JKPlayerPrefs.Instance.Save();
		Application.OpenURL(MainFile.Instance.RPMLink);
	}

	public void HideAdditionalButtonsHandler()
	{
		HideRPMButton();
		HideOtherCOButton();
	}

	private void HideRPMButton()
	{
		RPMButton.SetActive(false);
	}

	private void HideOtherCOButton()
	{
		OtherCOButton.SetActive(false);
	}

    public void SoundHandler()
    {
    	if(!canEventToggles)
    		return;
    	SoundManager.Instance.PlaySound("anyButtonsPressure", false, false, true);
		JKPlayerPrefs.Instance.SetBool(Constants.SOUNDS_OPTION_KEY, soundButton.isOn);
		SoundManager.Instance.SetSoundsActivity();
		JKPlayerPrefs.Instance.Save();
    }

	public void MusicHandler()
	{
		if(!canEventToggles)
			return;

		SoundManager.Instance.PlaySound("anyButtonsPressure", false, false, true);
		// When JNIController.IsIpodMusicPlaying reports true, music is saved as off and the toggle
		// is forced off, whatever the user chose.
		if (!JNIController.IsIpodMusicPlaying()) {
			JKPlayerPrefs.Instance.SetBool (Constants.MUSIC_OPTION_KEY, musicButton.isOn);
		} else {
			JKPlayerPrefs.Instance.SetBool (Constants.MUSIC_OPTION_KEY, false);
			// The guard is dropped and restored around the assignment, so the forced isOn change
			// does not call this handler again.
			canEventToggles = false;
			musicButton.isOn = false;
			canEventToggles = true;
		}
		SoundManager.Instance.SetMusicActivity();
		JKPlayerPrefs.Instance.Save();
	}

	public void ResetHandler()
	{
		SoundManager.Instance.PlaySound("anyButtonsPressure", false, false, true);
        SoundManager.Instance.SetActiveLowPassForMusic(false);
        LevelControllerCO2.Instance.ResetLevel();
	}

	public void ShopHandler()
	{
		SoundManager.Instance.PlaySound("anyButtonsPressure", false, false, true);

		// Turned off while the shop is open, so back input does not close the pause box under it;
		// CloseShop turns it on again.
		LevelControllerCO2.Instance.pauseBoxController.canBackButton = false;

		shopBoxController = Instantiate(shopPrefab).GetComponent<BaseBoxPanel>();
        // CloseShop is passed as the close callback, so closing the box clears the reference and
        // returns the state to LEVEL_PAUSE.
        shopBoxController.InitBox(default(LocalizationItem), default(LocalizationItem), null, CloseShop, null, true, true);
        ShopController shopController = shopBoxController.GetComponent<ShopController>();
        shopController.Init();

        GameManager.gameState = GameState.LEVEL_PAUSE_SHOP;
	}

	void CloseShop()
	{
        shopBoxController = null;

		LevelControllerCO2.Instance.pauseBoxController.canBackButton = true;

		GameManager.gameState = GameState.LEVEL_PAUSE;
	}

	public void BackToLevelControllerHandler()
	{
		SoundManager.Instance.PlaySound("anyButtonsPressure", false, false, true);
		LevelControllerCO2.Instance.BackToLevelSelectorFromPause();
        // The low-pass filter switched on in Start is switched off when leaving the pause for the
        // level selector.
        SoundManager.Instance.SetActiveLowPassForMusic(false);
	}

	public void HelpHandler()
	{
		SoundManager.Instance.PlaySound("anyButtonsPressure", false, false, true);

		LevelControllerCO2.Instance.pauseBoxController.canBackButton = false;

		helpBigController = Instantiate(helpbigPrefab).GetComponent<BaseBoxPanel>();
		// Works the same way as ShopHandler, with CloseHelp as the close callback and
		// LEVEL_PAUSE_HELP as the state.
		helpBigController.InitBox(default(LocalizationItem), default(LocalizationItem), null, CloseHelp, null, true, true);

		GameManager.gameState = GameState.LEVEL_PAUSE_HELP;
	}

	void CloseHelp()
	{
		helpBigController = null;
		LevelControllerCO2.Instance.pauseBoxController.canBackButton = true;
		GameManager.gameState = GameState.LEVEL_PAUSE;
	}
}
