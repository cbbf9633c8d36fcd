// The battle scenes, one builder: the board (tiles, owners, setup slots, the enemy's standing army),
// the world with its sides, the camera, the shop, the battle HUD with the item bars and the setup
// phase with its UI, the dialogue panel, hints and the level's free items.
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Registers one builder for each of the four battle scenes and, when a scene loads, assembles it
/// in code. It creates the camera, the world with army controllers for each side, the tile grid,
/// setup slots and pre-placed squads, then the HUD, setup-phase UI, hints, tutorial, loading
/// spawner, dialogue and pad hints. Nearly every difference between scenes comes from the scene
/// name, which sets the board size, altered tiles, enemy slots and squads, each bar's items and
/// what each side may place. Build runs top to bottom, and several steps read objects made earlier,
/// such as the world's containers, the HUD panels and the item bars. The helpers at the end
/// position UI objects and need a RectTransform on each.
/// </summary>
public static class BattleScene
{
	public static void Register()
	{
		foreach (string name in new[] { "battle_1", "battle_2", "battle_3", "multi_battle" })
		{
			// Each registered lambda captures this copy, so each builder is called with its own
			// scene name.
			string scene = name;
			EngineHost.RegisterScene(scene, () => Build(scene));
		}
	}

	static void Build(string scene)
	{
		// versusHuman can only be true in multi_battle; the local multiplayer state is read once,
		// when the scene is built.
		bool multi = scene == "multi_battle";
		bool versusHuman = multi && ELVONEXGameStateController.LocalMultiplayerState == ELVONEXGameStateController.LocalMultiplayerStates.VersusHuman;
		// battle_1 is 6 by 3 tiles, battle_2 is 7 by 3, and battle_3 and multi_battle are 8 by 4;
		// tiles sit one unit apart, starting at the origin.
		int width = scene == "battle_1" ? 6 : scene == "battle_2" ? 7 : 8;
		int height = width == 8 ? 4 : 3;

		GameObject canvas = SceneKit.Common();
		GameObject cam = GameObject.Find("Main Camera");
		// Centres the camera on the grid: for battle_1 (6 by 3) it sits at (2.5, 1), halfway
		// between the outer tile centres.
		cam.transform.position = new Vector3((width - 1) * 0.5f, (height - 1) * 0.5f, -10);
		var camera = cam.AddComponent<ELVONEXCameraController>();
		camera.DarkeningSprite = SceneKit.Add<SpriteRenderer>(cam, "Darkening");

		var worldObject = new GameObject("World");
		var world = worldObject.AddComponent<ELVONEXWorldController>();
		world.MainCamera = camera;
		world.BuildingsContainerObject = SceneKit.Child(worldObject, "Buildings");
		world.SquadsContainerObject = SceneKit.Child(worldObject, "Squads");
		// Player 1 always gets a human controller. Player 2 gets a human controller in local
		// versus-human play and a network controller online, and it gets the AI controller in
		// every scene alongside either of these.
		worldObject.AddComponent<ELVONEXHumanArmyController>().Player = ELVONEX_PLAYER.PLAYER1;
		if (versusHuman)
			worldObject.AddComponent<ELVONEXHumanArmyController>().Player = ELVONEX_PLAYER.PLAYER2;
		if (multi && !PhotonNetwork.offlineMode)
			worldObject.AddComponent<ELVONEXNetArmyController>().Player = ELVONEX_PLAYER.PLAYER2;
		worldObject.AddComponent<CYEAIArmyController>().Player = ELVONEX_PLAYER.PLAYER2;
		// The clone is renamed so it is called Shop rather than Unity's Shop(Clone).
		Object.Instantiate(SceneKit.Prefab("Shop")).name = "Shop";
		new GameObject("Mission").AddComponent<ELVONEXMissionController>();

		GameObject tiles = SceneKit.Child(worldObject, "Tiles");
		for (int x = 0; x < width; x++)
		{
			for (int y = 0; y < height; y++)
			{
				var tile = SceneKit.Add<ELVONEXTileController>(tiles, "Tile " + x + "," + y);
				tile.transform.position = new Vector3(x, y, 0);
				SceneKit.Add<SpriteRenderer>(tile.gameObject, "Ground").sprite = SceneKit.Blank("ground");
				// The two leftmost columns belong to Player 1, the two rightmost to Player 2, and
				// the columns between start unowned; in battle_1 that is columns 0-1, 2-3 and 4-5.
				tile.Player = x < 2 ? ELVONEX_PLAYER.PLAYER1 : x >= width - 2 ? ELVONEX_PLAYER.PLAYER2 : ELVONEX_PLAYER.NONE;
			}
		}
		// These lookups rely on the tile names and the World/Tiles hierarchy built above; if a
		// name changes, Find returns null and GetComponent throws. battle_2 blocks one middle
		// tile, and battle_3 halves the movement speed on another.
		if (scene == "battle_2")
			GameObject.Find("World/Tiles/Tile 3,1").GetComponent<ELVONEXTileController>().Enterable = false;
		if (scene == "battle_3")
			GameObject.Find("World/Tiles/Tile 4,1").GetComponent<ELVONEXTileController>().MovementSpeedMultiplier = 0.5f;

		GameObject slots = SceneKit.Child(worldObject, "Slots");
		// Player 1's three slots sit in columns 0 and 1 on every board; the enemy side mirrors
		// them from the right edge.
		int top = height - 1, right = width - 1;
		Slot(slots, 0, 1, null);
		Slot(slots, 1, 0, null);
		Slot(slots, 1, top, null);
		// battle_1 has no enemy slots, only one pre-placed squad of four warriors at (4, 1).
		if (scene == "battle_1")
			Squad(world, "Warriors", right - 1, 1, ELVONEX_PLAYER.PLAYER2, 4);
		else
		{
			// Each enemy slot gets its own copy of this AI setup inside Slot, so a change to one
			// slot's entry leaves the others alone.
			var ai = new ELVONEXSetupSlotController.AISetup { ItemID = "warriors", MinQuantity = 5, MaxQuantity = 10 };
			// battle_3 leaves out the (right, 1) slot because its barracks is placed on that tile
			// just below. In battle_2 the enemy slots are (6, 1), (5, 0) and (5, 2).
			if (scene != "battle_3")
				Slot(slots, right, 1, ai);
			Slot(slots, right - 1, 0, ai);
			Slot(slots, right - 1, top, ai);
		}
		if (scene == "battle_3")
			Object.Instantiate(SceneKit.Prefab("Barracks"), new Vector3(right, 1, 0), Quaternion.identity).transform.SetParent(world.BuildingsContainerObject.transform);
		// The dragon boss on the enemy side of battle_3.
		if (scene == "battle_3")
			Squad(world, "Dragon", right, 2, ELVONEX_PLAYER.PLAYER2, 60);
		// Multiplayer starts each side with ten warriors, at (1, 2) and (6, 1) on the 8 by 4
		// board, on top of the enemy slots that multi_battle also gets.
		if (multi)
		{
			Squad(world, "Warriors", 1, 2, ELVONEX_PLAYER.PLAYER1, 10);
			Squad(world, "Warriors", right - 1, 1, ELVONEX_PLAYER.PLAYER2, 10);
		}

		var hud = Panel(canvas, "HUD", 0, 0);
		((RectTransform)hud.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
		var ui = hud.AddComponent<ELVONEXIngameUI>();
		ui.GamePanel = Panel(hud, "GamePanel", 0, 0);
		ui.PauseButton = Button(ui.GamePanel, "PauseButton", "Pause", -580, 320);
		ui.ExitButton = Button(ui.GamePanel, "ExitButton", "Exit", -470, 320);
		ui.FasterButton = Button(ui.GamePanel, "FasterButton", "Faster", -360, 320);
		// The pause panel, the preparation splash and both result splashes are created inactive;
		// the game panel, challenges bar and setup panel start active.
		ui.PausePanel = Panel(hud, "PausePanel", 0, 0, false);
		ui.PP_PauseOnly = Panel(ui.PausePanel, "PauseOnly", 0, 0);
		ui.PP_PauseAfterGoalWonOnly = Panel(ui.PausePanel, "PauseAfterGoalWon", 0, 0);
		ui.PP_ResumeButton = Button(ui.PausePanel, "Resume", "Resume", -60, 0).GetComponent<Button>();
		ui.PP_LeaveButton = Button(ui.PausePanel, "Leave", "Leave", 60, 0).GetComponent<Button>();
		ui.ChallengesBar = Panel(hud, "ChallengesBar", 0, 250);
		ui.PrepareSplash = Panel(hud, "PrepareSplash", 0, 0, false);
		ui.PrepareSplashButton = Button(ui.PrepareSplash, "PrepareSplashButton", "Prepare your army!", 0, 0).GetComponent<Button>();
		ui.PrepareSplashForPlayer1 = SceneKit.Label(ui.PrepareSplash, "Player1", "Player 1").gameObject;
		ui.PrepareSplashForPlayer2 = SceneKit.Label(ui.PrepareSplash, "Player2", "Player 2").gameObject;
		ui.SuccessSplash = Panel(hud, "SuccessSplash", 0, 0, false);
		SceneKit.Label(ui.SuccessSplash, "Text", "Victory!");
		ui.SuccessSplashCloseButton = Button(ui.SuccessSplash, "Close", "Continue", 0, -100).GetComponent<Button>();
		ui.FailureSplash = Panel(hud, "FailureSplash", 0, 0, false);
		SceneKit.Label(ui.FailureSplash, "Text", "Defeat");
		ui.FailureSplashCloseButton = Button(ui.FailureSplash, "Close", "Continue", 0, -100).GetComponent<Button>();
		// Rematch buttons are built only in online multiplayer; in every other case these fields
		// are not assigned here.
		if (multi && !PhotonNetwork.offlineMode)
		{
			ui.SuccessSplashRematchButton = Button(ui.SuccessSplash, "Rematch", "Rematch", 0, -160).GetComponent<Button>();
			ui.FailureSplashRematchButton = Button(ui.FailureSplash, "Rematch", "Rematch", 0, -160).GetComponent<Button>();
		}
		ui.P1PadCursor = PadCursor(hud, "P1PadCursor");
		ui.P2PadCursor = PadCursor(hud, "P2PadCursor");
		// The bars sit at x -250 and 250 near the top of the game panel. Player 2's bar is built
		// in every scene but gets items and buttons only in multi_battle.
		ui.ItemsControllerForPlayer1 = Bar(ui.GamePanel, "ItemsP1", ELVONEX_PLAYER.PLAYER1, -250);
		ui.ItemsControllerForPlayer2 = Bar(ui.GamePanel, "ItemsP2", ELVONEX_PLAYER.PLAYER2, 250);
		// battle_1 offers Portal, Booze, Smokescreen and Tent; multi_battle offers Portal,
		// Smokescreen and Landmine; battle_2 and battle_3 offer Portal, Smokescreen, Tent and
		// Landmine.
		Items(ui.ItemsControllerForPlayer1, scene == "battle_1" ? new[] { "Portal", "Booze", "Smokescreen", "Tent" } : multi ? new[] { "Portal", "Smokescreen", "Landmine" } : new[] { "Portal", "Smokescreen", "Tent", "Landmine" });
		if (multi)
			Items(ui.ItemsControllerForPlayer2, new[] { "Portal", "Smokescreen", "Landmine" });
		// SetupPhase reads this panel from ui, so it must be assigned before that call.
		ui.SetupPhasePanel = Panel(hud, "SetupPhasePanel", 0, 0);

		var setup = SetupPhase(ui);
		// Player 1 always gets warriors, archers and a barracks. Player 2 is stocked only outside
		// battle_1, and gets archers and the barracks only in multi_battle, so in battle_2 and
		// battle_3 it has just the 20 warriors.
		Stock(setup.InventoryForPlayer1, true);
		if (scene != "battle_1")
			Stock(setup.InventoryForPlayer2, multi);
		// battle_3 offers the tower and the dummy in its setup phase.
		if (scene == "battle_3")
		{
			setup.InventoryForPlayer1.FreeItems.Add(new ELVONEXMainSetupPhaseController.ELVONEXSetupPhaseFreeItemData { NameID = "tower", QuantityToAdd = 1 });
			setup.InventoryForPlayer1.FreeItems.Add(new ELVONEXMainSetupPhaseController.ELVONEXSetupPhaseFreeItemData { NameID = "dummy", QuantityToAdd = 1 });
		}

		// Needs the bars created above; each bar gets MaxItemsInBar buttons.
		Buttons(ui.ItemsControllerForPlayer1);
		if (multi)
			Buttons(ui.ItemsControllerForPlayer2);

		// This hint starts active in every battle; the tutorial hints below are created inactive
		// inside their panels.
		Hint(hud, "HintBox", "Drag a squad to a tile to send it there.", -400, true);
		if (scene == "battle_1")
		{
			var giver = new GameObject("FreeItems").AddComponent<ELVONEXFreeItemsGiver>();
			giver.ForPlayer = ELVONEX_PLAYER.PLAYER1;
			// One Booze is given to Player 1, with an exclamation mark, and only while the battle
			// is not yet won.
			giver.OnlyIfBattleIsStillNotWon = true;
			giver.PrefabExclamationMarkToAssign = SceneKit.Prefab("ExclamationMark");
			giver.FreeItemsToGive.Add(new ELVONEXFreeItemInfoData { ItemPrefab = SceneKit.Prefab("Booze"), QuantityToAdd = 1 });

			// Each tutorial step pairs a StuffToShow and a condition with a hint; this first panel
			// is created active and the second one inactive.
			var tutorial = Panel(hud, "tutorial_first_battle", 0, 0);
			var stuff = tutorial.AddComponent<ELVONEXStuffToShow>();
			stuff.ShowOnlyOnce = true;
			tutorial.AddComponent<ELVONEXConditionBase>();
			Hint(tutorial, "TutorialHint", "Tutorial: drag a squad onto an enemy tile to seize it.", 400, false);

			// The tutorial's second message, queued once the first is shown and activated once it is closed.
			var second = Panel(hud, "tutorial_first_battle_items", 0, 0, false);
			stuff.NextStuffToShow = second.AddComponent<ELVONEXStuffToShow>();
			stuff.NextStuffToShow.ShowOnlyOnce = true;
			second.AddComponent<ELVONEXConditionBase>();
			Hint(second, "TutorialHint", "Tutorial: pick an item from the bar, then a tile to use it on.", 400, false);
		}

		// The loading screen is not built here. This spawner gets the LoadingScreenUI prefab, the
		// type name it requires and SetSameParent.
		var loading = SceneKit.Add<ELVONEXInGameUIInstantiator>(canvas, "LoadingScreenSpawner");
		loading.ObjectPrefab = SceneKit.Prefab("LoadingScreenUI");
		loading.RequiredType = "ELVONEXLoadingScreenUI";
		loading.SetSameParent = true;

		var dialogue = new GameObject("Dialogue").AddComponent<ELVONEXDialogueUI>();
		dialogue.transform.SetParent(canvas.transform, false);
		// The dialogue panel starts hidden at y -160. Its buttons run to the right at x 150, 260
		// and 370, and the unlabelled Panel button sits at the panel's origin.
		dialogue.DialoguePanel = Panel(dialogue.gameObject, "DialoguePanel", 0, -160, false);
		dialogue.DialogueText = SceneKit.Label(dialogue.DialoguePanel, "Text");
		dialogue.PanelButton = Button(dialogue.DialoguePanel, "Panel", null, 0, 0).GetComponent<Button>();
		dialogue.CloseButton = Button(dialogue.DialoguePanel, "Close", "Close", 150, 0).GetComponent<Button>();
		dialogue.SkipButton = Button(dialogue.DialoguePanel, "Skip", "Skip", 260, 0).GetComponent<Button>();
		dialogue.IUnderstandButton = Button(dialogue.DialoguePanel, "IUnderstand", "I understand", 370, 0).GetComponent<Button>();
		// Only battle_1 opens with dialogue pages, given as two keys.
		if (scene == "battle_1")
			dialogue.StartPages.AddRange(new[] { "Dialogue/battle_1_page_1", "Dialogue/battle_1_page_2" });

		// The item bars' pad button hints (the pad's D-pad left, down and right pick items 1-3), shown while a pad plays.
		var padObjects = new GameObject("ForGamePadObjects").AddComponent<ELVONEXForGamePadObjectsActivator>();
		// Pad hints are added for each bar that has buttons: always for Player 1, and for Player 2
		// only in multi_battle.
		padObjects.GamePadObjects.Add(PadHints(ui.ItemsControllerForPlayer1));
		if (multi)
			padObjects.GamePadObjects.Add(PadHints(ui.ItemsControllerForPlayer2));
	}

	// The setup controller on its own object (it switches its object off once the battle starts),
	// with the setup panel's ready button, description, slot container and choice box.
	static ELVONEXMainSetupPhaseController SetupPhase(ELVONEXIngameUI ui)
	{
		// Everything built here goes under the setup panel taken from ui, except the controller's
		// own root object.
		GameObject panel = ui.SetupPhasePanel;
		var setup = new GameObject("SetupPhase").AddComponent<ELVONEXMainSetupPhaseController>();
		setup.SetupPhasePanel = panel;
		setup.SetupPhaseDescription = SceneKit.Label(panel, "Description", "Place your army on your tiles, then press Ready.").gameObject;
		At(setup.SetupPhaseDescription, 0, 200);
		setup.SetupPhaseReadyButton = Button(panel, "ReadyButton", "Ready", 0, -320);
		setup.SetupPhaseReadyButtonUI = setup.SetupPhaseReadyButton.GetComponent<Button>();
		setup.SetupPhaseReadyButtonUI.onClick.AddListener(setup.OnReadyButtonClick);
		setup.SlotContainer = Panel(panel, "Slots", 0, 0);
		// Each container keeps an inactive template clone named after its prefab, and the
		// controller is handed that clone.
		setup.UI_SlotPrefab = Template(setup.SlotContainer, "SetupUISlot");

		GameObject box = setup.ChoiceBox = Panel(panel, "ChoiceBox", 0, 0);
		setup.CB_Header = SceneKit.Label(box, "Header");
		setup.CB_CategoryButtons = Panel(box, "Categories", 0, 60);
		setup.CB_CategoryButtonPrefab = Template(setup.CB_CategoryButtons, "CategoryButton");
		setup.SetupsInInventory = Panel(box, "SetupsInInventory", 0, 0);
		// The item boxes are arranged by the grid layout, so their positions are not set here.
		setup.SetupsInInventory.AddComponent<GridLayoutGroup>();
		setup.CB_ItemBoxPrefab = Template(setup.SetupsInInventory, "ItemBox");
		setup.CB_InfoBar = Panel(box, "InfoBar", 0, -60);
		setup.IB_ChoosenName = SceneKit.Label(setup.CB_InfoBar, "Name");
		setup.CB_AmountBar = Panel(box, "AmountBar", 0, -120);
		setup.AB_ChoosenNumber = SceneKit.Label(setup.CB_AmountBar, "Number");
		// Minus and plus sit 110 px on either side of the chosen number and call the controller's
		// decrease and increase handlers.
		setup.AB_MinusButton = Button(setup.CB_AmountBar, "Minus", "-", -110, 0).GetComponent<Button>();
		((Button)setup.AB_MinusButton).onClick.AddListener(setup.DecreaseOnClick);
		setup.AB_PlusButton = Button(setup.CB_AmountBar, "Plus", "+", 110, 0).GetComponent<Button>();
		((Button)setup.AB_PlusButton).onClick.AddListener(setup.IncreaseOnClick);
		return setup;
	}

	// What a side may place: squads and a building for its map slots.
	static void Stock(ELVONEXMainSetupPhaseController.ELVONEXSetupPhaseInventory inventory, bool all)
	{
		// Warriors (20) are always added; with all set to false the method returns before the
		// archers (10) and the single barracks.
		inventory.FreeItems.Add(new ELVONEXMainSetupPhaseController.ELVONEXSetupPhaseFreeItemData { NameID = "warriors", QuantityToAdd = 20 });
		if (!all)
			return;
		inventory.FreeItems.Add(new ELVONEXMainSetupPhaseController.ELVONEXSetupPhaseFreeItemData { NameID = "archers", QuantityToAdd = 10 });
		inventory.FreeItems.Add(new ELVONEXMainSetupPhaseController.ELVONEXSetupPhaseFreeItemData { NameID = "barracks", QuantityToAdd = 1 });
	}

	/// <summary>
	/// Places a SetupSlot clone at a tile position under Slots and names it by its coordinates. A
	/// null ai adds no AI entry; otherwise the slot gets a fresh copy of ai.
	/// </summary>
	static void Slot(GameObject parent, int x, int y, ELVONEXSetupSlotController.AISetup ai)
	{
		var slot = Object.Instantiate(SceneKit.Prefab("SetupSlot"), new Vector3(x, y, 0), Quaternion.identity);
		slot.name = "Slot " + x + "," + y;
		slot.transform.SetParent(parent.transform);
		if (ai != null)
			slot.GetComponent<ELVONEXSetupSlotController>().AISetups.Add(new ELVONEXSetupSlotController.AISetup { ItemID = ai.ItemID, MinQuantity = ai.MinQuantity, MaxQuantity = ai.MaxQuantity });
	}

	/// <summary>
	/// Clones the squad prefab onto the tile, moves it under the world's squad container, and sets
	/// its owner and starting head count.
	/// </summary>
	static void Squad(ELVONEXWorldController world, string prefab, int x, int y, ELVONEX_PLAYER player, int people)
	{
		var squad = Object.Instantiate(SceneKit.Prefab(prefab), new Vector3(x, y, 0), Quaternion.identity).GetComponent<ELVONEXSquadController>();
		squad.transform.SetParent(world.SquadsContainerObject.transform);
		squad.Player = player;
		squad.StartPeopleCount = people;
	}

	static ELVONEXItemsController Bar(GameObject parent, string name, ELVONEX_PLAYER player, float x)
	{
		// The bar sits at y 300 in its parent, and x picks the side.
		var bar = Panel(parent, name, x, 300).AddComponent<ELVONEXItemsController>();
		bar.OwnerPlayer = player;
		return bar;
	}

	// The battle's available items: each starts with up to its per-battle maximum.
	static void Items(ELVONEXItemsController bar, string[] prefabs)
	{
		// Each entry starts at the MaxQuantityToUsePerBattle of its prefab's item, for example two
		// portals, one smokescreen and two landmines.
		foreach (string prefab in prefabs)
		{
			GameObject item = SceneKit.Prefab(prefab);
			bar.AvailableItemsInBattle.Add(new ELVONEXAvailableItemInfoData { ItemPrefab = item, BeginQuantity = item.GetComponent<ELVONEXItem>().MaxQuantityToUsePerBattle });
		}
	}

	static void Buttons(ELVONEXItemsController bar)
	{
		// Buttons are spaced 110 px apart from x 0, so the third is at 220; SetParent with false
		// keeps the prefab's local layout instead of its world position.
		for (int i = 0; i < bar.MaxItemsInBar; i++)
		{
			var button = Object.Instantiate(SceneKit.Prefab("ItemButton"));
			button.name = "Item" + (i + 1);
			button.transform.SetParent(bar.transform, false);
			At(button, i * 110, 0);
		}
	}

	static GameObject PadHints(ELVONEXItemsController bar)
	{
		var hints = Panel(bar.gameObject, "PadHints", 0, -60);
		// The labels follow the buttons' 110 px spacing. The array has three entries, so this
		// expects MaxItemsInBar to be at most three.
		string[] buttons = { "D-pad left", "D-pad down", "D-pad right" };
		for (int i = 0; i < bar.MaxItemsInBar; i++)
			At(SceneKit.Label(hints, "PadHint" + (i + 1), buttons[i]).gameObject, i * 110, 0);
		return hints;
	}

	static void Hint(GameObject parent, string name, string text, float x, bool active)
	{
		var go = Panel(parent, name, x, -250, active);
		var hint = go.AddComponent<ELVONEXHintBox>();
		go.AddComponent<ELVONEXActivationAnimation>();
		hint.Content = SceneKit.Label(go, "Content", text).gameObject;
		hint.ContentActivationAnimation = hint.Content.AddComponent<ELVONEXActivationAnimation>();
		hint.IGetItButton = Button(go, "IGetIt", "I get it", 0, -60).GetComponent<Button>();
		hint.IGetItButton.onClick.AddListener(hint.HideBox);
	}

	static GameObject PadCursor(GameObject parent, string name)
	{
		var image = SceneKit.Image(parent, name);
		// With raycastTarget off, the cursor image does not catch clicks meant for the UI under
		// it; it starts hidden.
		image.raycastTarget = false;
		image.gameObject.SetActive(false);
		return image.gameObject;
	}

	// An inactive clone of a template prefab, kept in its container for the setup controller to copy.
	static GameObject Template(GameObject parent, string prefab)
	{
		// The clone is renamed to drop Unity's (Clone) suffix and deactivated, so the template
		// stays hidden in its container.
		var go = Object.Instantiate(SceneKit.Prefab(prefab));
		go.name = prefab;
		go.SetActive(false);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	static GameObject Panel(GameObject parent, string name, float x, float y, bool active = true)
	{
		// AddComponent<RectTransform> turns the plain Transform into a RectTransform, which At
		// needs for its cast.
		var go = SceneKit.Child(parent, name, active);
		go.AddComponent<RectTransform>();
		At(go, x, y);
		return go;
	}

	static GameObject Button(GameObject parent, string name, string text, float x, float y)
	{
		// Returns the GameObject rather than the Button, so callers that need the component call
		// GetComponent<Button>.
		var go = BattlePrefabs.Button(parent, name, text, null).gameObject;
		At(go, x, y);
		return go;
	}

	/// <summary>
	/// The cast throws if go has no RectTransform, so only UI objects may be passed.
	/// </summary>
	static void At(GameObject go, float x, float y)
	{
		((RectTransform)go.transform).anchoredPosition = new Vector2(x, y);
	}
}
