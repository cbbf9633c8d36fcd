// The prefabs of the battles: squad flag, building banner, squads and their person, a building, the
// items, the setup slot, the setup-phase UI templates, the item-bar button and the shop that names
// every unit, building and item by its NameID. Blank placeholder art.
using UnityEngine;
using UnityEngine.UI;

public static class BattlePrefabs
{
	public static void Register()
	{
		SquadFlag();
		BuildingBanner();

		var person = SceneKit.NewPrefab("Person");
		person.AddComponent<SpriteRenderer>().sprite = SceneKit.Blank("person");
		person.AddComponent<ELVONEXSquadPersonController>();

		Squad("Warriors", "warriors");
		var archers = Squad("Archers", "archers").AddComponent<ELVONEXSquadDistantAttacks>();
		archers.DistantAttacks = new[] { Range(1, 0), Range(2, 0), Range(1, 1), Range(1, -1), Range(2, 1), Range(2, -1) };
		// The archers' arrow: it flies on an arc to the target's people.
		var arrow = SceneKit.NewPrefab("Arrow").AddComponent<ELVONEXParabolicMove>();
		arrow.ArrowObject = Sprite(arrow.gameObject, "ArrowSprite").gameObject;
		archers.BulletPlayer1Prefab = archers.BulletPlayer2Prefab = arrow.gameObject;

		// The dragon boss: it flies from tile to tile and strikes the squads around it while flying,
		// then rests, exhausted, for its regeneration time; its priorities put shooting above bait.
		var dragonSquad = Squad("Dragon", "dragon");
		dragonSquad.GetComponent<ELVONEXSquadController>().ThisIsDragon = true;
		var dragonAttacks = dragonSquad.AddComponent<ELVONEXSquadDistantAttacks>();
		var around = new System.Collections.Generic.List<ELVONEXSquadDistantAttackEntry>();
		for (int x = -2; x <= 2; x++)
			for (int y = -2; y <= 2; y++)
				around.Add(Range(x, y));
		dragonAttacks.DistantAttacks = around.ToArray();
		dragonAttacks.AttackInMove = true;
		dragonAttacks.DistantAttackMultiplier = 0.02f;
		dragonAttacks.TickCountForDistantAttackSeries = 3;
		dragonAttacks.TickCountForDistantAttackCooldown = 2;
		var dragon = dragonSquad.AddComponent<ELVONEXSquadDragonBoss>();
		dragon.DistantAttackSquadsPriority = 3f;
		dragon.EatBaitPriority = 2f;
		dragon.FollowBaitPriority = 1f;
		dragon.ExhaustionSounds = new[] { AudioClip.Create("dragon_exhausted", 44100, 1, 44100, false) };

		var barracks = SceneKit.NewPrefab("Barracks");
		var building = barracks.AddComponent<ELVONEXBuildingController>();
		building.Symbol = SceneKit.Blank("barracks_symbol");
		building.SetupPhaseImage = SceneKit.Blank("barracks_setup");
		Sprite(barracks, "VisualParts");
		// A tower that makes the ranged attack of its owner's squads in it stronger.
		var tower = SceneKit.NewPrefab("Tower");
		var towerBuilding = tower.AddComponent<ELVONEXBuildingController>();
		towerBuilding.Symbol = SceneKit.Blank("tower_symbol");
		towerBuilding.SetupPhaseImage = SceneKit.Blank("tower_setup");
		tower.AddComponent<ELVONEXBoostBuilding>();
		Sprite(tower, "VisualParts");

		var portal = Item("Portal", "portal", 2).AddComponent<ELVONEXPortalItemController>();
		portal.CurrentPairColorID = -1;
		for (int i = 0; i < 2; i++)
			portal.PairColors.Add(new ELVONEXPortalItemController.PairColor { LightColor = Color.white, AnimationGroupID = "pair" + i });
		Item("Booze", "booze", 1).AddComponent<ELVONEXBoozeItemController>();
		Item("Tent", "tent", 1).AddComponent<ELVONEXTentItemController>();
		Item("Smokescreen", "smokescreen", 1).AddComponent<ELVONEXSmokescreenItemController>();
		Item("Landmine", "landmine", 2).AddComponent<ELVONEXLandmineItemController>();
		// The dummy and its decoy squad, which provokes the enemy's ranged attacks.
		var decoy = Squad("DummySquad", "dummy");
		decoy.GetComponent<ELVONEXSquadController>().ProvokeDistantAttacks = true;
		var dummy = Item("Dummy", "dummy", 1).AddComponent<ELVONEXDummyItemController>();
		dummy.DummySquadPrefab = decoy;
		dummy.HPQuantity = 2;

		SetupSlot();
		SetupUITemplates();
		ItemButton();
		SceneKit.NewPrefab("ExclamationMark").AddComponent<Image>();
		Shop();
	}

	static SpriteRenderer Sprite(GameObject parent, string name)
	{
		var r = SceneKit.Add<SpriteRenderer>(parent, name);
		r.sprite = SceneKit.Blank(name);
		return r;
	}

	static TextMesh Mesh(GameObject parent, string name, string text)
	{
		var t = SceneKit.Add<TextMesh>(parent, name);
		t.gameObject.AddComponent<MeshRenderer>();
		t.text = text;
		return t;
	}

	// A button whose Image is its target graphic, clicked by the given handler.
	public static Button Button(GameObject parent, string name, string text, UnityEngine.Events.UnityAction onClick)
	{
		var b = SceneKit.Button(parent, name, text);
		b.targetGraphic = b.GetComponent<Image>();
		if (onClick != null)
			b.onClick.AddListener(onClick);
		return b;
	}

	static ELVONEXSquadDistantAttackEntry Range(int x, int y)
	{
		return new ELVONEXSquadDistantAttackEntry { Offset = new Vector2(x, y) };
	}

	static void SquadFlag()
	{
		var go = SceneKit.NewPrefab("SquadFlag");
		var flag = go.AddComponent<ELVONEXFlagController>();
		flag.FlagSprite = Sprite(go, "Flag");
		flag.SymbolObject = Sprite(go, "Symbol").gameObject;
		Mesh(go, "Count", "");
		var bar = Sprite(go, "ProgressBar");
		flag.ProgressBarObject = bar.gameObject;
		flag.ProgressBarFill = Sprite(bar.gameObject, "Fill");
	}

	static void BuildingBanner()
	{
		var go = SceneKit.NewPrefab("BuildingBanner");
		var banner = go.AddComponent<ELVONEXBannerController>();
		banner.BannerSprite = Sprite(go, "Banner");
		banner.SymbolObject = Sprite(go, "Symbol").gameObject;
	}

	static GameObject Squad(string name, string type)
	{
		var go = SceneKit.NewPrefab(name);
		var squad = go.AddComponent<ELVONEXSquadController>();
		squad.SquadType = type;
		squad.SquadSymbol = SceneKit.Blank(type + "_symbol");
		squad.PersonPrefab = SceneKit.Prefab("Person");
		return go;
	}

	static GameObject Item(string name, string nameID, int maxPerBattle)
	{
		var go = SceneKit.NewPrefab(name);
		var item = go.AddComponent<ELVONEXItem>();
		item.NameID = nameID;
		item.ItemSprite = SceneKit.Blank(nameID);
		item.ItemBigSprite = SceneKit.Blank(nameID + "_big");
		item.MaxQuantityToUsePerBattle = maxPerBattle;
		Sprite(go, "VisualParts");
		return go;
	}

	// A map slot: its marker, the placeholder of the chosen object and the "Name"/"Count" labels
	// the slot finds by their text.
	static void SetupSlot()
	{
		var go = SceneKit.NewPrefab("SetupSlot");
		go.AddComponent<SpriteRenderer>().sprite = SceneKit.Blank("slot");
		var slot = go.AddComponent<ELVONEXSetupSlotController>();
		slot.ItemPlaceholder = Sprite(go, "Placeholder");
		Mesh(go, "Name", "Name");
		Mesh(go, "Count", "Count");
	}

	// The templates the setup controller clones: the UI slot that follows a map slot, a category
	// button and a box of the choice box.
	static void SetupUITemplates()
	{
		var slot = SceneKit.NewPrefab("SetupUISlot");
		slot.AddComponent<RectTransform>();
		var slotButton = slot.AddComponent<Button>();
		slotButton.onClick.AddListener(slot.AddComponent<ELVONEXSetupPhaseButtonsController>().OnUISlotClick);

		var category = SceneKit.NewPrefab("CategoryButton");
		category.AddComponent<RectTransform>();
		category.AddComponent<Image>();
		var categoryButton = category.AddComponent<Button>();
		categoryButton.targetGraphic = category.GetComponent<Image>();
		categoryButton.onClick.AddListener(category.AddComponent<ELVONEXSetupPhaseUISlot>().OnClick);
		SceneKit.Label(category, "Text");
		SceneKit.Image(category, "Icon");

		var box = SceneKit.NewPrefab("ItemBox");
		box.AddComponent<RectTransform>();
		box.AddComponent<Image>();
		var boxButton = box.AddComponent<Button>();
		boxButton.targetGraphic = box.GetComponent<Image>();
		boxButton.onClick.AddListener(box.AddComponent<ELVONEXMySetupController>().OnClick);
		SceneKit.Label(box, "Amount");
		SceneKit.Image(box, "Image");
	}

	// One button of a player's item bar, also a setup slot for the bar during the setup phase.
	static void ItemButton()
	{
		var go = SceneKit.NewPrefab("ItemButton");
		go.AddComponent<RectTransform>();
		go.AddComponent<Image>();
		var button = go.AddComponent<Button>();
		button.targetGraphic = go.GetComponent<Image>();
		var item = go.AddComponent<ELVONEXInventoryItemController>();
		go.AddComponent<ELVONEXSetupPhaseButtonsController>();
		button.onClick.AddListener(item.OnClick);
		SceneKit.Label(go, "ItemName");
		SceneKit.Label(go, "ItemCount");
		SceneKit.Label(go, "ItemAllCount");
		SceneKit.Image(go, "ItemImage");
		item.UISlotCircle = SceneKit.Image(go, "UISlotCircle").gameObject;
	}

	// The shop: categories with their items; the setup phase finds stock by these NameIDs.
	static void Shop()
	{
		var go = SceneKit.NewPrefab("Shop");
		go.AddComponent<ELVONEXShopController>();
		var buildings = Category(go, "Buildings", "buildings_category");
		ShopItem(buildings, "barracks", "Barracks", 10);
		ShopItem(buildings, "tower", "Tower", 12);
		var squads = Category(go, "Squads", "squads_category");
		ShopItem(squads, "warriors", "Warriors", 5);
		ShopItem(squads, "archers", "Archers", 8);
		var items = Category(go, "Items", "items_category");
		foreach (string id in new[] { "portal", "booze", "tent", "smokescreen", "landmine" })
			ShopItem(items, id, char.ToUpper(id[0]) + id.Substring(1), 3);
		ShopItem(items, "dummy", "Dummy", 3);
	}

	static GameObject Category(GameObject shop, string name, string nameID)
	{
		var category = SceneKit.Add<ELVONEXShopCategory>(shop, name);
		category.NameID = nameID;
		category.Name = "Shop/" + nameID;
		category.ChoiceBoxCategoryButtonIcon = SceneKit.Blank(nameID);
		return category.gameObject;
	}

	static void ShopItem(GameObject category, string nameID, string prefab, int price)
	{
		var item = SceneKit.Add<ELVONEXShopItem>(category, nameID);
		item.NameID = nameID;
		item.ObjectPrefab = SceneKit.Prefab(prefab);
		item.Name = "Shop/" + nameID + "_name";
		item.Description = "Shop/" + nameID + "_description";
		item.Price = price;
		item.IconSmall = item.IconBig = SceneKit.Blank(nameID + "_icon");
	}
}
