// The Resources prefabs the scripts load by name ("CYEGAMESTATE" with the game data, "CYEPOOLMANAGER",
// "NetController"), the shared UI and path prefabs the configuration references, and the persistent
// platform controller (store and ads) the scenes spawn once.
using UnityEngine;
using UnityEngine.UI;

public static class Prefabs
{
	public static void Register()
	{
		EngineHost.RegisterResource("CYEGAMESTATE", GameState());
		var pool = SceneKit.NewPrefab("CYEPOOLMANAGER");
		pool.AddComponent<ELVONEXPoolManager>();
		EngineHost.RegisterResource("CYEPOOLMANAGER", pool);
		var net = SceneKit.NewPrefab("NetController");
		net.AddComponent<PhotonView>();
		net.AddComponent<ELVONEXNetViewController>();
		EngineHost.RegisterResource("NetController", net);

		MessageBox("GenericMessageBox", true);
		MessageBox("GenericMessageBoxNoHeader", false);
		UILocker();
		LineDrawers();

		var platform = SceneKit.NewPrefab("PlatformController").AddComponent<ELVONEXPlatformController>();
		platform.SoomlaEnabled = true;
		platform.AdsEnabled = true;
		platform.UILockerPrefab = SceneKit.Prefab("UILocker");
	}

	// The game state controller with the campaigns and battles (GAME DATA of the start) and the
	// achievements plug-in object, which lives as long as the state.
	static GameObject GameState()
	{
		var root = SceneKit.NewPrefab("CYEGAMESTATE");
		var controller = root.AddComponent<ELVONEXGameStateController>();
		var list = root.AddComponent<ELVONEXCampaignsList>();
		controller.CampaignsList = list;

		var first = Campaign(list, "campaign_part1", "battle_1", "battle_2");
		var second = Campaign(list, "campaign_part2", "battle_3");
		second.RequiredWinBattleToUnlock = first.GetComponent<ELVONEXBattlesList>().Battles[1];
		var multi = SceneKit.Add<ELVONEXBattleDescription>(root, "multi_battle");
		list.LocalMultiBattles.Add(multi);
		list.OnlineMultiBattles.Add(multi);

		var sarver = SceneKit.NewPrefab("FakeSarver");
		sarver.AddComponent<ATFakeSarver>();
		SceneKit.Add<AchieveThat>(root, "AchieveThat").FakeSarverPrefab = sarver;
		return root;
	}

	// A campaign starting at its first battle and finished by winning its last one.
	static ELVONEXCampaignDescription Campaign(ELVONEXCampaignsList list, string name, params string[] battles)
	{
		var go = SceneKit.Child(list.gameObject, name);
		var campaign = go.AddComponent<ELVONEXCampaignDescription>();
		var battlesList = go.AddComponent<ELVONEXBattlesList>();
		foreach (string battle in battles)
			battlesList.Battles.Add(SceneKit.Add<ELVONEXBattleDescription>(go, battle));
		campaign.FirstBattleToPlay = battlesList.Battles[0];
		campaign.RequiredWinBattleToFinish = battlesList.Battles[battles.Length - 1];
		campaign.FreeBeerOnStart = 20;
		list.Campaigns.Add(campaign);
		return campaign;
	}

	static void MessageBox(string name, bool header)
	{
		var go = SceneKit.NewPrefab(name);
		go.AddComponent<RectTransform>();
		var box = go.AddComponent<ELVONEXGenericMessageBox>();
		box.MainPanel = SceneKit.Image(go, "MainPanel").gameObject;
		if (header)
			box.HeaderText = SceneKit.Label(box.MainPanel, "HeaderText");
		box.ContentText = SceneKit.Label(box.MainPanel, "ContentText");
		var custom = SceneKit.Button(box.MainPanel, "CustomButton", "");
		custom.onClick.AddListener(box.OnCustomClick);
		box.CustomButton = custom;
		var yes = SceneKit.Button(box.MainPanel, "YesButton", "Yes");
		yes.onClick.AddListener(box.OnYesClick);
		box.YesButton = yes;
		var no = SceneKit.Button(box.MainPanel, "NoButton", "No");
		no.onClick.AddListener(box.OnNoClick);
		box.NoButton = no;
	}

	// A full-screen click catcher (over the UI while an ad plays, over the credits).
	static void UILocker()
	{
		var go = SceneKit.NewPrefab("UILocker");
		var rect = go.AddComponent<Image>().rectTransform;
		rect.anchorMin = Vector2.zero;
		rect.anchorMax = Vector2.one;
		rect.sizeDelta = Vector2.zero;
		var locker = go.AddComponent<ELVONEXGenericUILocker>();
		go.AddComponent<Button>().onClick.AddListener(locker.OnClick);
	}

	// The path pieces are named by the directions to the previous and the next tile (3x3 grid digits,
	// 4 the centre, '-' an end); one piece serves both travel directions.
	static void LineDrawers()
	{
		string digits = "-01235678";
		var segments = new System.Collections.Generic.List<GameObject>();
		for (int a = 0; a < digits.Length; a++)
			for (int b = a; b < digits.Length; b++)
				if (b > 0)
					segments.Add(Piece(digits[a] + "4" + digits[b]));
		var leftRight = new GameObject[4];
		var rightLeft = new GameObject[4];
		for (int i = 0; i < 4; i++)
		{
			leftRight[i] = Piece("ConnectorLR" + i);
			rightLeft[i] = Piece("ConnectorRL" + i);
		}
		foreach (var drawer in new[] { "LineDrawer", "GeneriaLineDrawer" })
		{
			var ld = SceneKit.NewPrefab(drawer).AddComponent<ELVONEXLineDrawer>();
			ld.Player = drawer == "LineDrawer" ? ELVONEX_PLAYER.PLAYER1 : ELVONEX_PLAYER.PLAYER2;
			ld.SegmentPrefabs = segments.ToArray();
			ld.LeftRightSegmentConnectorPrefabs = leftRight;
			ld.RightLeftSegmentConnectorPrefabs = rightLeft;
			ld.SegmentSprites = new Sprite[0];
		}
	}

	static GameObject Piece(string name)
	{
		var go = EngineHost.NewPrefab(name);
		go.AddComponent<SpriteRenderer>().sprite = SceneKit.Blank(name);
		return go;
	}
}
