// The main menu and what it opens (options, credits, shop, remove ads, rewarded
// video, wardrobe, game services, links), each run from the menu as the player reaches it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Each test starts from a fresh game, drives the menu through its public handlers, and ends by
/// checking that no exception reached the host.
/// </summary>
public class MenuTests : IDisposable
{
	/// <summary>
	/// Console output is saved here so Dispose can restore it after each test.
	/// </summary>
	readonly TextWriter stdout = Console.Out;
	readonly StringWriter log = new StringWriter();
	/// <summary>
	/// The data returned by Play.Fresh in the constructor; one test passes it to Host.Reset to
	/// start a second run.
	/// </summary>
	readonly string data;

	public MenuTests()
	{
		// Output is redirected before Play.Fresh, so the whole run's console output lands in
		// `log`, where tests search for "Switch", "Social:" and "Analytics event" lines.
		Console.SetOut(log);
		data = Play.Fresh();
	}

	/// <summary>
	/// Without restoring the console, later test classes would keep writing into this instance's
	/// `log`.
	/// </summary>
	public void Dispose() => Console.SetOut(stdout);

	static string Scene => SceneManager.GetActiveScene().name;
	static JKPlayerPrefs Prefs => JKPlayerPrefs.Instance;
	static int Helmets => Prefs.GetInt(Constants.HELMETS_KEY);

	/// <summary>The game started and its main menu laid out and faded in.</summary>
	static MainMenuController Menu()
	{
		// The game is started only when the active scene is not the main menu. The menu objects
		// are built on every call, and the 30 frames let the fade-in finish.
		if (Scene != MainFile.Instance.mainMenuScene)
			Play.Start();
		MainMenuController menu = MenuScene.Menu();
		Play.Frames(30);
		return menu;
	}

	/// <summary>
	/// The first Play press opens comix_1 and marks the current level to open after it. After
	/// Play.Fresh and Host.Reset(data), a second press is expected to lead to the room selector
	/// instead.
	/// </summary>
	[Fact]
	public void PlayOpensTheFirstComixOnceThenTheRoomSelector()
	{
		Menu().PlayButtonPressed();
		Play.Until(() => Scene == "comix_1", 2);
		Assert.Equal(GameState.MAIN_MENU_COMIX, GameManager.gameState);
		Assert.True(ComixController.openCurrentLevelAfterClose);

		Play.Fresh();
		Host.Reset(data);
		Menu().PlayButtonPressed();
		Play.Until(() => Scene == MainFile.Instance.roomSelectorScene, 2);
		Assert.Empty(Host.Exceptions);
	}
	[Fact]
	public void OptionsStoreAndApplyTheToggles_CreditsOpenOnTop()
	{
		MainMenuController menu = Menu();
		menu.OptionsHandler();
		OptionsBox box = OptionsBox.Instance;
		Assert.Equal(GameState.MAIN_MENU_OPTIONS, GameManager.gameState);
		// All three options start on, and opening the box must not log any "Switch" line.
		Assert.True(box.musicToggle.isOn && box.soundToggle.isOn && box.cloudToggle.isOn);
		Assert.DoesNotContain("Switch", log.ToString());

		box.musicToggle.isOn = false;
		box.soundToggle.isOn = false;
		Assert.False(Prefs.GetBool("MUSIC_OPTION_KEY") || Prefs.GetBool("SOUNDS_OPTION_KEY"));
		SoundManager.Instance.mainMixer.GetFloat("musicMixerVolume", out float music);
		SoundManager.Instance.mainMixer.GetFloat("soundsMixerVolume", out float sounds);
		// -80 is the floor of Unity's mixer volume range in decibels, so both switched-off
		// channels are fully muted.
		Assert.Equal((-80f, -80f), (music, sounds));
		box.cloudToggle.isOn = false;
		Assert.False(Prefs.GetBool("CAN_SEND_ICLOUD_KEY"));
		string cloud = MainFile.Instance.nameGame + Constants.ADDING_FOR_CLOUD_NAME;
		// An empty cloud save is written first, so the Contains check below can pass only if
		// switching cloud back on writes the first level into that save.
		GooglePlayGames.PlayGamesPlatform.Instance.SavedGame.Write(cloud, "");
		box.cloudToggle.isOn = true;
		Assert.True(Prefs.GetBool("CAN_SEND_ICLOUD_KEY"));
		Assert.Contains(MainFile.Instance.firstLevel, GooglePlayGames.PlayGamesPlatform.Instance.SavedGame.Read(cloud));
		box.PrivatePrivacyHandler();
		Assert.Contains("http://publisher.example/en/privacy-policy.html", Host.OpenedUrls);

		box.OpenCreditsHandler();
		Assert.Equal(GameState.OPTIONS_CREDITS, GameManager.gameState);
		Play.Seconds(5);
		CreditsController credits = box.creditsBasePanel.GetComponent<CreditsController>();
		Assert.Equal(new[] { "Credits", "A puzzle game", "v. " + Application.version, "example.com", "Development" },
			credits.parentForText.Cast<Transform>().Take(5).Select(t => t.GetComponent<UnityEngine.UI.Text>().text));
		// After five seconds the credits texts have scrolled upward, which leaves a positive
		// anchored y.
		Assert.True(credits.parentForText.anchoredPosition.y > 0f);
		Input.PressKey(KeyCode.Escape);
		Play.Frames(20);
		// A destroyed Unity object compares as false, so this shows that Escape destroyed the
		// credits box while the options box stayed open.
		Assert.False(credits);
		Assert.Equal(GameState.MAIN_MENU_OPTIONS, GameManager.gameState);
		Assert.NotNull(OptionsBox.Instance);

		Input.PressKey(KeyCode.Escape);
		Play.Frames(20);
		// A second Escape closes the options box and brings back the main menu state with time
		// running.
		Assert.Null(OptionsBox.Instance);
		Assert.Equal((GameState.MAIN_MENU, 1f), (GameManager.gameState, Time.timeScale));
		Assert.Empty(Host.Exceptions);
	}

	/// <summary>
	/// The shop pauses time while it is open. An unpaid buy changes nothing and clears `isBuying`.
	/// Paid buys of the small and big packs take helmets from 3 to 23, and unlimited helmets marks
	/// the three helmet products sold out.
	/// </summary>
	[Fact]
	public void ShopShowsHelmetsAndPrices_UnpaidFails_PaidRunsEachProduct()
	{
		MainMenuController menu = Menu();
		menu.ShopButtonPressed();
		ShopController shop = ShopController.Instance;
		Assert.Equal((GameState.MAIN_MENU_SHOP, 0f), (GameManager.gameState, Time.timeScale));
		Assert.False(shop.restorePurchasesRect.gameObject.activeSelf);
		Assert.Equal("Your helmets:  3", shop.currentHelmets.text);
		Assert.Equal("$0.99", shop.bigPackButton.price.text);
		Assert.True(shop.smallPackButton.button.enabled && shop.unlimitedHelmetsButton.button.enabled);

		shop.smallPackButton.button.onClick.Invoke();
		Assert.False(ShopController.isBuying);
		Assert.Equal(3, Helmets);

		StandInStore.TestPaid = true;
		shop.smallPackButton.button.onClick.Invoke();
		shop.bigPackButton.button.onClick.Invoke();
		Assert.Equal("Your helmets:  23", shop.currentHelmets.text);
		shop.unlockAllWorldsButton.button.onClick.Invoke();
		Assert.True(Prefs.GetBool(Constants.HAS_UNLOCK_ALL_WORLDS));
		Assert.True(shop.unlockAllWorldsButton.soldOut.enabled);
		shop.unlimitedHelmetsButton.button.onClick.Invoke();
		Assert.True(Prefs.GetBool(Constants.HAS_UNLIMITED_HELMETS));
		Assert.Equal("You have unlimited helmets", shop.currentHelmets.text);
		Assert.True(new[] { shop.smallPackButton, shop.bigPackButton, shop.unlimitedHelmetsButton }.All(b => b.soldOut.enabled && !b.button.enabled));
		Assert.False(ShopController.isBuying);

		// The shop is closed through its own close button, which is found as the active
		// "shopBox(Clone)".
		MenuScene.OpenBox("shopBox").CloseButton.onClick.Invoke();
		Play.Frames(20);
		Assert.Null(ShopController.Instance);
		Assert.Equal((GameState.MAIN_MENU, 1f), (GameManager.gameState, Time.timeScale));
		Assert.Empty(Host.Exceptions);
	}

	/// <summary>
	/// An unpaid remove-ads leaves the save flag off. A paid one sets it, and a little over a
	/// second later the button is hidden and interstitials can no longer show, even right after
	/// LoadAd.
	/// </summary>
	[Fact]
	public void RemoveAdsFromTheMenuHidesItsButtonAndTheAds()
	{
		MainMenuController menu = Menu();
		Assert.True(menu.removeAdsButton.activeSelf);
		menu.RemoveAdsHandler();
		Assert.False(ShopController.isBuying);
		Assert.False(Prefs.GetBool(Constants.HAS_REMOVE_ADS));

		StandInStore.TestPaid = true;
		menu.RemoveAdsHandler();
		Assert.True(Prefs.GetBool(Constants.HAS_REMOVE_ADS));
		AdsController.Instance.LoadAd(AdsController.AdType.INTERSTICIAL);
		Play.Seconds(1.1f);
		Assert.False(menu.removeAdsButton.activeSelf);
		Assert.False(AdsController.Instance.IsPossibleToShowAd(AdsController.AdType.INTERSTICIAL));
		Assert.Empty(Host.Exceptions);
	}

	/// <summary>
	/// The test waits until the ad is ready, which enables the button and hides the loading
	/// indicator.
	/// </summary>
	[Fact]
	public void RewardedVideoGivesAHelmet_TellsIt_AndCountsSixHours()
	{
		MainMenuController menu = Menu();
		RewardedVideoButton button = menu.rewardedVideoButtonController;
		Play.Until(() => button.rewardedVideoButton.enabled, 2);
		Assert.False(button.loadingIndicator.activeSelf);

		button.rewardedVideoButton.onClick.Invoke();
		Assert.Equal(4, Helmets);
		Assert.Equal(GameState.MAIN_MENU_MESSAGE_GET_HELMET_AFTER_REWARDED_AD, GameManager.gameState);
		BaseBoxPanel message = MenuScene.OpenBox("smallMessageBox");
		Assert.Equal("You got one helmet!", message.text.text);
		Assert.False(button.rewardedVideoButton.enabled);
		// The pattern allows for up to ten seconds passing after the reward, so "06:00:00" down to
		// "05:59:50" are all accepted.
		Assert.Matches("^(06:00:00|05:59:5[0-9])$", button.rewardedVideoButtonCounter.text);

		message.YesButton.onClick.Invoke();
		Play.Frames(20);
		Assert.Equal((GameState.MAIN_MENU, 1f), (GameManager.gameState, Time.timeScale));
		Assert.True(button.rewardedVideoButtonCounter.enabled);
		// Moving the saved time six hours back stands in for waiting, and the saved value is the
		// DateTime's ToBinary form written as a string.
		Prefs.SetString("LAST_TIME_REWARDED_VIDEO_KEY", DateTime.Now.AddHours(-6).ToBinary().ToString());
		Play.Seconds(1.1f); // six hours on, the next ad is there
		Assert.True(button.rewardedVideoButton.enabled && !button.loadingIndicator.activeSelf);
		Assert.Empty(Host.Exceptions);
	}

	/// <summary>
	/// The wardrobe scene is built after its load finishes; the two frames run Awake and Start.
	/// </summary>
	[Fact]
	public void WardrobeDressesTheOrangeAndBackSavesIt()
	{
		Menu().GarderobButtonPressed();
		Play.Until(() => Scene == MainFile.Instance.garderobScene, 2);
		GarderobController g = MenuScene.Wardrobe();
		Play.Frames(2);
		Assert.Equal(GameState.GARDEROB, GameManager.gameState);
		Assert.Null(MenuScene.Worn(g, "1000"));

		// Up from the starting cap gives cap2, and the choice is saved, worn by the orange, shown
		// in the icon and switches the hat toggle on.
		g.UpHatHandler();
		Assert.Equal("cap2_garderob_staticMovieClip", Prefs.GetString("CAP_FOR_ORANGE_KEY"));
		Assert.Equal("cap2_garderob_staticMovieClip", MenuScene.Worn(g, "1000"));
		Assert.Equal("cap2_garderob_staticMovieClip", g.capHolder.img.sprite.name);
		Assert.True(g.hatToggle.isOn);
		// Down wraps from the first body to the third.
		g.DownItemHandler();
		Assert.Equal("body3_garderob_staticMovieClip", MenuScene.Worn(g, "2000"));
		g.UpBgHandler();
		Assert.Equal("bg2", g.backgroundImg.sprite.name);

		Input.PressKey(KeyCode.Escape);
		Play.Until(() => Scene == MainFile.Instance.mainMenuScene, 2);
		// Going back saves the created and changed flags, reports the second achievement, and
		// drops the wardrobe sprites from the sprite dictionary.
		Assert.True(Prefs.GetBool("CREATED_ORANGE_KEY") && Prefs.GetBool("CLOTH_WAS_CHANGED_KEY"));
		Assert.Contains(Social.Progress, p => p.Key == RPMGP.achievement_test_achievement_2);
		Assert.Null(AnimationsStorage.GetSpriteFromDict("cap2_garderob_staticMovieClip"));
		// The freshly loaded menu scene is empty, so its objects are built again before checking
		// the state.
		MenuScene.Menu();
		Play.Frames(2);
		Assert.Equal(GameState.MAIN_MENU, GameManager.gameState);
		Assert.Empty(Host.Exceptions);
	}

	/// <summary>
	/// Level saves hold "score#stars", and only the scores are summed for the leaderboard: 700 +
	/// 500 = 1200. The third achievement is reported at 100.
	/// </summary>
	[Fact]
	public void LeaderboardAndAchievementsShowAfterSignInWithTheTotalScore()
	{
		MainMenuController menu = Menu();
		Prefs.SetString("level_1-1", "700#5");
		Prefs.SetString("level_1-2", "500#4");
		menu.ShowLeaderBoardHandler();
		Assert.Contains("Social: leaderboard shown", log.ToString());
		Assert.Equal(new KeyValuePair<string, long>("example_leaderboard", 1200), Social.Scores.Last());
		Assert.Contains(Social.Progress, p => p.Key == RPMGP.achievement_test_achievement_3 && p.Value == 100);

		Social.SignedIn = false;
		Social.RefuseSignIn = true;
		// While sign-in is refused, nothing is shown.
		menu.ShowAchievementsHandler();
		Assert.DoesNotContain("Social: achievements shown", log.ToString());
		Social.RefuseSignIn = false;
		menu.ShowAchievementsHandler();
		Assert.True(Social.SignedIn && Prefs.GetBool("SHOULD_TO_LOGIN_IN_SOCIAL_KEY"));
		Assert.Contains("Social: achievements shown", log.ToString());
		// Signing in later reports nothing twice; the third achievement is still in the list only
		// once.
		Assert.Single(Social.Progress, p => p.Key == RPMGP.achievement_test_achievement_3);
		Assert.Empty(Host.Exceptions);
	}

	/// <summary>
	/// Each link handler opens one page, in the order pressed.
	/// </summary>
	[Fact]
	public void LinksOpenTheirPages_FacebookAfterItsWait()
	{
		MainMenuController menu = Menu();
		menu.PressOtherPartButtonHandler();
		menu.MoreGamesHandler();
		menu.ShowMultfilmHandler();
		Assert.Equal(new[] { MainFile.Instance.otherPartLink, MainFile.Instance.moreGamesLink, "https://youtu.be/exampleClip" }, Host.OpenedUrls);
		Assert.True(Prefs.GetBool("OTHER_VERSION_BUTTON_WAS_PRESSED_KEY"));

		Host.OpenedUrls.Clear();
		// Facebook first opens the app link, then falls back to the web page after about a second.
		// The first achievement is reported once.
		menu.FacebookHandler();
		Assert.Equal(new[] { "fb://page/100000000001" }, Host.OpenedUrls);
		Play.Seconds(1.1f);
		Assert.Equal("http://www.facebook.com/100000000001", Host.OpenedUrls.Last());
		Assert.Single(Social.Progress, p => p.Key == RPMGP.achievement_test_achievement_1);

		// Here the app pauses in between, as if the app link had opened, so no web fallback
		// follows. The count is 3: two app links and one web page.
		menu.FacebookHandler();
		Host.SendApplicationPause(true);
		Play.Seconds(1.1f);
		Host.SendApplicationPause(false);
		Assert.Equal(3, Host.OpenedUrls.Count);
		Assert.Single(Social.Progress, p => p.Key == RPMGP.achievement_test_achievement_1);
		Assert.Empty(Host.Exceptions);
	}
	// Rules and branches the menu rests on.

	[Fact]
	public void ResetProgressRecreatesTheInitialSaves_BackKeyAsksToQuit()
	{
		MainMenuController menu = Menu();
		Prefs.SetString("level_1-2", "500#5");
		Prefs.SetInt(Constants.GOT_HELMETS_KEY, 10);
		menu.ResetProgress();
		Assert.Equal(("0#0", "0#1", 0), (Prefs.GetString("level_1-2"), Prefs.GetString("level_1-1"), Prefs.GetInt(Constants.GOT_HELMETS_KEY)));
		BaseBoxPanel erased = MenuScene.OpenBox("middleMessageBox");
		Assert.Equal(("Erased", 0f), (erased.text.text, Time.timeScale));
		erased.YesButton.onClick.Invoke();
		Play.Frames(20);
		Assert.Equal(1f, Time.timeScale);

		// Escape on the bare menu asks to quit. Escape again only closes the question, and Yes on
		// a newly opened question quits.
		Input.PressKey(KeyCode.Escape);
		Play.Frames(1);
		Assert.Equal(GameState.MAIN_MENU_MESSAGE_QUIT_GAME, GameManager.gameState);
		Assert.Equal("Do you want to quit the game?", MenuScene.OpenBox("smallMessageBox").text.text);
		Input.PressKey(KeyCode.Escape);
		Play.Frames(20);
		Assert.Equal(GameState.MAIN_MENU, GameManager.gameState);
		Assert.False(Host.QuitCalled);
		Input.PressKey(KeyCode.Escape);
		Play.Frames(1);
		MenuScene.OpenBox("smallMessageBox").YesButton.onClick.Invoke();
		Play.Frames(20);
		Assert.True(Host.QuitCalled);
		Assert.Empty(Host.Exceptions);
	}

	/// <summary>
	/// Thirty presses change nothing and the thirty-first turns the background black. Two shop
	/// openings, then options, then a press do not enable debug; a press, one shop, one options and
	/// a press do, and the background turns red.
	/// </summary>
	[Fact]
	public void DebugEnablerNeedsPressesShopOptionsThenOneMorePress()
	{
		MainMenuController menu = Menu();
		void Press(int n) { for (int i = 0; i < n; i++) menu.DebugEnablerButtonHandler(); }
		void Shop() { menu.ShopButtonPressed(); MenuScene.OpenBox("shopBox").CloseButton.onClick.Invoke(); Play.Frames(20); }
		void Options() { menu.OptionsHandler(); MenuScene.OpenBox("optionsBox").CloseButton.onClick.Invoke(); Play.Frames(20); }
		Press(30);
		Assert.Equal(Color.white, menu.backgroundSR.color);
		Press(1);
		Assert.Equal(Color.black, menu.backgroundSR.color);
		Shop(); Shop(); Options(); Press(1);
		Assert.False(Constants.DEBUG);
		Press(1); Shop(); Options(); Press(1);
		Assert.True(Constants.DEBUG);
		Assert.Equal(Color.red, menu.backgroundSR.color);
		Assert.Empty(Host.Exceptions);
	}

	/// <summary>
	/// With unlimited helmets saved and a level 5-1 save present, all four products open as sold
	/// out with no waiter shown.
	/// </summary>
	[Fact]
	public void ShopHandlersWaitForAPendingBuy_SoldOutFromTheSaves()
	{
		MainMenuController menu = Menu();
		Prefs.SetBool(Constants.HAS_UNLIMITED_HELMETS, true);
		Prefs.SetString("level_5-1", "0#1");
		menu.ShopButtonPressed();
		ShopController shop = ShopController.Instance;
		Assert.Equal("You have unlimited helmets", shop.currentHelmets.text);
		Assert.True(new[] { shop.smallPackButton, shop.bigPackButton, shop.unlimitedHelmetsButton, shop.unlockAllWorldsButton }.All(b => b.soldOut.enabled && !b.waiter.activeSelf));

		Prefs.SetBool(Constants.HAS_UNLIMITED_HELMETS, false);
		// A buy already in progress blocks every purchase handler, including remove ads on the
		// menu, even though payment would succeed. The flag stays set.
		StandInStore.TestPaid = ShopController.isBuying = true;
		shop.SmallPackBuyHandler(); shop.BigPackBuyHandler(); shop.UnlimitedHelmetsBuyHandler(); shop.UnlockAllWotrldsBuyHandler(); menu.RemoveAdsHandler();
		Assert.Equal((3, false, false, false), (Helmets, Prefs.GetBool(Constants.HAS_UNLIMITED_HELMETS), Prefs.GetBool(Constants.HAS_UNLOCK_ALL_WORLDS), Prefs.GetBool(Constants.HAS_REMOVE_ADS)));
		Assert.True(ShopController.isBuying);
		Assert.Empty(Host.Exceptions);
	}

	/// <summary>
	/// While signed out with sign-in refused, switching cloud on fails and the flag stays off. Once
	/// sign-in is allowed, switching it on signs in and saves both flags.
	/// </summary>
	[Fact]
	public void CloudToggleSignsInFirstWhenSignedOut_CodeSetTogglesRunNoHandler()
	{
		MainMenuController menu = Menu();
		Social.SignedIn = false;
		Social.RefuseSignIn = true;
		Prefs.SetBool("CAN_SEND_ICLOUD_KEY", false);
		menu.OptionsHandler();
		OptionsBox box = OptionsBox.Instance;
		box.cloudToggle.isOn = true;
		Assert.False(Social.SignedIn || Prefs.GetBool("CAN_SEND_ICLOUD_KEY"));
		box.cloudToggle.isOn = false;
		Social.RefuseSignIn = false;
		box.cloudToggle.isOn = true;
		Assert.True(Social.SignedIn && Prefs.GetBool("CAN_SEND_ICLOUD_KEY") && Prefs.GetBool("SHOULD_TO_LOGIN_IN_SOCIAL_KEY"));

		Prefs.SetBool("CAN_SEND_ICLOUD_KEY", false);
		box.UpdateICloudButton();
		box.Init();
		Assert.False(box.cloudToggle.isOn);
		// Three analytics lines come from the three isOn assignments made by the test;
		// UpdateICloudButton and Init turn the toggle off without adding a line.
		Assert.Equal(3, log.ToString().Split("Analytics event: Switch cloud").Length - 1);
		Assert.Empty(Host.Exceptions);
	}

	/// <summary>
	/// Right after start there is no ad yet, so the button is disabled, shows loading, and pressing
	/// it gives nothing.
	/// </summary>
	[Fact]
	public void RewardedButtonWaitsForTheAdAndSixHours_UnlimitedHidesIt()
	{
		Play.Start();
		MainMenuController menu = MenuScene.Menu();
		RewardedVideoButton button = menu.rewardedVideoButtonController;
		Assert.True(button.loadingIndicator.activeSelf && !button.rewardedVideoButton.enabled);
		menu.RewardedVideoHandler();
		Assert.Equal((3, GameState.MAIN_MENU, 1f), (Helmets, GameManager.gameState, Time.timeScale));

		Play.Frames(2);
		Prefs.SetString("LAST_TIME_REWARDED_VIDEO_KEY", DateTime.Now.AddHours(-2).ToBinary().ToString());
		button.UpdateButton();
		// Two hours after the last reward, four hours remain, and the pattern allows a few seconds
		// for them to pass.
		Assert.Matches("^(04:00:00|03:59:5[0-9])$", button.rewardedVideoButtonCounter.text);
		Assert.True(button.noTimerOnButton && !button.rewardedVideoButton.enabled);
		Prefs.SetString("LAST_TIME_REWARDED_VIDEO_KEY", DateTime.Now.AddHours(-6).ToBinary().ToString());
		button.UpdateButton();
		Assert.True(button.rewardedVideoButton.enabled && !button.rewardedVideoButtonCounter.enabled);
		// Once six hours have passed, the saved time is reset to "-1" and the button is enabled
		// with its counter hidden.
		Assert.Equal("-1", Prefs.GetString("LAST_TIME_REWARDED_VIDEO_KEY"));

		Prefs.SetBool(Constants.HAS_UNLIMITED_HELMETS, true);
		Play.Seconds(1.1f);
		// Unlimited helmets hides the rewarded button after the next check, and the handler then
		// gives no helmet.
		Assert.False(button.gameObject.activeSelf);
		menu.RewardedVideoHandler();
		Assert.Equal((3, 1f), (Helmets, Time.timeScale));
		Assert.Empty(Host.Exceptions);
	}

	/// <summary>
	/// Nothing is reported before anything is earned, or while signed out. Each achievement is
	/// reported once, in the order first earned: 1 and 3, then 2, 4 and 5. A repeated check adds
	/// nothing, and a save flag records each report.
	/// </summary>
	[Fact]
	public void AchievementsReportEachConditionOnceWhileSignedIn()
	{
		Play.Start();
		string[] Reported() => Social.Progress.Select(p => p.Key.Substring(15)).ToArray();
		// The keys are copied to a list before writing, since setting values while enumerating the
		// key collection would modify it mid-enumeration.
		void Levels(string prefix, string value) { foreach (string k in Prefs.GetData().Keys.Where(k => k.StartsWith(prefix)).ToList()) Prefs.SetString(k, value); }
		AchievementsController.Instance.CheckAchievements();
		Assert.Empty(Social.Progress);
		Prefs.SetBool("FACEBOOK_PRESSED_KEY", true);
		Social.SignedIn = false;
		AchievementsController.Instance.CheckAchievements();
		Assert.Empty(Social.Progress);
		Social.SignedIn = true;
		Prefs.SetString("level_1-1", "500#3");
		AchievementsController.Instance.CheckAchievements();
		Assert.Equal(new[] { "1", "3" }, Reported());
		Levels("level_1-", "0#2");
		Prefs.SetBool("CREATED_ORANGE_KEY", true);
		AchievementsController.Instance.CheckAchievements();
		Levels("level_", "500#5");
		AchievementsController.Instance.CheckAchievements();
		AchievementsController.Instance.CheckAchievements();
		Assert.Equal(new[] { "1", "3", "2", "4", "5" }, Reported());
		Assert.True(Prefs.GetBool(Constants.ACHIEVEMENT_PREFIX + RPMGP.achievement_test_achievement_5));
	}
	/// <summary>
	/// A saved glasses name that is not in the item list is cleared to "", and frame index 1 loads
	/// "frame2".
	/// </summary>
	[Fact]
	public void WardrobeHandlersCycleUseAndResetEveryItem()
	{
		Play.Start();
		Prefs.SetString("GLASSES_FOR_ORANGE_KEY", "gone_glasses");
		Prefs.SetInt("FRAME_GARDEROB_KEY", 1);
		GarderobController g = MenuScene.Wardrobe();
		Play.Frames(2);
		string Item(string kind, int n) => kind + n + "_garderob_staticMovieClip";
		Assert.Equal(("", "frame2", "bg1"), (Prefs.GetString("GLASSES_FOR_ORANGE_KEY"), g.frameImg.sprite.name, g.backgroundImg.sprite.name));

		// Down from cap1 wraps to cap3 and Up wraps back to cap1. Switching the glasses toggle off
		// hides them, while switching the body toggle on shows body1.
		g.DownHatHandler();
		Assert.Equal(Item("cap", 3), MenuScene.Worn(g, "1000"));
		g.UpHatHandler();
		g.UpGlassesHandler();
		g.glassesToggle.isOn = false;
		g.itemToggle.isOn = true;
		Assert.Equal((Item("cap", 1), null, Item("body", 1)), (MenuScene.Worn(g, "1000"), MenuScene.Worn(g, "3000"), MenuScene.Worn(g, "2000")));
		g.glassesToggle.isOn = true;
		g.UpItemHandler();
		g.DownGlassesHandler();
		Assert.Equal((Item("glasses", 1), Item("body", 2)), (MenuScene.Worn(g, "3000"), MenuScene.Worn(g, "2000")));

		// Switching the subject on shows subject1 and moves the orange to the "first_subject"
		// sequence; switching it off goes back to "first".
		g.subjectToggle.isOn = true;
		Assert.Equal((Item("subject", 1), "first_subject"), (MenuScene.Worn(g, "4000"), g.orange.frameToReturn));
		g.DownSubjectHandler();
		g.UpSubjectHandler();
		g.UpSubjectHandler();
		Assert.Equal(Item("subject", 2), Prefs.GetString("SUBJECT_FOR_ORANGE_KEY"));
		g.subjectToggle.isOn = false;
		Assert.Equal((null, "first"), (MenuScene.Worn(g, "4000"), g.orange.frameToReturn));

		// Down from bg1 wraps to bg3, saved as 2, and Up from frame2 wraps to frame1, saved as 0.
		g.DownBgHandler();
		g.UpFrameHandler();
		Assert.Equal(("bg3", 2, "frame1", 0), (g.backgroundImg.sprite.name, Prefs.GetInt("BG_GARDEROB_KEY"), g.frameImg.sprite.name, Prefs.GetInt("FRAME_GARDEROB_KEY")));
		g.useInLevelToggle.isOn = true;
		Assert.True(Prefs.GetBool("USE_GARDEROB_ORANGE_IN_LEVELS_KEY"));

		// Resetting hides all four parts and switches the hat, body and glasses toggles off, but
		// keeps the use-in-levels choice.
		g.ResetClothesHandler();
		Assert.True(new[] { "1000", "2000", "3000", "4000" }.All(p => MenuScene.Worn(g, p) == null));
		Assert.False(g.hatToggle.isOn || g.itemToggle.isOn || g.glassesToggle.isOn);
		Assert.True(g.useInLevelToggle.isOn && Prefs.GetBool("USE_GARDEROB_ORANGE_IN_LEVELS_KEY"));
		Assert.Empty(Host.Exceptions);
	}
}
