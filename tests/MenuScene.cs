// The main menu scene with its boxes (message, shop, options, credits) and the wardrobe scene with
// its orange, laid out as their scene data holds them, with blank placeholder art.
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static LevelScene;

/// <summary>
/// Builds the menu and wardrobe scenes in code. Each builder keeps its root inactive while it adds
/// components and fills their fields, then activates it. Unity runs Awake and OnEnable only once an
/// object is active, so the controllers see their fields already set.
/// </summary>
public static class MenuScene
{
	// The toggles' value-changed events call the box's handlers; bound to the box so its clone gets them.
	static void Music(this OptionsBox box, bool on) => box.SwitchMusic();
	static void Sound(this OptionsBox box, bool on) => box.SwitchSound();
	/// <summary>
	/// The toggle's new value is discarded, so each of these handlers runs on every change in
	/// either direction.
	/// </summary>
	static void Cloud(this OptionsBox box, bool on) => box.iCloudSwitch();

	/// <summary>
	/// The listener is added at run time and fires whenever the toggle's isOn changes, including
	/// changes made from code.
	/// </summary>
	static Toggle Tgl(string name, Transform parent, UnityAction<bool> changed)
	{
		Toggle t = Add<Toggle>(name, parent);
		t.onValueChanged.AddListener(changed);
		return t;
	}

	/// <summary>
	/// The fill callback adds the RectTransform before the Text, so the text prefab sits on a UI
	/// transform.
	/// </summary>
	static Text TextPrefab(string name) => Prefab(name, p => p.AddComponent<RectTransform>()).AddComponent<Text>();

	/// <summary>
	/// Builds the options box prefab: `root` is the prefab object and `box` its panel, and every
	/// control is added under `box.panel`.
	/// </summary>
	static GameObject OptionsBox() => Box("optionsBox", (root, box) =>
	{
		OptionsBox options = root.AddComponent<OptionsBox>();
		options.baseBoxPanel = box;
		// Passing `options.Music` as a method group binds the extension to this `options`
		// instance, which makes a `UnityAction<bool>`.
		options.musicToggle = Tgl("music", box.panel, options.Music);
		options.soundToggle = Tgl("sound", box.panel, options.Sound);
		options.cloudToggle = Tgl("cloud", box.panel, options.Cloud);
		options.musicImage = Add<Image>("musicImage", box.panel);
		options.soundImage = Add<Image>("soundImage", box.panel);
		// The credits and privacy buttons are not stored; they are reached only through their
		// click listeners.
		Btn("credits", box.panel, options.OpenCreditsHandler);
		Btn("privacy", box.panel, options.PrivatePrivacyHandler);
		// The credits box is a separate prefab held by the options box, so opening credits builds
		// it apart from the options panel.
		options.creditsPanelPrefab = Box("creditsBox", (c, creditsBox) =>
		{
			CreditsController credits = c.AddComponent<CreditsController>();
			credits.titleBigPrefab = TextPrefab("titleBig");
			credits.titlePrefab = TextPrefab("title");
			credits.subTitlePrefab = TextPrefab("subTitle");
			credits.textPrefab = TextPrefab("text");
			credits.linkPrefab = TextPrefab("link");
			// The credits texts are laid out under this RectTransform; the tests read its first
			// five children and its anchored position.
			credits.parentForText = Add<RectTransform>("texts", creditsBox.panel);
		});
	});

	/// <summary>The main menu scene; call it once the game has loaded that scene.</summary>
	public static MainMenuController Menu()
	{
		GameObject root = new GameObject("MainMenu");
		// Kept inactive until every field below is set; see the activation at the end.
		root.SetActive(false);
		MainMenuController m = root.AddComponent<MainMenuController>();
		// Only prefabs are assigned here; the controller instantiates the boxes when they are
		// opened.
		m.darkPanelPrefab = DarkPanel();
		m.middleMessageBoxPrefab = Box("middleMessageBox");
		m.smallMessageBoxPrefab = Box("smallMessageBox");
		m.shopPrefab = Shop("shopBox");
		m.optionsPrefab = OptionsBox();
		m.subTitle = Add<Image>("subTitle", root.transform);
		m.backgroundSR = Add<SpriteRenderer>("background", root.transform);
		m.debugConsole = Add<Text>("debugConsole", root.transform);
		// Stored as a GameObject because the controller shows and hides it; the tests read its
		// activeSelf.
		m.removeAdsButton = Btn("removeAds", root.transform, m.RemoveAdsHandler).gameObject;
		m.otherVersionButton = Btn("otherVersion", root.transform, m.PressOtherPartButtonHandler).gameObject;
		// The assignment is chained, so `r` and the controller field refer to the same component.
		RewardedVideoButton r = m.rewardedVideoButtonController = Add<RewardedVideoButton>("rewardedVideo", root.transform);
		r.rewardedVideoButton = Btn("button", r.transform, m.RewardedVideoHandler);
		// The image is taken from the button's own object, so the controller recolours the same
		// object that is clicked.
		r.rewardedVideoButtonImage = r.rewardedVideoButton.GetComponent<Image>();
		r.rewardedVideoButtonCounter = Add<Text>("counter", r.transform);
		r.loadingIndicator = Add<Image>("loading", r.transform).gameObject;
		// Activation runs Awake and Start on the controller with every field above already filled.
		root.SetActive(true);
		return m;
	}

	/// <summary>The box the menu opened last (message, shop or options), by its prefab's name.</summary>
	public static BaseBoxPanel OpenBox(string prefab) => GameObject.Find(prefab + "(Clone)")?.GetComponent<BaseBoxPanel>();

	/// <summary>
	/// Sprite order follows these arrays, so a saved index i selects `Backgrounds[i]` or
	/// `Frames[i]`; for example, frame index 1 gives "frame2".
	/// </summary>
	public static readonly string[] Backgrounds = { "bg1", "bg2", "bg3" }, Frames = { "frame1", "frame2" };

	/// <summary>The wardrobe scene: the controller, its toggles and images, and the orange whose parts are dressed.</summary>
	public static GarderobController Wardrobe()
	{
		// The same order file feeds both the sprite holder below and the controller's
		// `itemsOrderTA`, so item names and their order match.
		TextAsset order = FirstScene.AssetFile("garderobItemsOrder.xml");
		GameObject holder = Host.NewPrefab("spritesHolderGarderob_SD");
		// Each <item> element becomes a Sprite that has only its name set. An item with no name
		// attribute gets a null name, because casting a missing XAttribute to string yields null.
		holder.AddComponent<HDTextureAndSpritesHolder>().sprites = XDocument.Parse(order.text).Descendants("item")
			.Select(i => new Sprite { name = (string)i.Attribute("name") }).ToArray();
		// The holder is registered before the controller exists, so it is already in place when
		// the wardrobe activates.
		Resources.Register("spritesHolderGarderob_SD", holder);

		GameObject root = new GameObject("Garderob");
		root.SetActive(false);
		GarderobController g = root.AddComponent<GarderobController>();
		g.darkPanelPrefab = DarkPanel();
		g.itemsOrderTA = order;
		// Each lambda ignores the new value and calls the controller's handler on every change.
		g.hatToggle = Tgl("hat", root.transform, on => g.UseHatHandler());
		g.glassesToggle = Tgl("glasses", root.transform, on => g.UseGlassesHandler());
		g.itemToggle = Tgl("body", root.transform, on => g.UseItemHandler());
		g.subjectToggle = Tgl("subject", root.transform, on => g.UseSubjectHandler());
		g.useInLevelToggle = Tgl("useInLevels", root.transform, on => g.UseInLevelsHandler());
		g.backgroundImg = Add<Image>("background", root.transform);
		g.frameImg = Add<Image>("frame", root.transform);
		g.backgroundSprites = Backgrounds.Select(n => new Sprite { name = n }).ToArray();
		g.frameSprites = Frames.Select(n => new Sprite { name = n }).ToArray();
		g.capHolder = Add<HDSpriteHolder>("capIcon", root.transform);
		g.bodyHolder = Add<HDSpriteHolder>("bodyIcon", root.transform);
		g.glassesHolder = Add<HDSpriteHolder>("glassesIcon", root.transform);
		g.subjectHolder = Add<HDSpriteHolder>("subjectIcon", root.transform);
		// Each icon holder gets an Image on its own object, so `img` and the holder share a
		// GameObject.
		foreach (HDSpriteHolder h in new[] { g.capHolder, g.bodyHolder, g.glassesHolder, g.subjectHolder })
			h.img = h.gameObject.AddComponent<Image>();

		JKAnimation orange = g.orange = Add<JKAnimation>("orange", root.transform);
		// There are two groups, one playing "first" and the other "first_subject"; the tests
		// expect `frameToReturn` to follow the subject toggle between them.
		orange.groupsFinalAnimations = new[] {
			new GroupsAnimations("regular", 55, new[] { new AnimationFinal("idle", 1, 0, new[] { new SysAnimation("first", 1) }) }),
			new GroupsAnimations("regular_subject", 55, new[] { new AnimationFinal("idle", 1, 0, new[] { new SysAnimation("first_subject", 1) }) }) };
		// This clip must be the orange's first child, because `Worn` reads `GetChild(0)`.
		Transform clip = Add<AnimationMovieClipController>("orange", orange.transform).transform;
		foreach (string part in new[] { "1000", "2000", "3000", "4000" })
		{
			SpriteRenderer sr = Add<SpriteRenderer>(part, clip);
			// Each part's sprite holder points at that part's own SpriteRenderer.
			sr.gameObject.AddComponent<HDSpriteHolder>().sr = sr;
		}
		root.SetActive(true);
		return g;
	}

	/// <summary>The sprite the orange wears on a part (1000 cap, 2000 body, 3000 glasses, 4000 subject), null when hidden.</summary>
	public static string Worn(GarderobController g, string part)
	{
		// First throws InvalidOperationException when no part has that name, so only "1000" to
		// "4000" are valid.
		Transform p = g.orange.transform.GetChild(0).Cast<Transform>().First(t => t.name == part);
		// An inactive part counts as not worn, and an active part with no sprite also gives null.
		return p.gameObject.activeSelf ? p.GetComponent<SpriteRenderer>().sprite?.name : null;
	}
}
