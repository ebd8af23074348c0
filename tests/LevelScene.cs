// A level scene as its data would hold it (controller, UI, drops, orange, animal with its star, cloud and kaka,
// boxes, win screen, pause box, its Resources), reached through "adScene" as the game does.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds a playable level in the active scene out of inactive root objects and prefabs, then wakes
/// them all at once, so every component's references are wired before any of it runs. Open calls
/// Hook and loads "adScene"; Hook's OnScene handler gives that scene its controller and calls Load
/// when a scene named with the level prefix loads. Load lists each root in roots, lets BeforeAwake
/// change the laid-out level, then activates the roots in creation order. The other helpers build
/// the UI pieces and prefabs that tests reuse, and Drag, Tap and Click feed input to the running
/// level.
/// </summary>
public static class LevelScene
{
	// world units per screen pixel (1280x720, orthographic size 5): the UI canvas's scale
	public const float K = 10f / 720f;
	// runs on a laid-out level before it wakes: a test may add objects or change fields
	public static Action<LevelControllerCO2> BeforeAwake;
	/// <summary>
	/// Number of small and big drop pairs Load builds; Hook overwrites it, so Open's argument wins
	/// over a value set beforehand.
	/// </summary>
	public static int Drops = 2;
	/// <summary>
	/// The persistentDataPath seen by the last Hook; Hook and OnScene compare it with the current
	/// one to tell the current engine run from an earlier one.
	/// </summary>
	static string hookedFor;
	/// <summary>
	/// Each root Load made, still inactive until Load's last step wakes them; Load clears it first,
	/// so roots of an earlier level are not woken again.
	/// </summary>
	static readonly List<GameObject> roots = new();

	public static LevelControllerCO2 Level => LevelControllerCO2.Instance;
	public static JKOrange Orange => Level.customizedOrange;

	// starts the level as the level selector does, through "adScene"
	public static LevelControllerCO2 Open(string levelName, int drops = 2)
	{
		// Hook runs first, so OnScene is subscribed before adScene loads and hands over to the
		// level.
		Hook(drops);
		AdsController.Instance.LoadAd(AdsController.AdType.INTERSTICIAL); // as the level selector does when it opens
		Play.Frames(1);
		InterstitialAdScene.levelToLoadAfterAd = levelName;
		InterstitialAdScene.adToShow = AdsController.AdType.INTERSTICIAL;
		SceneManager.LoadScene("adScene");
		// The scene name alone is not enough: Level is checked too, so the caller gets a
		// controller for the new scene; the wait gives up after 5 of Play.Until's units.
		Play.Until(() => SceneManager.GetActiveScene().name == levelName && Level != null, 5);
		return Level;
	}

	// Registers the level's Resources; lays out "adScene" and levels when the game loads them (this engine run).
	public static void Hook(int drops = 2)
	{
		Drops = drops;
		// Removing before adding leaves a single subscription however often Hook runs in one
		// engine run.
		Host.SceneLoaded -= OnScene;
		Host.SceneLoaded += OnScene;
		// BeforeAwake survives only while the data path stays the one last hooked; on a new one it
		// is cleared, so a value from an earlier run is not applied.
		if (hookedFor != Application.persistentDataPath) BeforeAwake = null;
		hookedFor = Application.persistentDataPath;
		// Six prefabs, each holding one AudioClip; LevelTests reads the clip of _soundsPreloader_0
		// to see it load with the level and unload on leaving it.
		for (int w = 0; w <= 5; w++) // the common sounds, then each world's
			Resources.Register("sounds/CO2/_soundsPreloader_" + w, Prefab("_soundsPreloader_" + w, p => p.AddComponent<SoundPreloader>().clips = new[] { new AudioClip() }));
		// The SD and HD holders are registered alike, each with one sprite named blank, whichever
		// of the two the game loads.
		foreach (string s in new[] { "spritesHolderCommonLevels_SD", "spritesHolderCommonLevels_HD" })
			Resources.Register(s, Prefab(s, p => p.AddComponent<HDTextureAndSpritesHolder>().sprites = new[] { new Sprite { name = "blank" } }));
	}

	static void OnScene(string name)
	{
		// A load in a run other than the one last hooked is ignored, so a handler still subscribed
		// from an earlier run builds nothing.
		if (hookedFor != Application.persistentDataPath) return;
		// adScene gets only an InterstitialAdScene; a scene whose name starts with the level
		// prefix, such as level_1-4 in the tests, is laid out by Load.
		if (name == "adScene") new GameObject("adScene").AddComponent<InterstitialAdScene>();
		else if (name.StartsWith(MainFile.Instance.prefixLevel)) Load(name);
	}

	// Lays out the level scene in the active scene and wakes it.
	public static LevelControllerCO2 Load(string levelName)
	{
		// Roots left from a previous Load are forgotten here, so the activation step wakes only
		// this level's objects.
		roots.Clear();
		// Tagged MainCamera so Camera.main finds it; LevelTests uses it to turn a world point into
		// a touch position.
		var cam = Root("Main Camera"); cam.tag = "MainCamera"; cam.AddComponent<Camera>();
		// Ground centred at y -4.5 and 1 high has its top at -4, so the orange, centred at -3.5
		// with radius 0.5, starts resting on it.
		Static("ground", new Vector2(0, -4.5f), new Vector2(18, 1));
		var bg = Root("background"); bg.AddComponent<SpriteRenderer>().sprite = new Sprite();

		// UI canvas in pixels from the screen centre
		var ui = Root("LevelUI", true); ui.transform.localScale = new Vector3(K, K, 1); ui.AddComponent<Canvas>();
		// With the canvas scaled by K, a rect anchored at x -560 px sits about -7.78 world units
		// from the centre, and one at y 300 px about 4.17 up.
		var lu = ui.AddComponent<LevelUIController>();
		// The top band is centred 300 px up and 120 high, so it spans 240 to 360 px, the upper
		// edge of the 720-px screen.
		var top = Rect("top", ui.transform, 0, 300, 1280, 120);
		lu.panelForDrops = Rect("panelForDrops", top, -560, 0, 200, 80);
		lu.dropupPosition = Rect("dropupPosition", top, -560, 90, 10, 10);
		lu.pointForSmallDrop = Rect("pointForSmallDrop", ui.transform, 0, 230, 10, 10);
		lu.leftSafeZone = Rect("leftSafeZone", ui.transform, -540, 300, 300, 120);
		lu.rightSafeZone = Rect("rightSafeZone", ui.transform, 540, 300, 300, 120);
		// gamePanel sits 20 px right of centre; LevelTests checks that this x is still 20 after
		// the level starts.
		lu.gamePanelRect = Rect("gamePanel", ui.transform, 20, 300, 1280, 120);
		lu.scorePanel = Rect("scorePanel", lu.gamePanelRect, 200, 0, 200, 60);
		lu.cloudPosition = Rect("cloudPosition", ui.transform, -576, 200, 10, 10);
		lu.birdiePosition = Rect("birdiePosition", ui.transform, 576, 200, 10, 10);
		lu.pointForStar = Rect("pointForStar", lu.gamePanelRect, 400, 0, 10, 10);
		lu.star = Rect("star", lu.gamePanelRect, 400, 0, 60, 60).gameObject.AddComponent<AnimationMovieClipController>();
		lu.resetButton = Btn("resetButton", lu.gamePanelRect, lu.ResetHandler);
		lu.helmetButton = Btn("helmetButton", lu.gamePanelRect, lu.HelmetsHandler);
		lu.pauseButton = Btn("pauseButton", lu.gamePanelRect, lu.PauseHandler);
		lu.highScoreText = Txt("highScore", lu.scorePanel); lu.helmetsText = Txt("helmets", lu.gamePanelRect);
		lu.scoreText = Txt("score", lu.scorePanel); lu.levelNum = Txt("levelNum", lu.gamePanelRect);
		lu.unlimitedHelmetsImg = Rect("unlimitedHelmets", lu.gamePanelRect, 0, 0, 40, 40).gameObject.AddComponent<Image>();
		lu.starLimit1 = 700;

		// drops: small ones in the panel, big ones off screen until they jump
		List<JKSmallDrop> small = new(); List<BaseActor> big = new(); List<Rigidbody2D> bodies = new();
		// Index i gives small drop num i+1 and box i+1; with the default of 2, small drops sit at
		// x -45 and 0 in the panel and boxes at world x -20 and -22, past the visible half-width
		// of about 8.89 units.
		for (int i = 0; i < Drops; i++)
		{
			var sd = Rect("smallDrop" + (i + 1), lu.panelForDrops, i * 45 - 45, 0, 40, 40).gameObject.AddComponent<JKSmallDrop>();
			sd.num = i + 1; sd.rectTransform = (RectTransform)sd.transform; sd.gameObject.AddComponent<Image>().sprite = new Sprite();
			small.Add(sd);
			var b = Root("box" + (i + 1)); b.layer = LayerMask.NameToLayer("drop"); b.transform.position = new Vector3(-20 - 2 * i, 8, 0);
			b.AddComponent<SpriteRenderer>().sprite = new Sprite();
			// Boxes start as kinematic triggers; LevelTests sees a dropped one turn Dynamic, move
			// to the dynamic layer and stop being a trigger.
			b.AddComponent<BoxCollider2D>().isTrigger = true;
			// bodies[i] is this box's body only because the orange's body is added after the loop.
			bodies.Add(b.AddComponent<Rigidbody2D>()); bodies[i].bodyType = RigidbodyType2D.Kinematic;
			var bd = b.AddComponent<JKBigDrop>(); bd.numDrop = (short)(i + 1); bd.shape = JKShape.POLYGON;
			bd.widthMovieClip = bd.heightMovieClip = bd.widthPhysics = bd.heightPhysics = 1f;
			b.AddComponent<JKDropBlinker>(); var ap = b.AddComponent<BigDropAdditionalProps>(); ap.scaleDeltaRuleLine = 1f; ap.yShift = -0.5f;
			big.Add(bd);
		}

		// the orange on the ground, the animal with its star, the cloud with its kaka
		var orange = Actor<JKOrange>("orange", new Vector3(3, -3.5f, 0), new[] { "1000", "2000", "3000", "4000" },
			G("regular", 55, "blink"), G("regular_subject", 55, "blink"), G("unic", 0, "hit", "death", "vzryv", "angel", "toHelmet", "toHelmetCap", "sweat", "bombFear"),
			G("orangeDead", 0, "cry"), G("sunshine", 0, "smile"), G("cloudHere", 0, "look"));
		orange.tag = "orange"; orange.gameObject.layer = LayerMask.NameToLayer("dynamic");
		orange.gameObject.AddComponent<CircleCollider2D>().radius = 0.5f;
		// The orange's body goes last in dynamicBodies, after one body per box.
		bodies.Add(orange.gameObject.AddComponent<Rigidbody2D>());
		var animal = Actor<JKAnimationWithCoin>("animal", new Vector3(-5, -3.5f, 0), new[] { "100", "9000" },
			G("regular", 55, "idle"), G("unic", 0, "animal_coin", "animal_coin_slow", "scare", "sorrow", "joy"));
		animal.tag = "animalWithCoin"; animal.canScare = true;
		// G calls run in argument order, so group 1 is unic and its first two entries are
		// animal_coin and animal_coin_slow; both get times of 90 on their single step.
		animal.groupsFinalAnimations[1].animationsFinal[0].sysAnimArray[0].times = animal.groupsFinalAnimations[1].animationsFinal[1].sysAnimArray[0].times = 90;
		var cloud = Actor<JKCloud>("cloud", Vector3.zero, new[] { "100" }, G("regular", 55, "idle"), G("unic", 0, "static"));
		cloud.cloudObligatoryDelay = 30; cloud.cloudDelay = 60; cloud.speed = 1140; cloud.width = 1; cloud.yCloud = 4;
		cloud.x1 = -0.5f; cloud.x2 = 0; cloud.x3 = 0.5f; cloud.y1 = cloud.y2 = cloud.y3 = -0.5f; cloud.kakaDelay = 10;
		// The kaka prefab the cloud holds: a kinematic circle of radius 0.2 tagged and layered
		// kaka, with three frames; LevelTests passes its collider to the orange as a collision.
		cloud.kakaOrigin = Prefab("kaka", k =>
		{
			k.tag = "kaka"; k.layer = LayerMask.NameToLayer("kaka");
			var kk = k.AddComponent<JKKaka>();
			kk.kakaSR = k.AddComponent<SpriteRenderer>(); kk.kakaSR.sprite = new Sprite();
			kk.kakaRigidBody = k.AddComponent<Rigidbody2D>(); kk.kakaRigidBody.bodyType = RigidbodyType2D.Kinematic;
			kk.colliderKaka = k.AddComponent<CircleCollider2D>(); ((CircleCollider2D)kk.colliderKaka).radius = 0.2f;
			kk.kakaFrames = new[] { new Sprite(), new Sprite(), new Sprite() }; kk.timeLive = 60; kk.density = 1;
		});

		// The limit line sits at y 0.5; in LevelTests a drop dragged above it is held at y 1.
		var ll = Root("lineLimit"); ll.transform.position = new Vector3(0, 0.5f, 0); ll.AddComponent<SpriteRenderer>().sprite = new Sprite();
		var lc = Root("LevelController");
		var level = lc.AddComponent<LevelControllerCO2>();
		level.lineLimitController = ll.AddComponent<LineLimitController>();
		level.ruler1 = Ruler("ruler1"); level.ruler2 = Ruler("ruler2");
		level.levelUIController = lu; level.cloud = cloud; level.customizedOrange = orange; level.backgroundObj = bg;
		// dynamicBodies is the boxes' bodies followed by the orange's, in that order.
		level.smallDrops = small.ToArray(); level.bigDrops = big; level.dynamicBodies = bodies.ToArray();
		level.polygonObjects = new GameObject[0]; level.orangeCount = 1; level.ambientLevelName = "ambient";
		// Only MainFile's first level gets the tutorial flag; LevelTests opens level_1-1 to see
		// its tutorials.
		level.levelWithTutorial = levelName == MainFile.Instance.firstLevel;
		level.darkPanelPrefab = DarkPanel();
		level.middleMessageBoxPrefab = Box("middleMessageBox"); level.smallMessageBoxPrefab = Box("smallMessageBox");
		level.messageBoxAboutZeroHelmetsPrefab = Box("messageZeroHelmets");
		// help1 is the one box given a page, a single child under the box.
		level.help1Prefab = Box("help1", (p, b) => b.gameObjects = new[] { Rect("page1", p.transform, 0, 0, 10, 10).gameObject });
		level.help2Prefab = Box("help2"); level.help3Prefab = Box("help3"); level.helpHelmetsPrefab = Box("helpHelmets");
		level.pauseBoxPrefab = PauseBox();
		level.winScreenPrefab = WinScreen();
		level.levelStarEffectPrefab = Prefab("levelStarEffect", p => { p.AddComponent<ParticleSystem>(); p.AddComponent<Renderer>(); });
		level.levelStarEffectWinScreenPrefab = Prefab("levelStarEffectWinScreen", p => { p.AddComponent<ParticleSystem>(); p.AddComponent<Renderer>(); });
		level.pylPrefab = Prefab("pyl", p => { Rect("pyl", p.transform, 0, 0, 1, 1).gameObject.AddComponent<AnimationMovieClipController>(); p.AddComponent<PylController>(); });

		// Runs while every root is still inactive, so whatever a test adds or changes is in place
		// before any component wakes.
		BeforeAwake?.Invoke(level);
		// A copy is looped over, since changing a List during foreach throws; roots wake in
		// creation order, the camera first and LevelController among the last.
		foreach (var r in roots.ToArray()) r.SetActive(true);
		return level;
	}

	/// <summary>
	/// Waits up to 6 for DROPS, the state that follows the PAUSE_BEFORE_START LevelTests sees
	/// first.
	/// </summary>
	public static void UntilDrops() => Play.Until(() => Level.levelState == LevelState.DROPS, 6);

	// Press at a screen point, drag to another, let go; runs the frame that checks the drop.
	public static void Drag(Vector2 from, Vector2 to)
	{
		// The pointer is held at from for two frames, then moved in five steps of a fifth of the
		// way each, the fifth landing exactly on to.
		Input.SetMouse(from, true); Play.Frames(2);
		for (int i = 1; i <= 5; i++) { Input.SetMouse(Vector2.Lerp(from, to, i / 5f), true); Play.Frames(1); }
		Input.SetMouse(to, false); Play.Frames(2);
	}

	/// <summary>
	/// One frame pressed, one frame released, both at the same point.
	/// </summary>
	public static void Tap(Vector2 at) { Input.SetMouse(at, true); Play.Frames(1); Input.SetMouse(at, false); Play.Frames(1); }

	/// <summary>
	/// Calls the listeners directly, with no pointer event and no check of the button's
	/// interactable state.
	/// </summary>
	public static void Click(Button b) => b.onClick.Invoke();

	static GameObject Root(string name, bool rect = false)
	{
		// Created inactive and listed in roots, so nothing on it wakes before Load's activation
		// step; rect gives it a RectTransform for canvas use.
		var go = new GameObject(name); go.SetActive(false);
		if (rect) go.AddComponent<RectTransform>();
		roots.Add(go);
		return go;
	}

	static void Static(string name, Vector2 pos, Vector2 size)
	{
		// Static bodies on the static layer, here only the ground.
		var g = Root(name); g.layer = LayerMask.NameToLayer("static"); g.transform.position = pos;
		g.AddComponent<BoxCollider2D>().size = size; g.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
	}

	/// <summary>
	/// The object comes from Host.NewPrefab; fill adds its parts before it is returned.
	/// </summary>
	public static GameObject Prefab(string name, Action<GameObject> fill) { var p = Host.NewPrefab(name); fill(p); return p; }

	// a child with a RectTransform under a parent (none: a root), inactive if asked
	public static GameObject UI(string name, Transform parent, bool active = true)
	{
		var go = new GameObject(name); go.SetActive(active);
		// With false, the child keeps its local position, rotation and scale instead of its world
		// ones.
		if (parent != null) go.transform.SetParent(parent, false);
		go.AddComponent<RectTransform>();
		return go;
	}

	public static T Add<T>(string name, Transform parent) where T : Component => UI(name, parent).AddComponent<T>();

	public static RectTransform Rect(string name, Transform parent, float x, float y, float w, float h)
	{
		// Positions and sizes are in the parent's pixels; under the K-scaled canvas a width of
		// 1280 spans the whole screen.
		var rt = Add<RectTransform>(name, parent); rt.anchoredPosition = new Vector2(x, y); rt.sizeDelta = new Vector2(w, h);
		return rt;
	}

	/// <summary>
	/// A 100 by 30 text centred on its parent.
	/// </summary>
	public static Text Txt(string name, Transform parent) => Rect(name, parent, 0, 0, 100, 30).gameObject.AddComponent<Text>();

	public static Button Btn(string name, Transform parent, UnityAction click)
	{
		// An 80 by 80 button centred on its parent, with an Image and one click listener.
		var go = Rect(name, parent, 0, 0, 80, 80).gameObject; go.AddComponent<Image>().sprite = new Sprite();
		var b = go.AddComponent<Button>(); b.onClick.AddListener(click); return b;
	}

	/// <summary>
	/// Each name becomes one AnimationFinal holding a single SysAnimation of the same name, so
	/// G("unic", 0, "hit", "death") gives a group of two one-step animations, indexed in argument
	/// order.
	/// </summary>
	public static GroupsAnimations G(string name, short delay, params string[] names) =>
		new GroupsAnimations(name, delay, names.Select(n => new AnimationFinal(n, 1, 0, new[] { new SysAnimation(n, 1) })).ToArray());

	public static T Actor<T>(string name, Vector3 pos, string[] parts, params GroupsAnimations[] groups) where T : JKAnimation
	{
		// The root holds T; its first child, named like the actor, holds the clip controller and
		// gets one child per part, each a SpriteRenderer with an HDSpriteHolder pointing at it.
		// The root is made inactive and listed in roots, so one made after Load must be activated
		// by its caller, as LevelTests does with its orange drop.
		var go = Root(name); go.transform.position = pos;
		var main = new GameObject(name); main.transform.SetParent(go.transform, false);
		main.AddComponent<AnimationMovieClipController>();
		foreach (string p in parts)
		{
			var part = new GameObject(p); part.transform.SetParent(main.transform, false);
			part.AddComponent<SpriteRenderer>().sprite = new Sprite(); part.AddComponent<HDSpriteHolder>().sr = part.GetComponent<SpriteRenderer>();
		}
		var a = go.AddComponent<T>(); a.groupsFinalAnimations = groups;
		return a;
	}

	static JKRulerLine Ruler(string name)
	{
		var r = Root(name).AddComponent<JKRulerLine>();
		// Each ruler gets its own SpriteRenderer and two sprites.
		r.sr = r.gameObject.AddComponent<SpriteRenderer>(); r.sprites = new[] { new Sprite(), new Sprite() };
		return r;
	}

	// a message box: canvas, sliding panel, texts, yes and close buttons wired to its handlers
	public static GameObject Box(string name, Action<GameObject, BaseBoxPanel> fill = null) => Prefab(name, p =>
	{
		p.AddComponent<RectTransform>(); var b = p.AddComponent<BaseBoxPanel>(); b.canvas = p.AddComponent<Canvas>();
		// The panel is centred 610 px up with a half height of 250, so its bottom is at 360, the
		// screen's top edge: a box starts just out of view above the screen.
		b.panel = Rect("panel", p.transform, 0, 610, 800, 500); b.panelBackImage = p.AddComponent<Image>();
		b.titleText = Txt("title", b.panel); b.text = Txt("text", b.panel);
		// YesButton runs YesHandler and CloseButton runs NoBoxHandler; LevelTests' Yes helper
		// presses the first.
		b.YesButton = Btn("yes", b.panel, b.YesHandler); b.CloseButton = Btn("close", b.panel, b.NoBoxHandler);
		b.middleButtonPosition = Rect("middle", b.panel, 0, -150, 10, 10);
		// fill runs after the shared parts, so it can place children under b.panel.
		fill?.Invoke(p, b);
	});

	/// <summary>
	/// The pause box: a Box with a PauseController, its own help box and a shop from Shop, both
	/// nested as prefabs.
	/// </summary>
	static GameObject PauseBox() => Box("pauseBox", (p, b) =>
	{
		var pc = p.AddComponent<PauseController>();
		pc.RPMButton = Btn("rpm", b.panel, pc.RPMButtonHandler).gameObject; pc.OtherCOButton = Btn("otherCO", b.panel, pc.OtherCOButtonHandler).gameObject;
		pc.numLevel = Txt("numLevel", b.panel);
		// These toggles get no listener here, so LevelTests flips one and calls its handler
		// itself.
		pc.musicButton = Rect("music", b.panel, 0, 0, 80, 80).gameObject.AddComponent<Toggle>(); // their onValueChanged calls MusicHandler / SoundHandler
		pc.soundButton = Rect("sound", b.panel, 0, 0, 80, 80).gameObject.AddComponent<Toggle>();
		// These four buttons are not kept in fields; they reach the controller only through their
		// click listeners.
		Btn("help", b.panel, pc.HelpHandler); Btn("shop", b.panel, pc.ShopHandler); Btn("reset", b.panel, pc.ResetHandler); Btn("back", b.panel, pc.BackToLevelControllerHandler);
		pc.helpbigPrefab = Box("helpBig");
		pc.shopPrefab = Shop("shop");
	});

	// the shop box: helmet packs and unlock-all buttons wired to its handlers, restore button, android position
	public static GameObject Shop(string name) => Box(name, (p, b) =>
	{
		var sc = p.AddComponent<ShopController>();
		// A shop button: a Btn whose ShopButtonController is wired to that Button and Image, with
		// waiter, price and soldOut children.
		ShopButtonController SB(string n, UnityAction click)
		{
			var s = Btn(n, b.panel, click).gameObject.AddComponent<ShopButtonController>();
			s.button = s.GetComponent<Button>(); s.imageButton = s.GetComponent<Image>();
			s.waiter = Rect("waiter", s.transform, 0, 0, 10, 10).gameObject; s.price = Txt("price", s.transform); s.soldOut = Txt("soldOut", s.transform);
			return s;
		}
		sc.smallPackButton = SB("small", sc.SmallPackBuyHandler); sc.bigPackButton = SB("big", sc.BigPackBuyHandler);
		sc.unlimitedHelmetsButton = SB("unlimited", sc.UnlimitedHelmetsBuyHandler); sc.unlockAllWorldsButton = SB("unlockAll", sc.UnlockAllWotrldsBuyHandler);
		// unlockAllWorldsRect is the unlock-all button's own RectTransform.
		sc.unlockAllWorldsRect = (RectTransform)sc.unlockAllWorldsButton.transform;
		sc.restorePurchasesRect = (RectTransform)Btn("restore", b.panel, sc.RestorePurchasesHandler).transform;
		sc.androidUnlockButtonPosition = Rect("androidUnlock", b.panel, 0, -120, 10, 10); sc.currentHelmets = Txt("current", b.panel);
	});

	public static GameObject DarkPanel() => Prefab("darkPanel", p =>
	{
		var d = p.AddComponent<DarkPanelController>(); d.canvas = p.AddComponent<Canvas>();
		// A full-screen 1280 by 720 black image with a loading label.
		d.panel = Rect("panel", p.transform, 0, 0, 1280, 720); d.image = d.panel.gameObject.AddComponent<Image>();
		d.image.color = Color.black; d.loadingLabel = Txt("loading", d.panel);
	});

	static GameObject WinScreen() => Box("winScreen", (p, b) =>
	{
		// The win screen is a Box with a WinScreenController whose four buttons run its handlers.
		var w = p.AddComponent<WinScreenController>();
		w.nextlevelButton = Btn("next", b.panel, w.NextlevelHandler); w.resetButton = Btn("reset", b.panel, w.ResetHandler);
		w.levelSelectorButton = Btn("levelSelector", b.panel, w.BackToLevelControllerHandler); w.comixButton = Btn("comix", b.panel, w.ShowComixOfNextRoom);
		w.panelWithStars = Rect("stars", b.panel, 0, 100, 300, 100).gameObject;
		w.score = Txt("score", b.panel); w.levelNum = Txt("levelNum", b.panel); w.levelNumHelmet = Txt("levelNumHelmet", b.panel);
		w.newLevelRecord = Txt("record", b.panel); w.congrat = Txt("congrat", b.panel);
		// Medal and star images, 50 by 50, all placed under panelWithStars.
		Image I(string n) => Rect(n, w.panelWithStars.transform, 0, 0, 50, 50).gameObject.AddComponent<Image>();
		w.timeMedal = I("timeMedal"); w.collectStarmedal = I("starMedal"); w.star1 = I("star1"); w.star2 = I("star2"); w.star3 = I("star3");
		w.uiHelmetUsed = Rect("helmetUsed", b.panel, 0, 0, 10, 10).gameObject; w.uiHelmetNoUsed = Rect("helmetNoUsed", b.panel, 0, 0, 10, 10).gameObject;
		// The panel is the only object listed to hide.
		w.objectsToHide = new[] { b.panel.gameObject };
	});

	// the rate-me popup the first scene's GameManager holds
	public static GameObject RatingPopup() => Box("ratingPopup", (p, b) =>
	{
		var r = p.AddComponent<RatingPanelController>();
		// Five stars at x 60, 120, 180, 240 and 300; starsArray[4] is the fifth and starsArray[2]
		// the third.
		r.starsArray = Enumerable.Range(1, 5).Select(i => Rect("star" + i, b.panel, i * 60, 0, 50, 50).gameObject).ToArray();
		r.objectsToHide = new[] { b.panel.gameObject };
		// The rate-me button's Image is taken from the Btn that made it.
		r.rateMeButton = Btn("rateMe", b.panel, r.RateMeNowHandler); r.reteMeButtonImage = r.rateMeButton.GetComponent<Image>();
		r.rateMeText = Txt("rateMeText", r.rateMeButton.transform);
	});
}
