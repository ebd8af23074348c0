// The room selector, the level selector, the interstitial ad scene and the comix.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using Xunit;
using Ads = AdsController.AdType;

public class SelectorTests
{
	static string Scene => SceneManager.GetActiveScene().name;
	/// <summary>
	/// Null whenever no middle message box is showing, since Find only sees active objects with
	/// that clone name.
	/// </summary>
	static GameObject MessageBox => GameObject.Find("middleMessageBox(Clone)");

	static void SetLevels(JKPlayerPrefs p, int room, int from, int to, string value)
	{
		// Writes one key per level in the inclusive range. For example, SetLevels(p, 1, 1, 20, v)
		// writes level_1-1 through level_1-20.
		for (int i = from; i <= to; i++) p.SetString("level_" + room + "-" + i, value);
	}

	/// <summary>
	/// Returns Vector2.zero exactly when that page's point sits on the selection marker, which is
	/// how the tests tell which page the snapper has selected.
	/// </summary>
	static Vector2 SelectedPoint(ScrollSnapRect s, int page) => s.points[page].anchoredPosition - s.pointOfSelection.anchoredPosition;

	static Transform ComixButton(LevelSelectorController c)
	{
		// Searches only the first page's children, because the comix button is placed on the page
		// sample.
		foreach (Transform t in c.pages.transform.GetChild(0))
			if (t.name == "comixButton") return t;
		return null;
	}

	// Runs the frames and returns what the game logged meanwhile.
	static string Logged(Action frames)
	{
		TextWriter was = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		// The finally block puts the console writer back even when a wait throws. Without it,
		// later tests would keep logging into this StringWriter.
		try { frames(); } finally { Console.SetOut(was); }
		return log.ToString();
	}

	[Fact]
	public void RoomSelectorShowsTheRoomsAndOpensAnOpenedRoom()
	{
		using var scenes = SelectorScenes.Fresh();
		RoomSelectorController rooms = SelectorScenes.StartAtRooms();
		RoomButton first = SelectorScenes.RoomButtonOf(1), second = SelectorScenes.RoomButtonOf(2);
		// With no saves, room 1 is open with nothing earned and room 2 is locked.
		Assert.True(first.roomOpened.enabled && !first.zamok.enabled && !first.completeSign.enabled && !first.helmet.enabled);
		Assert.Equal("0/60", first.stars.text);
		Assert.True(second.zamok.enabled && second.roomClosed.enabled && !second.roomOpened.enabled && !second.stars.enabled);
		Assert.Equal("Score: 0", rooms.totalScores.text);
		Assert.Equal("0/300", rooms.totalStars.text);
		Assert.Equal(GameState.ROOM_SELECTOR, GameManager.gameState);

		// Opening room 1 has to both set the static room number and pick the matching background
		// sprite, "background1".
		LevelSelectorController levels = SelectorScenes.OpenRoom(1);
		Assert.Equal(1, LevelSelectorController.numRoom);
		Assert.Equal("background1", levels.backgroundSR.sprite.name);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void RoomButtonsShowStatesStarsAndScoresAndRedrawWhenTheCloudChangesThem()
	{
		using var scenes = SelectorScenes.Fresh();
		RoomSelectorController rooms = SelectorScenes.StartAtRooms(p =>
		{
			SetLevels(p, 1, 1, 20, "500#5");
			p.SetString("level_2-1", "0#2");
		});
		RoomButton first = SelectorScenes.RoomButtonOf(1), second = SelectorScenes.RoomButtonOf(2), third = SelectorScenes.RoomButtonOf(3);
		// a completed room opens the next one; an opened room does not
		Assert.True(first.completeSign.enabled && !first.helmet.enabled);
		Assert.Equal("60/60", first.stars.text);
		Assert.Equal((Color)Constants.FULL_STAR_COLOR, first.stars.color);
		Assert.True(second.helmet.enabled && !second.completeSign.enabled && !second.zamok.enabled);
		// Only level_2-1 was saved, yet level 2-6 reads as opened.
		Assert.Equal(LevelSaveState.OPENED, JKUtils.GetLevelFromPrefs("level_2-6").state);
		Assert.True(third.zamok.enabled);
		Assert.Equal("Score: 10000", rooms.totalScores.text);
		Assert.Equal("60/300", rooms.totalStars.text);
		Assert.Equal(Color.white, rooms.totalStars.color);

		var cloud = new System.Collections.Generic.Dictionary<string, string>();
		for (int i = 2; i <= 20; i++) cloud["level_2-" + i] = "300#4";
		// Storing the cloud string redraws the buttons without reloading the scene. Score 15700 is
		// the 10000 from room 1 (20 × 500) plus 19 × 300 from the cloud levels.
		CloudController.Instance.StoreCloudString(JKPlayerPrefs.GetStringForSaveFromDict(cloud));
		Assert.True(second.helmet.enabled && second.completeSign.enabled);
		Assert.Equal("38/60", second.stars.text);
		Assert.Equal(Color.white, second.stars.color);
		Assert.Equal("Score: 15700", rooms.totalScores.text);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ClosedRoomAsksToUnlockAllWorldsThenOpensTheShopWhereOnlyAPaidPurchaseOpensThem()
	{
		using var scenes = SelectorScenes.Fresh();
		SelectorScenes.StartAtRooms();
		RoomButton second = SelectorScenes.RoomButtonOf(2);
		second.RoomPressed();
		BaseBoxPanel box = MessageBox.GetComponent<BaseBoxPanel>();
		Assert.Equal("This world is locked. Unlock all worlds?", box.text.text);
		Assert.Equal(GameState.ROOM_SELECTOR_OPEN_ALL_WORLD_MESSAGE, GameManager.gameState);
		// The game is paused while the unlock question is open. Answering No has to bring
		// timeScale back to 1 and must not open the shop.
		Assert.Equal(0f, Time.timeScale);
		box.NoBoxHandler();
		Play.Until(() => GameManager.gameState == GameState.ROOM_SELECTOR);
		Assert.Equal(1f, Time.timeScale);
		Assert.Null(ShopController.Instance);

		second.RoomPressed();
		MessageBox.GetComponent<BaseBoxPanel>().YesHandler();
		Play.Until(() => ShopController.Instance != null);
		ShopController shop = ShopController.Instance;
		Assert.Equal(GameState.ROOM_SELECTOR_SHOP, GameManager.gameState);
		Assert.True(shop.unlockAllWorldsButton.button.enabled);
		// Without TestPaid the purchase does not go through, so room 2 stays locked. After the
		// paid purchase every room opens, up to room 5.
		shop.UnlockAllWotrldsBuyHandler();
		Play.Frames(2);
		Assert.True(second.zamok.enabled);
		StandInStore.TestPaid = true;
		shop.UnlockAllWotrldsBuyHandler();
		Play.Frames(2);
		Assert.True(!second.zamok.enabled && SelectorScenes.RoomButtonOf(5).roomOpened.enabled);
		Assert.True(shop.unlockAllWorldsButton.soldOut.enabled);

		shop.GetComponent<BaseBoxPanel>().NoBoxHandler();
		Play.Until(() => GameManager.gameState == GameState.ROOM_SELECTOR && Time.timeScale == 1f);
		// Escape is only pressed once the shop is closed and time runs again; from the room
		// selector it leads back to the main menu.
		Input.PressKey(KeyCode.Escape);
		Play.Until(() => Scene == MainFile.Instance.mainMenuScene);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void RatingPromptOnTheThirdStartOnceAndShiftToTheNextRoomAfterACompletedOne()
	{
		using var scenes = SelectorScenes.Fresh();
		SelectorScenes.StartAtRooms(p =>
		{
			p.SetInt("TIMES_GAME_STARTED_KEY", 3);
			// Set inside the saves callback so the flag is already in place when the room selector
			// loads.
			GameManager.Instance.isDeviceCanShowNativeRating = true; // a device with the native rating window (JNIController says no on Android)
		});
		// The prompt must not appear within the first 0.5 s but must be up by 1.1 s.
		Play.Seconds(0.5f);
		Assert.Null(MessageBox);
		Play.Seconds(0.6f);
		Assert.Equal(GameState.ROOM_RATEME_FIRST_POPUP, GameManager.gameState);
		Assert.Equal(6, JKPlayerPrefs.Instance.GetInt(Constants.HELMETS_KEY));
		MessageBox.GetComponent<BaseBoxPanel>().YesHandler();
		Play.Until(() => MessageBox == null && GameManager.gameState == GameState.ROOM_SELECTOR);

		// back from a level that completed room 1: the selector shows room 1, then slides to room 2, no prompt again
		SetLevels(JKPlayerPrefs.Instance, 1, 1, 20, "500#3");
		JKPlayerPrefs.Instance.SetString(Constants.CURRENT_LEVEL_KEY, "level_2-1");
		// Saving the current level as level_2-1 and setting the shift flag together imitate coming
		// back from the level that completed room 1.
		RoomSelectorController.needToShiftToNextPage = true;
		SceneManager.LoadScene(MainFile.Instance.roomSelectorScene);
		Play.Frames(2);
		ScrollSnapRect snapper = RoomSelectorController.Instance.snapper;
		// The selector starts on page 0, is on page 1 by 1.25 s, and keeps room 2's button
		// disabled for roughly another 0.6 s before enabling it unlocked.
		Assert.Equal(Vector2.zero, SelectedPoint(snapper, 0));
		Play.Seconds(1.25f);
		Assert.Equal(Vector2.zero, SelectedPoint(snapper, 1));
		Assert.False(SelectorScenes.RoomButtonOf(2).button.enabled);
		Play.Seconds(0.6f);
		Assert.True(SelectorScenes.RoomButtonOf(2).button.enabled && !SelectorScenes.RoomButtonOf(2).zamok.enabled);
		Play.Seconds(1f);
		Assert.Null(MessageBox);
		// Same helmet count as at the first prompt, and no box after waiting.
		Assert.Equal(6, JKPlayerPrefs.Instance.GetInt(Constants.HELMETS_KEY));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void LevelSelectorShowsTheRoomsLevelsAndPlaysOneThroughTheAdScene()
	{
		using var scenes = SelectorScenes.Fresh();
		SelectorScenes.StartAtRooms();
		LevelSelectorController levels = SelectorScenes.OpenRoom(1);
		// Room 1 with no saves fits on one page, so scrolling and the page points are both turned
		// off.
		Assert.Equal(1, levels.pages.transform.childCount);
		Assert.False(levels.snapper.canScroll);
		Assert.False(levels.pagePointsCreator.gameObject.activeSelf);
		for (int i = 1; i <= 20; i++)
		{
			LevelButtonController b = SelectorScenes.LevelButton(levels, i);
			// Levels 1 to 5 are playable and animated with an iTween; levels 6 to 20 are locked.
			Assert.Equal(i > 5, b.locked);
			Assert.Equal(i > 5, b.lockObj.enabled);
			Assert.Equal(i <= 5, b.button.enabled && b.numLevel.enabled);
			Assert.Equal(i <= 5, b.GetComponent<iTween>() != null);
		}
		Assert.Equal("5", SelectorScenes.LevelButton(levels, 5).numLevel.text);
		Assert.Equal("comixPicture1", ComixButton(levels).GetComponent<Image>().sprite.name);

		SelectorScenes.LevelButton(levels, 5).ButtonPressed();
		Play.Until(() => Scene == "adScene");
		// Level 5 goes through the ad scene, which keeps the level to load next in a static field.
		Assert.Equal("level_1-5", InterstitialAdScene.levelToLoadAfterAd);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void LevelButtonsShowSavedStatesTheVideoAfterACompletedRoomAndBackToThatRoom()
	{
		using var scenes = SelectorScenes.Fresh();
		SelectorScenes.StartAtRooms(p =>
		{
			p.SetString("level_2-1", "900#5");
			p.SetString("level_2-2", "400#3");
			p.SetString("level_2-3", "0#2");
			p.SetString("level_2-4", "0#1");
			// Removing the comix_2 entry is what leaves room 2 without a comix button.
			p.GetData().Remove("comix_2");
			p.SetBool(Constants.SHOULD_SHOW_VIDEO_IN_LEVELSELECTOR_KEY, true);
		});
		Play.Frames(2);
		Assert.True(AdsController.Instance.IsPossibleToShowAd(Ads.VIDEO));
		LevelSelectorController levels = SelectorScenes.OpenRoom(2);
		// The video flag is cleared once the level selector has opened, and the game ends up
		// unpaused in the level selector state.
		Assert.False(JKPlayerPrefs.Instance.GetBool(Constants.SHOULD_SHOW_VIDEO_IN_LEVELSELECTOR_KEY));
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(GameState.LEVEL_SELECTOR, GameManager.gameState);

		// The variables are named after what each button shows: level 1 with three stars, level 2
		// with one star, level 3 with a helmet.
		LevelButtonController three = SelectorScenes.LevelButton(levels, 1), one = SelectorScenes.LevelButton(levels, 2), helmet = SelectorScenes.LevelButton(levels, 3);
		Assert.True(three.noHelmetUI.activeSelf && three.star1.enabled && three.star2.enabled && three.star3.enabled && three.GetComponent<iTween>() == null);
		Assert.True(one.star1.enabled && !one.star2.enabled && !one.star3.enabled);
		Assert.True(helmet.helmet.enabled && !helmet.noHelmetUI.activeSelf && !helmet.locked);
		Assert.False(SelectorScenes.LevelButton(levels, 8).locked);
		Assert.True(SelectorScenes.LevelButton(levels, 9).locked);
		Assert.Null(ComixButton(levels));

		levels.BackToTheRooms();
		Play.Until(() => RoomSelectorController.Instance != null);
		Play.Frames(1);
		// Going back selects page index 1, the page of room 2.
		Assert.Equal(Vector2.zero, SelectedPoint(RoomSelectorController.Instance.snapper, 1));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void AdSceneShowsTheInterstitialThenLoadsTheLevel()
	{
		using var scenes = SelectorScenes.Fresh();
		SelectorScenes.StartAtRooms();
		LevelSelectorController levels = SelectorScenes.OpenRoom(1);
		Assert.True(AdsController.Instance.IsPossibleToShowAd(Ads.INTERSTICIAL));
		SelectorScenes.LevelButton(levels, 4).ButtonPressed();
		string log = Logged(() => Play.Until(() => Scene == "level_1-4"));
		// Assert.Contains needs this exact substring of the logged text, so it must change
		// together with the game's log line.
		Assert.Contains("Start level sfter ads", log);
		Assert.True(AdsController.Instance.IsPossibleToShowAd(Ads.INTERSTICIAL)); // the next one was asked for when it closed
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void AdSceneGoesStraightToTheFirstThreeLevelsAndAfterRemoveAdsIsBought()
	{
		using var scenes = SelectorScenes.Fresh();
		SelectorScenes.StartAtRooms();
		// Level 3 loads without the interstitial, and an interstitial is still ready afterwards.
		SelectorScenes.LevelButton(SelectorScenes.OpenRoom(1), 3).ButtonPressed();
		string log = Logged(() => Play.Until(() => Scene == "level_1-3"));
		Assert.DoesNotContain("Start level sfter ads", log);
		Assert.True(AdsController.Instance.IsPossibleToShowAd(Ads.INTERSTICIAL));

		StandInStore.TestPaid = true;
		Purchaser.purchaserObject.BuyProductID(Purchaser.kProductAdsRemoving);
		// After the paid ads-removal purchase, the level selector is reloaded and level 5, which
		// showed an ad before, now skips it too.
		SceneManager.LoadScene(MainFile.Instance.levelSelectorScene);
		Play.Until(() => Scene == MainFile.Instance.levelSelectorScene && !SelectorScenes.LevelSelectorNow.isFading);
		SelectorScenes.LevelButton(SelectorScenes.LevelSelectorNow, 5).ButtonPressed();
		log = Logged(() => Play.Until(() => Scene == "level_1-5"));
		Assert.DoesNotContain("Start level sfter ads", log);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ComixFadesItsFramesInOneAfterAnotherAndClosesToTheLevelSelector()
	{
		using var scenes = SelectorScenes.Fresh();
		SelectorScenes.StartAtRooms();
		SelectorScenes.OpenRoom(1).ComixPressedHandler();
		Play.Until(() => Scene == "comix_1");
		ComixController comix = SelectorScenes.ComixNow;
		Assert.Equal(GameState.LEVEL_COMIX, GameManager.gameState);
		Play.Seconds(0.7f);
		// At 0.7 s the first frame is mid-fade and the second has not started. The wait for the
		// last frame gives up after 4 s.
		Assert.InRange(comix.comixData[0].frame.color.a, 0.1f, 0.9f);
		Assert.Equal(0f, comix.comixData[1].frame.color.a);
		Play.Until(() => comix.comixData[SelectorScenes.ComixFrames - 1].frame.color.a >= 1f, 4f);
		Assert.False(comix.closeComixButton.activeSelf);
		Play.Seconds(1.1f);
		// The close button appears only after its delay, counted from when the last frame is fully
		// shown.
		Assert.True(comix.closeComixButton.activeSelf);

		comix.CloseComixHandler();
		Play.Until(() => Scene == MainFile.Instance.levelSelectorScene);
		Assert.Equal(1, LevelSelectorController.numRoom);
		Assert.False(LevelSelectorController.noNeedToSelectPageWithCurrentLevel);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ComixSkipsOnATapAfterASecondAndOnFirstPlayClosesToTheCurrentLevel()
	{
		using var scenes = SelectorScenes.Fresh();
		Play.Start();
		// Loads the comix directly, skipping the selectors, with the flag that sends the close to
		// the current level.
		ComixController.openCurrentLevelAfterClose = true;
		SceneManager.LoadScene("comix_1");
		Play.Frames(1);
		ComixController comix = SelectorScenes.ComixNow;
		// A tap is a press and a release on separate frames at the screen origin.
		Action tap = () => { Input.SetMouse(Vector3.zero, true); Play.Frames(1); Input.SetMouse(Vector3.zero, false); Play.Frames(1); };
		Play.Seconds(0.5f);
		// A tap at 0.5 s does nothing. A tap after one second shows every frame fully and reveals
		// the close button at once.
		tap();
		Assert.False(comix.closeComixButton.activeSelf);
		Play.Seconds(0.5f);
		tap();
		Assert.True(comix.closeComixButton.activeSelf);
		Assert.All(comix.comixData, f => Assert.Equal(1f, f.frame.color.a));

		Input.PressKey(KeyCode.Escape);
		// Escape closes the comix through the ad scene, with the first level queued to load after
		// it.
		Play.Until(() => Scene == "adScene");
		Assert.Equal(MainFile.Instance.firstLevel, InterstitialAdScene.levelToLoadAfterAd);
		Play.Until(() => Scene == MainFile.Instance.firstLevel);
		Assert.Empty(Host.Exceptions);
	}
}
