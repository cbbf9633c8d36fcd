// The campaigns' story maps ("campaign_part1", "campaign_part2"), built by one builder: the map tiles and
// their marked path, the campaign's battles, the campaign squad, the story-map UI with its panels, the
// shop and the premium offer, and the scene components (image-effect sets, music, singletons, moved objects).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Register has to run before any scene load, because it hands EngineHost the builders it calls by
/// scene name. Each build also looks up prefabs by name through SceneKit.Prefab, such as Warriors,
/// PlatformController and the item prefabs, so those must already be registered when a map loads.
/// </summary>
public static class StoryMapScene
{
	// The map: tiles at x -3..4, y -1..1; the path runs along y = 0 with a lower trail at y = -1, x -2..0.
	// The squad starts at its west end; the campaign's battles stand on the path.
	static readonly Dictionary<string, string[]> CampaignBattles = new Dictionary<string, string[]>
	{
		{ "campaign_part1", new[] { "battle_1", "battle_2" } },
		{ "campaign_part2", new[] { "battle_3" } },
	};
	/// <summary>
	/// Holds the x position of each battle on the path, indexed by the battle's place in its
	/// campaign's list. No list in CampaignBattles may be longer than this array: campaign_part1
	/// puts battle_1 at x 0 and battle_2 at x 4, and campaign_part2 puts battle_3 at x 0.
	/// </summary>
	static readonly int[] BattleX = { 0, 4 };

	public static void Register()
	{
		// The loading-screen prefab is registered once here and shared by both maps, whose
		// spawners look it up by name.
		LoadingScreenPrefab();
		foreach (string map in CampaignBattles.Keys)
		{
			// Each registered builder captures its own map name, so loading "campaign_part2"
			// builds that map's battles and effects.
			string name = map;
			EngineHost.RegisterScene(name, () => Build(name));
		}
	}

	// The scenes' loading screen, spawned once per scene under its canvas.
	static void LoadingScreenPrefab()
	{
		GameObject root = SceneKit.NewPrefab("LoadingScreenUI");
		// The root fills its parent. The Content under it starts inactive, and the Fade image
		// inside Content is stretched the same way.
		Stretch(root.AddComponent<RectTransform>());
		var loading = root.AddComponent<ELVONEXLoadingScreenUI>();
		loading.Content = SceneKit.Child(root, "Content", false);
		loading.FadeImage = SceneKit.Image(loading.Content, "Fade");
		Stretch(loading.FadeImage.rectTransform);
	}

	static void Build(string map)
	{
		// Common must come first. It creates the MainCamera-tagged camera that PostProcess finds
		// through Camera.main, and the canvas that UI fills.
		GameObject canvas = SceneKit.Common();
		// Only registered map names reach this point, so the lookup always finds its key.
		string[] battles = CampaignBattles[map];

		// Persistent platform services (store and ads): the prefab is spawned unless one already lives.
		var spawner = SceneKit.Add<ELVONEXSingletonObjectInstantiator>(null, "PlatformSpawner");
		spawner.ObjectPrefab = SceneKit.Prefab("PlatformController");
		spawner.RequiredType = "ELVONEXPlatformController";
		spawner.SetDontDestroyOnLoad = true;
		spawner.KillMeOnSuccess = true;

		GameObject worldObject = SceneKit.Child(null, "World");
		var storyMap = worldObject.AddComponent<ELVONEXStoryMapController>();
		var world = worldObject.AddComponent<ELVONEXWorldController>();
		// The world controller and the story map live on the same World object, and the world is
		// given a direct link to the story map.
		world.StoryMapController = storyMap;
		worldObject.AddComponent<ELVONEXHumanArmyController>().Player = ELVONEX_PLAYER.PLAYER1;

		// Builds 8 by 3, so 24 tiles. All 8 tiles on y = 0 get a Path child, plus three tiles on y
		// = -1 (x -2, -1, 0), for 11 path tiles in all. For example, tile (-1,-1) gets a path and
		// tile (1,-1) does not.
		for (int x = -3; x <= 4; x++)
		{
			for (int y = -1; y <= 1; y++)
			{
				GameObject tileObject = SceneKit.Child(worldObject, "Tile " + x + "," + y);
				tileObject.transform.position = new Vector3(x, y, 0);
				var tile = tileObject.AddComponent<ELVONEXTileController>();
				if (y == 0 || (y == -1 && x >= -2 && x <= 0))
					tile.StoryMapPathController = SceneKit.Child(tileObject, "Path");
			}
		}
		for (int i = 0; i < battles.Length; i++)
		{
			// Each battle's object name and its BattleNameID are both the battle's id, and it is
			// registered with the story map in list order.
			var battle = SceneKit.Add<ELVONEXStoryMapBattleController>(worldObject, battles[i]);
			battle.BattleNameID = battles[i];
			battle.transform.position = new Vector3(BattleX[i], 0, 0);
			storyMap.AllStoryMapBattles.Add(battle);
		}

		// The Warriors prefab must carry an ELVONEXSquadController, or the next line fails on a
		// null squad. Spawning at (-3,0) puts the squad on the path's west tile, and the
		// reparenting that follows keeps this world position.
		var squad = Object.Instantiate(SceneKit.Prefab("Warriors"), new Vector3(-3, 0, 0), Quaternion.identity).GetComponent<ELVONEXSquadController>();
		squad.name = "CampaignSquad";
		squad.transform.SetParent(worldObject.transform);
		squad.Player = ELVONEX_PLAYER.PLAYER1;
		squad.StartPeopleCount = 3;
		storyMap.CurrentSquad = squad;

		var butterfly = SceneKit.Child(worldObject, "Butterfly");
		butterfly.AddComponent<SpriteRenderer>().sprite = SceneKit.Blank("butterfly");
		// The butterfly circles around a point half a unit above the first battle, at (0, 0.5).
		butterfly.AddComponent<ELVONEXCircularAnimation>().CenterPosition = new Vector3(BattleX[0], 0.5f, 0);

		// campaign_part1 opens in the rain set and every other map in sunny_day. These names must
		// match the NameIDs added in PostProcess.
		PostProcess(map == "campaign_part1" ? "rain" : "sunny_day");
		Music();
		Shop();
		UI(canvas);

		// The end of the game: the last campaign's map opens on the epilogue once.
		if (map == "campaign_part2")
		{
			GameObject epilogue = SceneKit.Child(null, "Epilogue");
			var stuff = epilogue.AddComponent<ELVONEXStuffToShow>();
			stuff.ShowOnlyOnce = true;
			epilogue.AddComponent<ELVONEXConditionBase>();
			SceneKit.Add<ELVONEXShowEpilogueScreen>(epilogue, "ShowEpilogue").gameObject.SetActive(false);
		}
	}

	// Image-effect sets: the effects sit on the camera, the set objects in the scene.
	static void PostProcess(string setID)
	{
		// This needs the camera made by Common. Each set adds its own PostEffectsBase to that
		// camera, so the camera ends up with two of them.
		GameObject camera = Camera.main.gameObject;
		GameObject root = SceneKit.Child(null, "PostProcess");
		var switcher = root.AddComponent<ELVONEXPostProcessSwitcher>();
		switcher.CurrrentPostProcessSetID = setID;

		GameObject rain = SceneKit.Child(root, "Rain");
		// The rain ambience sits under Rain, which is the object the rain set shows. That ties the
		// sound's presence to that set.
		SceneKit.Add<AudioSource>(rain, "RainAmbient").volume = 0.6f;
		switcher.PostProcessSets.Add(new ELVONEXPostProcessSwitcher.PostProcessSet
		{
			NameID = "sunny_day",
			PostEffects = { camera.AddComponent<PostEffectsBase>() },
			ObjectsToShow = { SceneKit.Child(root, "SunRays") }
		});
		switcher.PostProcessSets.Add(new ELVONEXPostProcessSwitcher.PostProcessSet
		{
			NameID = "rain",
			PostEffects = { camera.AddComponent<PostEffectsBase>() },
			ObjectsToShow = { rain }
		});
	}

	static void Music()
	{
		var player = SceneKit.Add<ELVONEXSoundPlayer>(null, "Music");
		player.PlayOnEnable = "storymap_music";
		// The placeholder clip is one second long: 44100 samples at 44100 Hz, on one channel.
		player.SoundsLists.Add(new ELVONEXSoundPlayer.SoundsListData
		{
			Type = "storymap_music",
			Loop = true,
			SoundGroup = "music",
			SoundsList = new[] { AudioClip.Create("storymap_theme", 44100, 1, 44100, false) }
		});
	}

	// The catalogue: categories with their items; each item's ObjectPrefab is the battle's item prefab.
	static readonly string[][] Catalogue =
	{
		new[] { "support", "tent", "booze", "smokescreen" },
		new[] { "traps", "landmine", "portal" },
	};
	/// <summary>
	/// Every item id in Catalogue needs an entry here, or Shop fails at the price lookup.
	/// </summary>
	static readonly Dictionary<string, int> Prices = new Dictionary<string, int> { { "tent", 10 }, { "booze", 5 }, { "smokescreen", 8 }, { "landmine", 30 }, { "portal", 15 } };

	static void Shop()
	{
		GameObject shop = SceneKit.Child(null, "ShopController");
		shop.AddComponent<ELVONEXShopController>();
		foreach (string[] category in Catalogue)
		{
			// The first entry of each catalogue row names the category and the rest are its items.
			// For example, "support" gives NameID "support_category" and Name
			// "Shop/support_category".
			var c = SceneKit.Add<ELVONEXShopCategory>(shop, category[0]);
			c.NameID = category[0] + "_category";
			c.Name = "Shop/" + c.NameID;
			c.Description = "Shop/" + c.NameID + "_description";
			c.IconSmall = c.IconBig = c.ChoiceBoxCategoryButtonIcon = SceneKit.Blank(category[0]);
			for (int i = 1; i < category.Length; i++)
			{
				string id = category[i];
				var item = SceneKit.Add<ELVONEXShopItem>(c.gameObject, id);
				item.NameID = id;
				// The item's prefab is looked up under its capitalised id, so "landmine" looks for
				// "Landmine". An unregistered name leaves ObjectPrefab null.
				item.ObjectPrefab = SceneKit.Prefab(char.ToUpper(id[0]) + id.Substring(1));
				item.Name = "Shop/" + id + "_name";
				item.Description = "Shop/" + id + "_description+Shop/item_kept";
				item.Price = Prices[id];
				item.IconSmall = item.IconBig = item.IconBigGeneria = SceneKit.Blank(id);
			}
		}
	}

	static void UI(GameObject canvas)
	{
		var ui = canvas.AddComponent<ELVONEXStoryMapUI>();

		// The game panel holds no picture of its own, so the map under it takes the clicks.
		ui.GamePanel = Panel(canvas, "GamePanel", true, false);
		// The top-row buttons sit on y 300 at x -560, -440 and -320, with Almanac at -80 and the
		// tent shortcut at -200.
		ui.PauseButton = At(SceneKit.Button(ui.GamePanel, "Pause", "||"), -560, 300);
		ui.ShopButton = At(SceneKit.Button(ui.GamePanel, "Shop", "Shop"), -440, 300);
		Button premiumButton = At(SceneKit.Button(ui.GamePanel, "Premium", "Premium"), -320, 300);
		premiumButton.gameObject.AddComponent<ELVONEXToggleByAccountStatus>().ShowOnAccountStatus = ELVONEXGameStateController.AccountStatuses.FREE;
		// The badge shares the Premium button's spot, and each carries a toggle for a different
		// account status.
		GameObject badge = At(SceneKit.Label(ui.GamePanel, "PremiumBadge", "Premium account"), -320, 300).gameObject;
		badge.AddComponent<ELVONEXToggleByAccountStatus>().ShowOnAccountStatus = ELVONEXGameStateController.AccountStatuses.PREMIUM;

		ui.PausePanel = Panel(canvas, "PausePanel", false, true);
		ui.PP_ResumeButton = SceneKit.Button(ui.PausePanel, "Resume", "Resume");
		ui.PP_MainMenuButton = At(SceneKit.Button(ui.PausePanel, "MainMenu", "Main menu"), 0, -120);
		Button soundButton = At(SceneKit.Button(ui.PausePanel, "Sound"), 0, 120);
		soundButton.GetComponent<Image>().sprite = SceneKit.Blank("sound_on");
		var swap = soundButton.gameObject.AddComponent<ELVONEXSwapImageSprite>();
		swap.NewSprite = SceneKit.Blank("sound_off");
		soundButton.onClick.AddListener(() => { swap.SwapSprite(); swap.SetNewSprite(swap.OldSprite); });

		ui.BattlePanel = Panel(canvas, "BattlePanel", false, true);
		ui.BP_BattleNameText = SceneKit.Label(ui.BattlePanel, "BattleName");
		// The respect notice starts hidden inside the battle panel.
		ui.NotEnoughRespect = SceneKit.Child(ui.BattlePanel, "NotEnoughRespect", false);
		// Let's fight is stored as its GameObject rather than as its Button.
		ui.BP_LetsFightButton = At(SceneKit.Button(ui.BattlePanel, "LetsFight", "Let's fight!"), 0, -120).gameObject;
		ui.BP_CloseButton = At(SceneKit.Button(ui.BattlePanel, "Close", "X"), 560, 300);

		ui.ShopPanel = Panel(canvas, "ShopPanel", false, true);
		ui.CloseShopButton = At(SceneKit.Button(ui.ShopPanel, "Close", "X"), 560, 300);
		ShopUI(ui.ShopPanel);

		// The almanac: its pages in a scroll view, opened at the first by the game panel's button.
		ui.AlmanachButton = At(SceneKit.Button(ui.GamePanel, "Almanach", "Almanac"), -80, 300);
		// The almanac component lives on the canvas next to ELVONEXStoryMapUI and has its own
		// panel and close button.
		var almanach = canvas.AddComponent<ELVONEXAlmanachUI>();
		almanach.AlmanachPanel = Panel(canvas, "AlmanachPanel", false, true);
		almanach.ContentScrollView = SceneKit.Add<ScrollRect>(almanach.AlmanachPanel, "Content");
		almanach.Pages.Add(SceneKit.Label(almanach.ContentScrollView.gameObject, "squads", "Warriors seize tiles in close combat; archers shoot the enemies in their range.").gameObject);
		almanach.Pages.Add(SceneKit.Label(almanach.ContentScrollView.gameObject, "items", "Portals carry squads, tents heal them, smokescreens hide them, landmines blow up.").gameObject);
		almanach.CloseButton = At(SceneKit.Button(almanach.AlmanachPanel, "Close", "X"), 560, 300);

		ui.EpilogueScreen = FullScreenButton(canvas, "EpilogueScreen");
		SceneKit.Label(ui.EpilogueScreen, "Text", "The war is won. The tribes feast for a week.");
		ui.CredtitsScreen = FullScreenButton(canvas, "CreditsScreen");
		SceneKit.Label(ui.CredtitsScreen, "Text", "Credits");
		// This hidden full-screen button is placed after the panels, and its clicks go to
		// OnInStoryMapPanelClick.
		ui.UILockingObject = FullScreenButton(canvas, "UILockingObject");
		ui.UILockingObject.GetComponent<Button>().onClick.AddListener(ui.OnInStoryMapPanelClick);
		ui.PadCursor = SceneKit.Image(canvas, "PadCursor").gameObject;
		ui.PadCursor.SetActive(false);

		GameObject premiumSummary = Premium(canvas);
		// The Premium button does nothing more than show the summary panel built just above.
		premiumButton.onClick.AddListener(() => premiumSummary.SetActive(true));

		// The spawner sits on the canvas and takes the LoadingScreenUI prefab registered in
		// Register.
		var loading = SceneKit.Add<ELVONEXInGameUIInstantiator>(canvas, "LoadingScreenSpawner");
		loading.ObjectPrefab = SceneKit.Prefab("LoadingScreenUI");
		loading.RequiredType = "ELVONEXLoadingScreenUI";
		loading.SetSameParent = true;

		// A shortcut to the shop's tent, kept outside the UI and moved onto the game panel.
		GameObject extras = SceneKit.Child(null, "GamePanelExtras");
		// The shortcut is named "tent", after the item id, just as the shop's item buttons are
		// named after their ids.
		Button shortcut = At(SceneKit.Button(extras, "tent", "Tent offer"), -200, 300);
		shortcut.onClick.AddListener(shortcut.gameObject.AddComponent<ELVONEXShopButton>().OnClick);
		var mover = extras.AddComponent<ELVONEXChangeObjectsParent>();
		// The mover carries the extras under the game panel, found through this path.
		mover.TargetParentPath = "Canvas(!ELVONEXStoryMapUI)/GamePanel";
		mover.KillMeOnSuccess = true;
	}

	static void ShopUI(GameObject panel)
	{
		var shopUI = panel.AddComponent<ELVONEXShopUI>();
		shopUI.BeerText = At(SceneKit.Label(panel, "Beer"), -560, 300);

		// Category tabs: the swapper shows the page of the clicked tab.
		var pages = SceneKit.Add<CYEUISwapper>(panel, "Pages");
		var pageList = new List<GameObject>();
		// Tabs step by 160: support at x -400 and traps at x -240.
		float tabX = -400;
		foreach (string[] category in Catalogue)
		{
			GameObject page = SceneKit.Child(pages.gameObject, category[0] + "_page", pageList.Count == 0);
			pageList.Add(page);
			// The tab's listener captures its own page name, so each tab opens its own page.
			string pageName = page.name;
			Button tab = Localized(SceneKit.Button(panel, category[0] + "_tab", category[0]), "Shop/" + category[0] + "_category");
			At(tab, tabX, 200).onClick.AddListener(() => pages.SetActivePanel(pageName));
			tabX += 160;
			for (int i = 1; i < category.Length; i++)
			{
				// Items also step by 160 from x -400. For support, tent sits at -400, booze at
				// -240 and smokescreen at -80.
				Button b = At(Localized(SceneKit.Button(page, category[i], category[i]), "Shop/" + category[i] + "_name"), -400 + 160 * (i - 1), 80);
				b.onClick.AddListener(b.gameObject.AddComponent<ELVONEXShopButton>().OnClick);
			}
		}
		// Panels must be set before SetActivePanel is called, since the swapper can only switch
		// among the pages it has been given.
		pages.Panels = pageList.ToArray();
		pages.SetActivePanel(pageList[0].name);

		// The buying panel and its fields start hidden under the shop panel.
		shopUI.BuyingPanel = SceneKit.Child(panel, "BuyingPanel", false);
		shopUI.ItemNameText = At(SceneKit.Label(shopUI.BuyingPanel, "Name"), 200, 80);
		shopUI.ItemDescriptionText = At(SceneKit.Label(shopUI.BuyingPanel, "Description"), 200, 20);
		shopUI.ItemPriceText = At(SceneKit.Label(shopUI.BuyingPanel, "Price"), 200, -40);
		shopUI.ItemQuantityText = At(SceneKit.Label(shopUI.BuyingPanel, "Owned"), 200, -100);
		shopUI.ItemIcon = At(SceneKit.Image(shopUI.BuyingPanel, "Icon"), 400, 80);
		shopUI.BuyingPanelBuyButton = At(SceneKit.Button(shopUI.BuyingPanel, "Buy", "Buy"), 200, -180);
	}

	// The premium offer: pages turned by Next; Buy and Restore go to the store.
	static GameObject Premium(GameObject canvas)
	{
		// The summary panel starts hidden and blocks clicks. Both pages start inactive and are
		// added in order.
		GameObject root = Panel(canvas, "PremiumSummary", false, true);
		var premium = root.AddComponent<ELVONEXPremiumSummaryMessage>();
		for (int i = 1; i <= 2; i++)
		{
			GameObject page = SceneKit.Child(root, "Page" + i, false);
			SceneKit.Label(page, "Text").gameObject.AddComponent<I2.Loc.Localize>().Term = "Premium/page_" + i;
			premium.Pages.Add(page);
		}
		premium.BuyButton = At(SceneKit.Button(root, "Buy", "Buy"), -160, -200);
		premium.BuyButton.onClick.AddListener(premium.OnBuyButtonClick);
		premium.RestoreButton = At(SceneKit.Button(root, "Restore", "Restore"), 0, -200);
		premium.RestoreButton.onClick.AddListener(premium.OnRestoreButtonClick);
		premium.RestoreButtonSeparator = SceneKit.Child(root, "RestoreSeparator");
		premium.NextPageButton = At(SceneKit.Button(root, "Next", ">"), 160, -200);
		premium.NextPageButton.onClick.AddListener(premium.ShowNextPage);
		premium.NoButton = At(SceneKit.Button(root, "No", "No, thanks"), 560, 300);
		// No, thanks only hides the summary panel again.
		premium.NoButton.onClick.AddListener(() => root.SetActive(false));
		return root;
	}

	static Button Localized(Button b, string term)
	{
		// The button must have a "Text" child, which SceneKit.Button creates only when it is given
		// a label. Without one, Find returns null and this line throws.
		b.transform.Find("Text").gameObject.AddComponent<I2.Loc.Localize>().Term = term;
		return b;
	}

	static GameObject Panel(GameObject parent, string name, bool active, bool blocking)
	{
		GameObject go = SceneKit.Child(parent, name, active);
		Stretch(go.AddComponent<RectTransform>());
		// Blocking panels get an Image, which catches clicks so they do not pass through to the
		// map below.
		if (blocking)
			go.AddComponent<Image>();
		return go;
	}

	static GameObject FullScreenButton(GameObject parent, string name)
	{
		// The full-screen button is made without a label, stretched over its parent and hidden.
		Button b = SceneKit.Button(parent, name);
		Stretch(b.GetComponent<RectTransform>());
		b.gameObject.SetActive(false);
		return b.gameObject;
	}

	static void Stretch(RectTransform rt)
	{
		// With anchors at 0 and 1 and a zero size delta, the rect covers its parent exactly.
		rt.anchorMin = Vector2.zero;
		rt.anchorMax = Vector2.one;
		rt.sizeDelta = Vector2.zero;
	}

	static T At<T>(T c, float x, float y) where T : Component
	{
		// The component's object must have a RectTransform. The position is an offset from the
		// rect's anchors, so (560, 300) sits up and to the right of them.
		c.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
		return c;
	}
}
