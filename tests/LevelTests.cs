// Playing a level, winning and losing, helmets, pause box, tutorials, the animal's star, rating.
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Plays levels built by LevelScene through the game's own scene flow and checks game state, the
/// saved prefs and the win, pause and rating boxes. Each test starts a new engine run, marks its
/// level opened, opens it through adScene and drives it with mouse, touch, key and button input
/// frame by frame, waiting on conditions with time limits. Shared helpers drop both boxes, press a
/// box's yes button and wait for a reload, which tells a new controller from the old one. Every
/// test ends by asserting that no exception reached Host.
/// </summary>
public class LevelTests
{
	/// <summary>
	/// Screen points in pixels: each drop is dragged from Top, to Left for one drop and to Right
	/// for the other.
	/// </summary>
	static readonly Vector2 Top = new Vector2(640, 500), Left = new Vector2(390, 100), Right = new Vector2(900, 400);
	static JKPlayerPrefs Prefs => JKPlayerPrefs.Instance;

	static LevelControllerCO2 Start(string levelName, bool untilDrops = true)
	{
		Play.Fresh();
		Play.Start();
		// Prefs hold a level as score#state; this stores score 0 with OPENED before the level
		// opens.
		Prefs.SetString(levelName, "0#" + (int)LevelSaveState.OPENED); // as the wins before it left it
		LevelControllerCO2 level = LevelScene.Open(levelName);
		// With untilDrops false a test can see the pause before start, the tutorials or changes
		// made to prefs before the drops come.
		if (untilDrops) LevelScene.UntilDrops();
		return level;
	}

	static void DropBoth(LevelControllerCO2 level)
	{
		// Two drops, so after the second drag no drops are left.
		LevelScene.Drag(Top, Left);
		LevelScene.Drag(Top, Right);
		Assert.Equal(LevelState.NO_MORE_DROPS, level.levelState);
	}

	/// <summary>
	/// Twelve frames after the press let the box finish closing before the next check.
	/// </summary>
	static void Yes(BaseBoxPanel box) { LevelScene.Click(box.YesButton); Play.Frames(12); }

	static LevelControllerCO2 UntilReloaded(LevelControllerCO2 old, string levelName)
	{
		// Waits for an Instance that differs from the old one, since the old controller may still
		// be Instance until the new level wakes.
		Play.Until(() => LevelControllerCO2.Instance != null && LevelControllerCO2.Instance != old, 10);
		Assert.Equal(levelName, SceneManager.GetActiveScene().name);
		Play.Frames(2);
		return LevelControllerCO2.Instance;
	}

	[Fact]
	public void LevelStartsDropsAreDraggedAboveTheLineAndTheCloudDropsKaka()
	{
		LevelControllerCO2 level = Start("level_1-4", false);
		Play.Frames(2);
		// x is still 20 as Load placed it.
		Assert.Equal(20f, level.levelUIController.gamePanelRect.anchoredPosition.x); // shifted out upwards only
		Assert.True(level.smallDrops[0].rectTransform.anchoredPosition.y > 0);
		Assert.Equal(LevelState.PAUSE_BEFORE_START, level.levelState);
		LevelScene.UntilDrops();
		Assert.Equal(0f, level.smallDrops[0].rectTransform.anchoredPosition.y);

		// The drop offered first is bigDrops[1], box2, and bigDrops[0] comes second.
		BaseActor first = level.bigDrops[1], second = level.bigDrops[0];
		// Made after Load, so Actor leaves it inactive until the SetActive below wakes it inside
		// the beam.
		JKOrange orangeDrop = LevelScene.Actor<JKOrangeBigDrop>("orangeDrop", new Vector3(6, 0, 0), new[] { "1000", "2000", "3000", "4000" }, LevelScene.G("regular", 55, "blink"));
		orangeDrop.gameObject.AddComponent<CircleCollider2D>().radius = 0.5f;
		orangeDrop.gameObject.AddComponent<Rigidbody2D>();
		ObjectsKit.Body<BoxCollider2D>("beam", "laserBeam", new Vector2(6, 0), "laserBeam");
		orangeDrop.gameObject.SetActive(true);
		Play.Seconds(1.5f);
		Assert.True(orangeDrop.getsLaserBeam); // an orange drop in a laser beam may not be dropped
		Assert.Equal(BigDropState.DROP_READY_AND_WAITING, level.bigDropState);
		Assert.Equal(level.levelUIController.pointForSmallDrop.position.y, first.transform.position.y, 2);
		SpriteRenderer line = level.lineLimitController.GetComponent<SpriteRenderer>();
		// Pressed for two frames at Top, then held at Left for four, without letting go.
		Input.SetMouse(Top, true); Play.Frames(2);
		Input.SetMouse(Left, true); Play.Frames(4);
		Assert.Equal(1f, first.transform.position.y, 2);
		Assert.True(line.color.a > 0.5f);
		Assert.True(level.ruler1.sr.enabled && level.ruler2.sr.enabled);
		// The drop at y 1 with height 1 has its bottom at 0.5 and the ground's top is at -4, so
		// half way is -1.75.
		Assert.Equal(-1.75f, level.ruler1.transform.position.y, 2); // half way from the drop's bottom to the ground
		Input.SetMouse(Left, false); Play.Frames(2);
		Assert.Equal(RigidbodyType2D.Dynamic, first.GetComponent<Rigidbody2D>().bodyType);
		Assert.Equal(LayerMask.NameToLayer("dynamic"), first.gameObject.layer);
		Assert.False(level.ruler1.sr.enabled);

		// A second release at Left leaves this drop undropped: still waiting, still a trigger, its
		// green channel at 0.
		Input.SetMouse(Top, true); Play.Frames(2);
		Input.SetMouse(Left, true); Play.Frames(4);
		Input.SetMouse(Left, false); Play.Frames(2);
		Assert.Equal(BigDropState.DROP_READY_AND_WAITING, level.bigDropState);
		Assert.Equal(0f, second.GetComponent<SpriteRenderer>().color.g);
		Assert.True(second.GetComponent<Collider2D>().isTrigger);
		LevelScene.Drag(Top, Right);
		Assert.Equal(LevelState.NO_MORE_DROPS, level.levelState);
		// Dropped at Right, the second box is no longer a trigger.
		Assert.False(second.GetComponent<Collider2D>().isTrigger);

		Play.Until(() => level.cloud.cloudGoes, 3);
		Play.Until(() => level.cloud.kakaArray.Count > 0, 2);
		JKKaka kaka = level.cloud.kakaArray[0];
		// A destroyed kaka compares equal to null through Unity's overloaded ==, so this waits for
		// it to be removed.
		Play.Until(() => kaka == null, 3);
		Play.Until(() => level.cloud.cloudDone, 5);
		Play.Until(() => level.levelWinning, 3);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void WinSavesStarsOpensNextLevelAndTheWinScreenGoesOn()
	{
		LevelControllerCO2 level = Start("level_1-4");
		DropBoth(level);
		Play.Until(() => level.levelWinning, 8);
		LevelScene.Tap(Top);
		// The tap after the win brings up the win screen.
		Assert.Equal(GameState.LEVEL_WINSCREEN, GameManager.gameState);
		Assert.True(level.timeStarCollected);
		// Saved as score#STAR_2, with the time star counted once in the total.
		Assert.Equal(level.scorelevel + "#" + (int)LevelSaveState.STAR_2, Prefs.GetString("level_1-4"));
		Assert.Equal(1, Prefs.GetInt("TOTAL_TIME_STARS_KEY"));
		Assert.Equal(LevelSaveState.OPENED, JKUtils.GetLevelFromPrefs("level_1-5").state);

		WinScreenController win = level.winScreenController.GetComponent<WinScreenController>();
		Assert.False(win.star1.enabled);
		Play.Seconds(2.5f);
		Assert.True(win.star1.enabled && win.star2.enabled && win.timeMedal.enabled && win.newLevelRecord.enabled);
		Assert.False(win.star3.enabled || win.collectStarmedal.enabled);
		Assert.True(win.nextlevelButton.gameObject.activeSelf);
		// Level 1-4 does not finish its room, so the comix button stays hidden.
		Assert.False(win.comixButton.gameObject.activeSelf);

		LevelScene.Click(win.nextlevelButton);
		UntilReloaded(level, "level_1-5");
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void KakaOnTheOrangeKillsItAndTheLevelReloadsThroughAdScene()
	{
		LevelControllerCO2 level = Start("level_1-4");
		DropBoth(level);
		Play.Until(() => level.cloud.kakaArray.Count > 0, 4);
		JKOrange orange = LevelScene.Orange;
		// The collision is sent by hand: the first kaka's collider hitting at 5 downward.
		orange.SendMessage("OnCollisionEnter2D", new Collision2D { collider = level.cloud.kakaArray[0].colliderKaka, relativeVelocity = new Vector2(0, -5) });
		Assert.True(level.orangeIsDead);
		Assert.Equal(1, LevelControllerCO2.levelWasLostTimes);
		Play.Seconds(1);
		// A second after dying the orange has risen above its starting y of -3.5.
		Assert.True(orange.transform.position.y > -3.5f);
		level = UntilReloaded(level, "level_1-4");
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ThirdLossShowsTheHelmetTutorialBeforeTheDrops()
	{
		LevelControllerCO2 level = Start("level_1-4");
		for (int loss = 1; loss <= 3; loss++)
		{
			LevelScene.UntilDrops();
			// Each loss kills the orange directly, and level is replaced by the reloaded
			// controller before the next round.
			LevelScene.Orange.DeadOrange(true);
			level = UntilReloaded(level, "level_1-4");
		}
		Play.Until(() => GameManager.gameState == GameState.LEVEL_TUTORIAL_HELMETS, 4);
		Yes(level.helpHelmetsController);
		Assert.Equal(LevelState.DROPS, level.levelState);
		Assert.True(Prefs.HasKey("TUTOR_ABOUT_HELMETS_WAS_SHOWED_KEY5"));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void HelmetProtectsTheOrangeStartsTheCloudAndIsSpentOnTheWin()
	{
		LevelControllerCO2 level = Start("level_1-4");
		// Starts from 3 helmets shown and drops to 2 after spending one, with the count under
		// SYSTEM_ERASE_FUNCTION at 2 on the next level.
		Assert.Equal("3", level.levelUIController.helmetsText.text);
		LevelScene.Click(level.levelUIController.helmetButton);
		Assert.Equal(GameState.LEVEL_MESSAGE_ABOUT_HELMET_SPENDING, GameManager.gameState);
		Yes(level.messageBoxController);
		Assert.True(level.helmetUsed);
		Assert.True(level.cloud.cloudGoes);
		// The helmeted orange's body becomes Static.
		Assert.Equal(RigidbodyType2D.Static, LevelScene.Orange.GetComponent<Rigidbody2D>().bodyType);
		Assert.Equal("2", level.levelUIController.helmetsText.text);
		Play.Until(() => level.levelUIController.panelForDrops == null, 3);
		Play.Until(() => level.cloud.kakaArray.Count > 0, 4);
		JKOrange orange = LevelScene.Orange;
		orange.SendMessage("OnCollisionEnter2D", new Collision2D { collider = level.cloud.kakaArray[0].colliderKaka, relativeVelocity = new Vector2(0, -5) });
		// The same kaka collision that kills an unprotected orange leaves this one in the HELMET
		// state, alive.
		Assert.Equal((OrangeState.HELMET, false), (orange.orangeState, level.orangeIsDead));

		Play.Until(() => level.levelWinning, 8);
		LevelScene.Tap(Top);
		// A helmet win saves score 0 with the HELMET state.
		Assert.Equal("0#" + (int)LevelSaveState.HELMET, Prefs.GetString("level_1-4"));
		Assert.Equal(1, Prefs.GetInt("SYSTEM_S_ERASE_FUNCTION"));
		WinScreenController win = level.winScreenController.GetComponent<WinScreenController>();
		Assert.True(win.uiHelmetUsed.activeSelf);
		LevelScene.Click(win.nextlevelButton);
		UntilReloaded(level, "level_1-5");
		Assert.Equal(2, Prefs.GetInt("SYSTEM_ERASE_FUNCTION"));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void WithoutHelmetsTheButtonTellsWhereToGetThemAndUnlimitedHelmetsAreNotCounted()
	{
		LevelControllerCO2 level = Start("level_1-4");
		// With the count under SYSTEM_ERASE_FUNCTION at 0, the helmet button offers the get-more
		// message instead of spending.
		Prefs.SetInt("SYSTEM_ERASE_FUNCTION", 0);
		LevelScene.Click(level.levelUIController.helmetButton);
		Assert.Equal(GameState.LEVEL_MESSAGE_ABOUT_GET_MORE_HELMETS, GameManager.gameState);
		Yes(level.messageBoxAboutZeroHelmetsController);
		Assert.Equal(GameState.LEVEL, GameManager.gameState);

		// With this flag set the count text hides, a helmet can still be used and the stored count
		// stays at 0.
		Prefs.SetBool("SYSTEM_ERASE_FUNCTION_VERSION_2", true);
		level.levelUIController.SetHelmets();
		Assert.False(level.levelUIController.helmetsText.gameObject.activeSelf);
		LevelScene.Click(level.levelUIController.helmetButton);
		Yes(level.messageBoxController);
		Assert.True(level.helmetUsed);
		Assert.Equal(0, Prefs.GetInt("SYSTEM_ERASE_FUNCTION"));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void PauseBoxOpensByButtonOrBackKeyAndItsButtonsWork()
	{
		LevelControllerCO2 level = Start("level_1-4");
		AudioClip preloaded = Resources.Load<GameObject>("sounds/CO2/_soundsPreloader_0").GetComponent<SoundPreloader>().clips[0];
		// The preloaded clip is loaded while the level runs and unloaded once the game is back in
		// the level selector.
		Assert.Equal(AudioDataLoadState.Loaded, preloaded.loadState);
		LevelScene.Click(level.levelUIController.pauseButton);
		Play.Frames(2);
		Assert.Equal(GameState.LEVEL_PAUSE, GameManager.gameState);
		// Pausing stops time, and closing the box below brings timeScale back to 1.
		Assert.Equal(0f, Time.timeScale);
		PauseController pause = level.pauseBoxController.GetComponent<PauseController>();
		// The toggle is flipped, then its handler called, since LevelScene wires no listener to
		// it.
		pause.musicButton.isOn = !pause.musicButton.isOn; pause.MusicHandler();
		Assert.Equal(pause.musicButton.isOn, Prefs.GetBool("MUSIC_OPTION_KEY"));
		pause.soundButton.isOn = !pause.soundButton.isOn; pause.SoundHandler();
		Assert.Equal(pause.soundButton.isOn, Prefs.GetBool("SOUNDS_OPTION_KEY"));

		pause.HelpHandler();
		Assert.Equal(GameState.LEVEL_PAUSE_HELP, GameManager.gameState);
		// Escape closes the help box and returns to the pause box.
		Input.PressKey(KeyCode.Escape); Play.Frames(12);
		Assert.Equal(GameState.LEVEL_PAUSE, GameManager.gameState);
		pause.ShopHandler();
		Assert.Equal(GameState.LEVEL_PAUSE_SHOP, GameManager.gameState);
		LevelScene.Click(pause.shopBoxController.CloseButton); Play.Frames(12);
		Assert.Equal(GameState.LEVEL_PAUSE, GameManager.gameState);

		Input.PressKey(KeyCode.Escape); Play.Frames(2);
		RectTransform panel = level.pauseBoxController.panel;
		float y = panel.anchoredPosition.y;
		Input.PressKey(KeyCode.Escape); Play.Frames(2); // a second press while the box slides away
		// Two frames after the first press the panel has moved two steps of 73.7 in the same
		// direction, so the second press did not start another close.
		Assert.Equal(y + 2 * 73.7f, panel.anchoredPosition.y, 2); // no second closing
		Play.Frames(12);
		Assert.Equal(GameState.LEVEL, GameManager.gameState);
		Assert.Equal(1f, Time.timeScale);
		// A destroyed box reads as null through Unity's overloaded ==.
		Assert.Null(level.pauseBoxController);
		// Escape in play opens a new pause box.
		Input.PressKey(KeyCode.Escape); Play.Frames(2);
		Assert.Equal(GameState.LEVEL_PAUSE, GameManager.gameState);
		level.pauseBoxController.GetComponent<PauseController>().BackToLevelControllerHandler();
		Play.Until(() => SceneManager.GetActiveScene().name == "levelSelector", 3);
		Assert.Equal(AudioDataLoadState.Unloaded, preloaded.loadState);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void FirstLevelTutorialsThenTheCoinTutorialAndTheStarCollectedByATap()
	{
		LevelControllerCO2 level = Start("level_1-1", false);
		Play.Until(() => GameManager.gameState == GameState.LEVEL_TUTORIAL_1, 4);
		Assert.True(level.isPaused);
		Yes(level.help1Controller);
		Assert.Equal(GameState.LEVEL_TUTORIAL_2, GameManager.gameState);
		Yes(level.help2Controller);
		Assert.Equal(LevelState.DROPS, level.levelState);
		DropBoth(level);
		Play.Until(() => GameManager.gameState == GameState.LEVEL_TUTORIAL_STAR, 6);
		// The star tutorial comes once the cloud is right of x -1.5, with the game paused.
		Assert.True(level.isPaused && level.cloud.transform.position.x > -1.5f);
		Yes(level.help3Controller);
		Assert.True(Prefs.GetBool("WAS_SHOWED_TUTOR_ABOUT_STAR_KEY"));
		Play.Seconds(0.7f);
		Transform star = level.animalWithCoinMC.transform.GetChild(0).GetChild(1);
		// One touch in the Began phase at the star's screen point, found through Camera.main.
		Input.SetTouches(new Touch { position = Camera.main.WorldToScreenPoint(star.position), phase = TouchPhase.Began });
		Play.Frames(1);
		Assert.True(level.starCollected);
		Assert.False(star.gameObject.activeSelf);
		Play.Until(() => level.levelWinning, 8);
		LevelScene.Tap(Top);
		// The animal's star gives STAR_3 and counts once in its total.
		Assert.Equal(level.scorelevel + "#" + (int)LevelSaveState.STAR_3, Prefs.GetString("level_1-1"));
		Assert.Equal(1, Prefs.GetInt("TOTAL_ANIMAL_STARS_KEY"));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void CompletingTheRoomOpensTheNextRoomAndTheWinScreenResetsOrShowsItsComix()
	{
		LevelControllerCO2 level = Start("level_1-20", false);
		// Levels 1-1 to 1-19 are saved as won after the level opens and before its drops, so
		// winning 1-20 completes the room.
		for (int i = 1; i < 20; i++) Prefs.SetString("level_1-" + i, "900#" + (int)LevelSaveState.STAR_1);
		LevelScene.UntilDrops();
		DropBoth(level);
		Play.Until(() => level.levelWinning, 8);
		LevelScene.Tap(Top);
		WinScreenController win = level.winScreenController.GetComponent<WinScreenController>();
		Assert.True(win.comixButton.gameObject.activeSelf);
		Assert.False(win.nextlevelButton.gameObject.activeSelf);
		// Winning the room opens level_2-1, flags the level selector's video and makes 2-1 the
		// current level.
		Assert.Equal(LevelSaveState.OPENED, JKUtils.GetLevelFromPrefs("level_2-1").state);
		Assert.True(Prefs.GetBool("SHOULD_SHOW_VIDEO_IN_LEVELSELECTOR_KEY"));
		Assert.Equal("level_2-1", Prefs.GetString("Cov_Oran_CURRENT_LEVEL_KEY"));

		LevelScene.Click(win.resetButton);
		level = UntilReloaded(level, "level_1-20");
		string record = Prefs.GetString("level_1-20");
		// The reset replay finds the first win's record, saved with STAR_2.
		Assert.EndsWith("#" + (int)LevelSaveState.STAR_2, record);
		LevelScene.UntilDrops();
		// Waiting 3 before dropping makes this win score less than the saved one.
		Play.Seconds(3); // a slower replay scores less
		DropBoth(level);
		Play.Until(() => level.levelWinning, 8);
		LevelScene.Tap(Top);
		Assert.True(level.scorelevel < JKUtils.GetLevelFromPrefs("level_1-20").score);
		// The lower score leaves the saved record unchanged.
		Assert.Equal(record, Prefs.GetString("level_1-20"));
		LevelScene.Click(level.winScreenController.GetComponent<WinScreenController>().comixButton);
		Play.Until(() => SceneManager.GetActiveScene().name == "comix_2", 3);
		Assert.True(ComixController.openCurrentLevelAfterClose);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void RatingLevelAsksForRatingGivesHelmetsAndThanks()
	{
		LevelControllerCO2 level = Start("level_1-10");
		// The level scene has no first scene, so the popup prefab is set on GameManager here.
		GameManager.Instance.ratingPopupPrefab = LevelScene.RatingPopup(); // as the first scene holds it
		DropBoth(level);
		Play.Until(() => level.levelWinning, 8);
		LevelScene.Tap(Top);
		LevelScene.Click(level.winScreenController.GetComponent<WinScreenController>().nextlevelButton);
		Assert.Equal(GameState.LEVEL_RATEME_FIRST_POPUP, GameManager.gameState);
		// Reaching the rating popup leaves 6 under SYSTEM_ERASE_FUNCTION, up from the 3 seen at
		// the start of other tests.
		Assert.Equal(6, Prefs.GetInt("SYSTEM_ERASE_FUNCTION"));
		Yes(level.messageBoxController);
		Assert.Equal(GameState.LEVEL_RATEME_BOX, GameManager.gameState);
		// Instantiate names the copy after its prefab with (Clone), which Find relies on.
		RatingPanelController rating = GameObject.Find("ratingPopup(Clone)").GetComponent<RatingPanelController>();
		// The rate-me button stays disabled until a star is pressed.
		Assert.False(rating.rateMeButton.enabled);
		rating.PressStar5();
		Assert.True(rating.rateMeButton.enabled && rating.starsArray[4].activeSelf);
		rating.RateMeNowHandler();
		// Five stars open MainFile's rating link.
		Assert.Contains(MainFile.Instance.ratingLink, Host.OpenedUrls);
		rating.PressStar2();
		// With two stars pressed the third star is hidden, and rating again leads to the thanks
		// box.
		Assert.False(rating.starsArray[2].activeSelf);
		rating.RateMeNowHandler();
		Assert.Equal(GameState.LEVEL_THANKS_FOR_RATING, GameManager.gameState);
		Yes(level.messageBoxController);
		UntilReloaded(level, "level_1-11");
		Assert.Empty(Host.Exceptions);
	}
}
