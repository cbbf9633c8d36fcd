/*
 * Plays campaigns through the main menu and scene loads, then checks what the game state
 * controller records. That covers which scene a campaign starts in, battle and global statistics,
 * and finishing and unlocking campaigns. Buttons are pressed by invoking their onClick directly,
 * followed by fixed frame counts so the scene can react. The first test also quits and resets the
 * engine host partway through, and afterwards finds the earlier win still recorded.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CampaignTests : GameTest
{
	/// <summary>
	/// Presses Play and then the campaign button at index. The 40 frames let any scene change
	/// finish before callers read Application.loadedLevelName.
	/// </summary>
	static void StartCampaign(int index)
	{
		ELVONEXMainMenuUI.Get().PlayButton.onClick.Invoke();
		ELVONEXMainMenuUI.Get().CampaignButtons[index].onClick.Invoke();
		EngineHost.Frames(40);
	}

	/// <summary>
	/// Presses at (fromX, 1), moves to (toX, 1) with the button held, then releases, running one
	/// frame after each step.
	/// </summary>
	static void Drag(int fromX, int toX)
	{
		EngineHost.SetMouse(Camera.main.WorldToScreenPoint(new Vector3(fromX, 1, 0)), 0, true);
		EngineHost.Frame();
		Vector3 to = Camera.main.WorldToScreenPoint(new Vector3(toX, 1, 0));
		EngineHost.SetMouse(to, 0, true);
		EngineHost.Frame();
		EngineHost.SetMouse(to, 0, false);
		EngineHost.Frame();
	}

	// Warriors on the slot at 0,1, Ready, and (where the enemy only stands) a drag towards it.
	static void Win(bool attack)
	{
		EngineHost.Frames(70);
		ELVONEXIngameUI.Get().PrepareSplashButton.onClick.Invoke();
		EngineHost.Frames(60);
		var setup = ELVONEXMainSetupPhaseController.Get();
		// Drag(0, 0) is a press and release on (0, 1) without moving, done before the choice box
		// and the Warriors button are used.
		Drag(0, 0);
		setup.ShowChoiceBox("squads_category");
		setup.SetupsInInventory.GetComponentsInChildren<ELVONEXMySetupController>().Single(b => b.MySetupPrefab.name == "Warriors").GetComponent<Button>().onClick.Invoke();
		setup.SetupPhaseReadyButtonUI.onClick.Invoke();
		EngineHost.Frames(2);
		if (attack)
			Drag(0, 2);
		// Waits at most 3000 frames for FinishedGame, then 150 more before the caller checks
		// results.
		for (int i = 0; i < 3000 && !ELVONEXWorldController.Get().FinishedGame; i++)
			EngineHost.Frame();
		EngineHost.Frames(150);
	}

	[Fact]
	public void ANewSaveStartsInTheFirstBattleAWinOpensTheMapNextTimeAndTheLastWinFinishesIt()
	{
		Load("main_menu");
		// Campaign 1 does not start from a new save: the menu stays loaded. At the end, after the
		// first campaign is finished, the same call opens battle_3.
		StartCampaign(1);
		Assert.Equal("main_menu", Application.loadedLevelName);
		StartCampaign(0);
		Assert.Equal("battle_1", Application.loadedLevelName);
		Assert.Equal(20, ELVONEXGameStateController.Get().CurrentCampaign.BeerCount);
		Win(true);
		Assert.Equal(4, ELVONEXGameStateController.Get().GameState.GlobalStatistics.TotalSingleKills);
		ELVONEXIngameUI.Get().SuccessSplashCloseButton.onClick.Invoke();
		EngineHost.Frames(40);
		Assert.Equal("campaign_part1", Application.loadedLevelName);
		EngineHost.Quit();

		// After Quit, the host is reset, the controller's private static WasDestroy is set back to
		// false by reflection, and the scenes are registered again. The won battle_1 and the
		// single win read below therefore come from state kept across the reset.
		EngineHost.Reset();
		typeof(ELVONEXGameStateController).GetField("WasDestroy", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
		Scenes.Register();
		Load("main_menu");
		StartCampaign(0);
		ELVONEXGameStateController gsc = ELVONEXGameStateController.Get();
		Assert.Equal("campaign_part1", Application.loadedLevelName);
		Assert.True(gsc.CurrentCampaign.VisitedBattles.Single(b => b.NameID == "battle_1").WasWon);
		Assert.Equal(1, gsc.GameState.GlobalStatistics.Wins);
		Assert.False(gsc.CurrentCampaign.IsFinished);

		Load("battle_2");
		Win(false);
		Assert.True(gsc.CurrentCampaign.IsFinished);
		Assert.Contains("CENTER_OF_GENERIA", AchieveThat.Get().Achievements.Unlocked);
		Load("main_menu");
		StartCampaign(1);
		Assert.Equal("battle_3", Application.loadedLevelName);
		Assert.True(gsc.CurrentCampaign.IsUnlocked);
	}

	[Fact]
	public void TheHumanSidesResultIsCountedOncePerBattle()
	{
		Load("battle_1");
		ELVONEXGameStateController gsc = ELVONEXGameStateController.Get();
		ELVONEXWorldController world = ELVONEXWorldController.Get();
		ELVONEXGameplayStatistics battle = world.BattleState.Statistics, global = gsc.GameState.GlobalStatistics;
		Assert.Equal("campaign_part1", gsc.CurrentCampaign.NameID);
		Assert.Equal(1, battle.Visits);
		Assert.Equal(1, global.Escapes);

		world.FinishedGame = true;
		world.GameResult = ELVONEX_GAMERESULTTYPE.PLAYER1WINS;
		// A second call for the same battle adds nothing. Both statistics hold one win, and the
		// escape counted when the battle was loaded is taken back, so the count goes from 1 to 0.
		gsc.UpdateStatisticsAfterBattle();
		gsc.UpdateStatisticsAfterBattle();
		Assert.Equal(1, battle.Wins);
		Assert.Equal(1, global.Wins);
		Assert.Equal(0, global.Escapes);

		Load("battle_1");
		world = ELVONEXWorldController.Get();
		// With the human side switched to PLAYER2, the same PLAYER1WINS result counts as a loss.
		// Visits reaches 2 on the battle statistics object taken before the first reload, so both
		// loads update that object.
		world.GetComponent<ELVONEXHumanArmyController>().ChangePlayer(ELVONEX_PLAYER.PLAYER2);
		world.FinishedGame = true;
		world.GameResult = ELVONEX_GAMERESULTTYPE.PLAYER1WINS;
		gsc.UpdateStatisticsAfterBattle();
		Assert.Equal(2, battle.Visits);
		Assert.Equal(1, battle.Wins);
		Assert.Equal(1, battle.Loses);
		Assert.Equal(0, global.Escapes);

		Load("battle_1");
		// Updating after a load with no finished game counts an escape again, taking global
		// Escapes from 0 to 1.
		gsc.UpdateStatisticsAfterBattle();
		Assert.Equal(1, global.Escapes);
	}

	[Fact]
	public void AMissingStateIsLoadedAgainBeforeTheCampaignIsUpdated()
	{
		Load("main_menu");
		ELVONEXGameStateController gsc = ELVONEXGameStateController.Get();
		gsc.State = null;
		// With State cleared, UpdateCurrentCampaign must load it again, return true and select
		// campaign_part1.
		Assert.True(gsc.UpdateCurrentCampaign("campaign_part1"));
		Assert.NotNull(gsc.State);
		Assert.Equal("campaign_part1", gsc.CurrentCampaign.NameID);
	}
}
