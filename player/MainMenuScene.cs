// The main menu: the menu screen with its panels, the menu's input, the platform controller (whose
// Awake builds the game state and loads the save), the online session object and the loading screen.
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the main menu scene in code. It creates a spawner for the persistent platform controller,
/// a network session object, and the menu UI on the shared canvas with its main, campaign,
/// settings, multiplayer-mode, multiplayer-battle, credits and premium panels. Row lays out each
/// panel's buttons in one column with a localization term. Each panel made by Panel gets a Back
/// button recorded in the UI's BackButtons list. Campaign buttons are generated from the campaign
/// list in the CYEGAMESTATE resource.
/// </summary>
public static class MainMenuScene
{
	public static void Build()
	{
		var canvas = SceneKit.Common();

		// The spawner gets the PlatformController prefab and its required type name, and is
		// flagged to survive scene loads and to remove itself on success.
		var spawner = SceneKit.Add<ELVONEXSingletonObjectInstantiator>(null, "PlatformSpawner");
		spawner.ObjectPrefab = SceneKit.Prefab("PlatformController");
		spawner.RequiredType = "ELVONEXPlatformController";
		spawner.SetDontDestroyOnLoad = true;
		spawner.KillMeOnSuccess = true;
		SceneKit.Add<ELVONEXNetController>(null, "NetSession");

		var ui = canvas.AddComponent<ELVONEXMainMenuUI>();

		ui.MainPanel = SceneKit.Child(canvas, "MainPanel");
		ui.PlayButton = Row(ui.MainPanel, "Play", "Play", 0);
		ui.MultiplayerButton = Row(ui.MainPanel, "Multiplayer", "Multiplayer", 1);
		ui.SettingsButton = Row(ui.MainPanel, "Settings", "Settings", 2);
		ui.PremiumButton = Row(ui.MainPanel, "Premium", "Premium", 3);
		ui.CreditsButton = Row(ui.MainPanel, "Credits", "Credits", 4);
		ui.ExitButton = Row(ui.MainPanel, "Exit", "Exit", 5);

		ui.CampaignsPanel = Panel(ui, canvas, "CampaignsPanel");
		// One button per campaign, named and labelled by the campaign object's name. Rows follow
		// the list's current count, so the first campaign sits at y 250 and the next at 150.
		foreach (ELVONEXCampaignDescription campaign in ((GameObject)Resources.Load("CYEGAMESTATE")).GetComponent<ELVONEXCampaignsList>().Campaigns)
			ui.CampaignButtons.Add(Row(ui.CampaignsPanel, campaign.name, campaign.name, ui.CampaignButtons.Count));

		ui.SettingsPanel = Panel(ui, canvas, "SettingsPanel");
		ui.SettingsContentScrollView = SceneKit.Add<ScrollRect>(ui.SettingsPanel, "Content");
		var content = ui.SettingsContentScrollView.gameObject;
		ui.ShowHintsToggle = SceneKit.Add<Toggle>(content, "ShowHints");
		SceneKit.Label(ui.ShowHintsToggle.gameObject, "Text", "Show hints");
		ui.MusicVolumeSlider = SceneKit.Add<Slider>(content, "MusicVolume");
		ui.NickNameInputField = SceneKit.Add<InputField>(content, "NickName");
		// The input field's text component is its child label.
		ui.NickNameInputField.textComponent = SceneKit.Label(ui.NickNameInputField.gameObject, "Text");

		ui.MultiChooseModePanel = Panel(ui, canvas, "MultiChooseModePanel");
		ui.MultiChooseModeContentScrollView = SceneKit.Add<ScrollRect>(ui.MultiChooseModePanel, "Content");
		content = ui.MultiChooseModeContentScrollView.gameObject;
		ui.MCM_PlayerInfoText = SceneKit.Label(content, "PlayerInfo");
		ui.MCM_VersusAIButton = Row(content, "VersusAI", "Versus AI", 0);
		ui.MCM_VersusHumanButton = Row(content, "VersusHuman", "Versus human", 1);
		ui.MCM_OnlineButton = Row(content, "Online", "Online", 2);

		ui.MultiChooseBattlePanel = Panel(ui, canvas, "MultiChooseBattlePanel");
		// These four controls are not placed through Row, so they get no position and no
		// localization term here.
		ui.MCBP_PrevBattleButton = SceneKit.Button(ui.MultiChooseBattlePanel, "Prev", "<");
		ui.MCBP_BattleNameText = SceneKit.Label(ui.MultiChooseBattlePanel, "BattleName");
		ui.MCBP_NextBattleButton = SceneKit.Button(ui.MultiChooseBattlePanel, "Next", ">");
		ui.MCBP_PlayButton = SceneKit.Button(ui.MultiChooseBattlePanel, "Play", "Play");

		// The credits panel is itself a button, with a UILocker clone as its child.
		ui.CreditsPanel = SceneKit.Button(canvas, "CreditsPanel", "Credits").gameObject;
		Object.Instantiate(SceneKit.Prefab("UILocker"), ui.CreditsPanel.transform).name = "UILocker";
		ui.PadCursor = SceneKit.Image(canvas, "PadCursor").gameObject;
		ui.PadCursor.SetActive(false);
		PremiumSummary(canvas);

		var loading = SceneKit.Add<ELVONEXLoadingScreenUI>(canvas, "LoadingScreenUI");
		loading.Content = SceneKit.Child(loading.gameObject, "Content");
		loading.FadeImage = SceneKit.Image(loading.Content, "Fade");

		SceneKit.Add<ELVONEXMouseKeyboardInputController>(null, "MenuInput").Player = ELVONEX_PLAYER.NONE;
		ui.HumanArmyControllerPlayer1 = SceneKit.Add<ELVONEXHumanArmyController>(null, "Player1");
	}

	static GameObject Panel(ELVONEXMainMenuUI ui, GameObject canvas, string name)
	{
		var panel = SceneKit.Child(canvas, name);
		// Row 6 puts every Back button at y -350, below the six main-menu rows at 250 down to
		// -250.
		ui.BackButtons.Add(Row(panel, "Back", "Back", 6));
		return panel;
	}

	// Buttons stand in a column, 100 px apart, so the UI navigation finds the one below or above;
	// their label is the term "Menu/<name>" where Terms.tsv has it.
	static Button Row(GameObject parent, string name, string text, int row)
	{
		// Example: row 2 places Settings at y 250 - 200 = 50, and its term becomes Menu/Settings.
		Button button = SceneKit.Button(parent, name, text);
		((RectTransform)button.transform).anchoredPosition = new Vector2(0, 250 - 100 * row);
		button.GetComponentInChildren<Text>().gameObject.AddComponent<I2.Loc.Localize>().Term = "Menu/" + name;
		return button;
	}

	static void PremiumSummary(GameObject canvas)
	{
		// The premium summary starts inactive; its No button only hides it again, through a lambda
		// capturing go.
		var go = SceneKit.Child(canvas, "PremiumSummary", false);
		var summary = go.AddComponent<ELVONEXPremiumSummaryMessage>();
		summary.Pages.Add(SceneKit.Label(go, "Page1", "Premium: all online battles, no ads.").gameObject);
		summary.RestoreButton = SceneKit.Button(go, "Restore", "Restore");
		summary.RestoreButton.onClick.AddListener(summary.OnRestoreButtonClick);
		summary.BuyButton = SceneKit.Button(go, "Buy", "Buy");
		summary.BuyButton.onClick.AddListener(summary.OnBuyButtonClick);
		summary.NextPageButton = SceneKit.Button(go, "Next", "Next");
		summary.NextPageButton.onClick.AddListener(summary.ShowNextPage);
		summary.NoButton = SceneKit.Button(go, "No", "No");
		summary.NoButton.onClick.AddListener(() => go.SetActive(false));
	}
}
