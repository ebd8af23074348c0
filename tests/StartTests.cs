/*
 * Runs the game's start twice through the Play and Host test helpers and checks the saved state
 * after each run. The first run, from a fresh state, must open the main menu and create the start
 * counter, first-level save, import flag, helmets and sync flag, with music playing and no
 * exceptions. The second run starts from the data string the first Fresh call returned.
 */
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
	[Fact]
	public void FirstRunCreatesSavesAndLaterRunCountsTheStart()
	{
		string data = Play.Fresh();
		GameObject gm = Play.Start();
		Assert.Equal("mainMenu", SceneManager.GetActiveScene().name);
		Assert.False(GameManager.highDevice);
		// If the text equalled its key, the lookup would have found no loaded entry.
		Assert.NotEqual("_loc_cloudQuestionOk", LocalizationController.Instance.GetLocalizedString("_loc_cloudQuestionOk").text);
		Assert.Equal(1, JKPlayerPrefs.Instance.GetInt("TIMES_GAME_STARTED_KEY"));
		Assert.True(JKPlayerPrefs.Instance.HasKey(MainFile.Instance.firstLevel));
		Assert.True(JKPlayerPrefs.Instance.GetBool(Constants.OLD_SAVES_IMPORTED_KEY));
		Assert.Equal(MainFile.Instance.initialHelmets, JKPlayerPrefs.Instance.GetInt(Constants.HELMETS_KEY));
		Assert.True(gm.GetComponent<SoundManager>().musicHolder.musicFader.audioSource.isPlaying);
		Assert.True(Social.SignedIn);
		Assert.True(JKPlayerPrefs.Instance.GetBool(Constants.WAS_SYNCED_ONCE_KEY));
		Assert.Empty(Host.Exceptions);

		// A later run on a large screen whose culture writes decimals with a comma: a high device, the
		// texts' line spacing read as the file writes it, the saves kept and the start counted.
		JKPlayerPrefs.Instance.SetString(MainFile.Instance.firstLevel, "700#5");
		// Writing this before the second run lets the last assertion show the start kept existing
		// saves.
		JKPlayerPrefs.Instance.Save();
		Play.Fresh();
		Host.Reset(data);
		Screen.width = 2048;
		Screen.height = 1536;
		CultureInfo culture = CultureInfo.CurrentCulture;
		// A de-DE culture writes 1.5 as "1,5", so the second run's lineSpace must come out as 1.5f
		// whatever the current culture.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		Resources.Register("localization/English", new TextAsset("<texts><loc name=\"_loc_title\" text=\"Title\" lineSpace=\"1.5\"/></texts>"));
		Play.Start();
		CultureInfo.CurrentCulture = culture;
		Assert.Equal(1.5f, LocalizationController.Instance.GetLocalizedString("_loc_title").lineSpacing);
		Assert.True(GameManager.highDevice);
		Assert.Equal(2, JKPlayerPrefs.Instance.GetInt("TIMES_GAME_STARTED_KEY"));
		Assert.True(JKPlayerPrefs.Instance.GetBool("GAME_WAS_STARTED_SECOND_TIME_KEY"));
		Assert.Equal("700#5", JKPlayerPrefs.Instance.GetString(MainFile.Instance.firstLevel));
		Assert.Empty(Host.Exceptions);
	}
}
