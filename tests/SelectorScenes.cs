// Lays out the room selector, level selector, ad scene and comix scenes as their scene data holds them,
// with blank placeholder art, each when the game loads it.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static LevelScene;

public static class SelectorScenes
{
	/// <summary>
	/// Sizes every per-room array built below (room buttons, room sprites, backgrounds, level
	/// button templates) and sets how many room pages and comix pictures are laid out.
	/// </summary>
	public const int Rooms = 5;
	/// <summary>
	/// The tests wait on the last of these frames, at index ComixFrames - 1, to know the whole
	/// comix has faded in.
	/// </summary>
	public const int ComixFrames = 3;
	/// <summary>
	/// Set each time a level selector scene is laid out. OpenRoom and the tests read it to reach
	/// the controller of the scene that is loaded now.
	/// </summary>
	public static LevelSelectorController LevelSelectorNow;
	public static ComixController ComixNow;

	/// <summary>A fresh engine and game that lays out these scenes when they load, until disposed.</summary>
	public static IDisposable Fresh()
	{
		// Each call adds one more handler to Host.SceneLoaded. A test that skips disposing would
		// leave its handler attached, and the next Fresh would then lay out every scene twice.
		Play.Fresh();
		Host.SceneLoaded += OnSceneLoaded;
		return new Off();
	}

	sealed class Off : IDisposable
	{
		public void Dispose() => Host.SceneLoaded -= OnSceneLoaded;
	}

	/// <summary>The game started, then the room selector loaded as the main menu's Play loads it.</summary>
	public static RoomSelectorController StartAtRooms(Action<JKPlayerPrefs> saves = null)
	{
		// The saves callback runs after the game has started but before the room selector loads.
		// Whatever it writes is therefore in place when the selector reads the prefs during
		// layout.
		Play.Start();
		saves?.Invoke(JKPlayerPrefs.Instance);
		SceneManager.LoadScene(MainFile.Instance.roomSelectorScene);
		// Waiting for Instance alone is not enough: buttons pressed while the scene is still
		// fading in would be pressed too early.
		Play.Until(() => RoomSelectorController.Instance != null && !RoomSelectorController.Instance.isFading);
		return RoomSelectorController.Instance;
	}

	/// <summary>Presses a room button and waits for the level selector to have faded in.</summary>
	public static LevelSelectorController OpenRoom(int room)
	{
		RoomButtonOf(room).RoomPressed();
		// LevelSelectorNow is only valid once this scene is active, because OnSceneLoaded assigns
		// it while laying the scene out; the fade check comes second for that reason.
		Play.Until(() => SceneManager.GetActiveScene().name == MainFile.Instance.levelSelectorScene);
		Play.Until(() => !LevelSelectorNow.isFading);
		return LevelSelectorNow;
	}

	/// <summary>
	/// Matches the page names "1" to "5" given in RoomSelector. Array.Find returns null for any
	/// room outside 1..Rooms.
	/// </summary>
	public static RoomButton RoomButtonOf(int room) => Array.Find(RoomSelectorController.Instance.buttons, b => b.name == room.ToString());

	public static LevelButtonController LevelButton(LevelSelectorController c, int level)
	{
		// Looks two levels deep, first at each page and then at that page's direct children. It
		// returns the first child whose name is the level number, or null when no page holds one.
		foreach (Transform page in c.pages.transform)
			foreach (Transform t in page)
				if (t.name == level.ToString()) return t.GetComponent<LevelButtonController>();
		return null;
	}

	static void OnSceneLoaded(string scene)
	{
		// Scenes that match none of these names get no layout. Any scene name starting with
		// "comix_" gets the same comix layout, whichever room it belongs to.
		if (scene == MainFile.Instance.roomSelectorScene) RoomSelector();
		else if (scene == MainFile.Instance.levelSelectorScene) LevelSelector();
		else if (scene == "adScene") UI("InterstitialAdScene", null).AddComponent<InterstitialAdScene>();
		else if (scene.StartsWith("comix_")) Comix();
	}

	static Image Art(string name, Transform parent)
	{
		Image image = Add<Image>(name, parent);
		// The sprite is named after the object, so a test can tell which piece of art an Image
		// shows just by reading sprite.name.
		image.sprite = new Sprite { name = name };
		return image;
	}

	static void Panel(BasePanel panel)
	{
		panel.darkPanelPrefab = DarkPanel();
		panel.middleMessageBoxPrefab = Box("middleMessageBox", (p, b) => b.titleText = null); // a box with no title label
	}

	// The snapper beside its ScrollRect, its pages and the page points under it.
	static ScrollSnapRect Snapper(GameObject root, out GameObject pages, out PagePointsCreator points)
	{
		// The ScrollRect is added before ScrollSnapRect on the same object. The pages sit under
		// the scroll object, while the page points hang off the root.
		GameObject scroll = UI("scroll", root.transform);
		scroll.AddComponent<ScrollRect>();
		ScrollSnapRect snapper = scroll.AddComponent<ScrollSnapRect>();
		pages = UI("pages", scroll.transform);
		points = Add<PagePointsCreator>("pagePoints", root.transform);
		points.scrollSnapRef = snapper;
		points.pointSample = Add<RectTransform>("point", points.transform);
		points.pointSample.sizeDelta = new Vector2(20f, 20f);
		points.pointWhite = Add<RectTransform>("pointWhite", points.transform);
		return snapper;
	}

	static void RoomSelector()
	{
		// The root is created inactive and only activated at the end, after every reference has
		// been wired. Unity runs the controller's Awake and OnEnable on activation, so those
		// callbacks see a complete hierarchy.
		GameObject root = UI("RoomSelector", null, false);
		RoomSelectorController c = root.AddComponent<RoomSelectorController>();
		Panel(c);
		c.shopPrefab = Shop("shop");
		c.ethalonTransform = Add<RectTransform>("ethalon", root.transform);
		c.snapper = Snapper(root, out c.pages, out c.pagePointsCreator);
		c.buttons = new RoomButton[Rooms];
		c.roomsForCOAndroid = new Sprite[Rooms];
		for (int r = 1; r <= Rooms; r++)
		{
			// Each room page is named by its 1-based room number, and that page also carries the
			// RoomButton. Room r is stored at index r - 1, so room 1 is at buttons[0].
			GameObject page = UI(r.ToString(), c.pages.transform);
			RoomButton b = c.buttons[r - 1] = page.AddComponent<RoomButton>();
			b.button = Add<Button>("button", page.transform);
			b.button.gameObject.AddComponent<Image>();
			b.helmet = Art("helmet", page.transform);
			b.completeSign = Art("completeSign", page.transform);
			b.shadow = Art("shadow", page.transform);
			b.orange = Art("orange", page.transform);
			b.star = Art("star", page.transform);
			b.zamok = Art("zamok", page.transform);
			b.stars = Add<Text>("stars", page.transform);
			b.roomClosed = Add<SpriteRenderer>("roomClosed", page.transform);
			b.roomOpened = Add<SpriteRenderer>("roomOpened", page.transform);
			c.roomsForCOAndroid[r - 1] = new Sprite { name = "room" + r };
		}
		// An extra page after the five rooms, making it the sixth child of pages.
		UI("comingSoon", c.pages.transform);
		c.totalScores = Add<Text>("totalScores", root.transform);
		// Starts with just the label prefix. After load the tests expect "Score: 0", meaning the
		// number follows this prefix.
		c.totalScores.text = "Score: ";
		c.totalStars = Add<Text>("totalStars", root.transform);
		root.SetActive(true);
	}

	// One page sample holding each room's level button template and the comix button with each room's picture.
	static void LevelSelector()
	{
		GameObject root = UI("LevelSelector", null, false);
		LevelSelectorController c = LevelSelectorNow = root.AddComponent<LevelSelectorController>();
		Panel(c);
		c.backgroundSR = Add<Image>("background", root.transform);
		c.ethalonTransform = Add<RectTransform>("ethalon", root.transform);
		c.snapper = Snapper(root, out c.pages, out c.pagePointsCreator);
		// The single page sample is named "1". Room 1 is expected to end up with exactly one page.
		c.pageSample = UI("1", c.pages.transform);
		c.backgrounds = new string[Rooms];
		c.backgroundSprites = new Sprite[Rooms];
		c.buttonsPrefabs = new GameObject[Rooms];
		for (int r = 1; r <= Rooms; r++)
		{
			c.backgrounds[r - 1] = "background" + r;
			c.backgroundSprites[r - 1] = new Sprite { name = "background" + r };
			// Each room's template is created inactive under the page sample and registered at
			// index r - 1.
			GameObject go = UI("levelButton" + r, c.pageSample.transform, false);
			LevelButtonController b = go.AddComponent<LevelButtonController>();
			c.buttonsPrefabs[r - 1] = go;
			b.levelSelectorControllerRef = c;
			go.AddComponent<Image>();
			b.button = go.AddComponent<Button>();
			b.noHelmetUI = UI("noHelmet", go.transform);
			b.helmet = Art("helmet", go.transform);
			b.numLevel = Add<Text>("numLevel", go.transform);
			// The score and the three stars sit under noHelmetUI. Deactivating that one object
			// therefore hides all of them together.
			b.scoreLevel = Add<Text>("scoreLevel", b.noHelmetUI.transform);
			b.star1 = Art("star1", b.noHelmetUI.transform);
			b.star2 = Art("star2", b.noHelmetUI.transform);
			b.star3 = Art("star3", b.noHelmetUI.transform);
			b.lockObj = Art("lock", go.transform);
			b.completeSign = Art("completeSign", go.transform);
		}
		c.comixButton = UI("comixButton", c.pageSample.transform);
		c.comixButton.AddComponent<Image>();
		c.comixButton.AddComponent<Button>();
		for (int r = 1; r <= Rooms; r++)
			Art("comixPicture" + r, c.comixButton.transform).name = r.ToString();
		root.SetActive(true);
	}

	static void Comix()
	{
		GameObject root = UI("Comix", null, false);
		ComixController c = ComixNow = root.AddComponent<ComixController>();
		Panel(c);
		// With these timings the tests expect the first frame to be part-way faded at 0.7 s and
		// the close button to appear about one second after the last frame.
		c.delayBeforeCloseButton = 1f;
		c.comixData = new ComixFrameData[ComixFrames];
		for (int i = 0; i < ComixFrames; i++)
			c.comixData[i] = new ComixFrameData { delayBeforeShow = 0.5f, showingSpeed = 0.05f, frame = Art("frame" + (i + 1), root.transform) };
		c.closeComixButton = Add<Button>("closeComixButton", root.transform).gameObject;
		root.SetActive(true);
	}
}
