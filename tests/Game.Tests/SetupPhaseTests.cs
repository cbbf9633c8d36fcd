/*
 * Drives battle scenes through their setup phase. StartSetup loads a scene and clears the prepare
 * splash, ClickMap presses and releases the mouse over a world point, and ClickBox picks a setup
 * box by prefab name. The tests check slot selection and quantities, both armies spawning on
 * ready, the item bar's placement rules and refill order, and the hot-seat hand-over. The shop
 * tests reuse StartSetup.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Preparing an army before battle: the setup phase of the battle scenes.
public class SetupPhaseTests : GameTest
{
	// A battle scene at its setup phase, the prepare splash clicked away and the ready button usable.
	internal static ELVONEXMainSetupPhaseController StartSetup(string scene)
	{
		Load(scene, 70);
		// The splash button's onClick is invoked directly, bypassing pointer events, and 60 frames
		// follow before the controller is fetched.
		ELVONEXIngameUI.Get().PrepareSplashButton.onClick.Invoke();
		EngineHost.Frames(60);
		return ELVONEXMainSetupPhaseController.Get();
	}

	static void ClickMap(Vector3 position)
	{
		// A press frame and then a release frame at the point's screen position, so the game sees
		// a full click rather than a held button.
		Vector3 screen = Camera.main.WorldToScreenPoint(position);
		EngineHost.SetMouse(screen, 0, true);
		EngineHost.Frame();
		EngineHost.SetMouse(screen, 0, false);
		EngineHost.Frame();
	}

	static void ClickBox(ELVONEXMainSetupPhaseController setup, string prefab)
	{
		// Single throws unless exactly one box in the inventory has that prefab name.
		setup.SetupsInInventory.GetComponentsInChildren<ELVONEXMySetupController>().Single(b => b.MySetupPrefab.name == prefab).GetComponent<Button>().onClick.Invoke();
	}

	[Fact]
	public void SlotChosenOnTheMapAndReadySpawnBothArmies()
	{
		var setup = StartSetup("battle_2");
		var world = ELVONEXWorldController.Get();

		// Clicking world point (0,1,0) selects the slot there. Choosing Warriors and decreasing
		// once is expected to leave 15.
		ClickMap(new Vector3(0, 1, 0));
		Assert.Equal(new Vector3(0, 1, 0), setup.CurrentSelectedSlot.ConnectedSetupSlotControllerFromMap.transform.position);
		setup.ShowChoiceBox("squads_category");
		ClickBox(setup, "Warriors");
		setup.DecreaseOnClick();
		Assert.Equal(15, setup.CurrentSelectedSlot.GetQuantity());

		setup.SetupPhaseReadyButtonUI.onClick.Invoke();
		EngineHost.Frames(2);

		// After ready, the setup slots are cleared and this player's squad stands at the chosen
		// point with its 15 people. The enemy gets 2 or 3 squads on its own tiles, with 10 to 20
		// people in total.
		Assert.True(setup.IsGameStarted);
		Assert.Empty(world.AllSetupSlots);
		var mine = world.AllSquads.Single(s => s.Player == ELVONEX_PLAYER.PLAYER1);
		Assert.Equal(new Vector3(0, 1, 0), mine.transform.position);
		Assert.Equal(15, mine.People.Count);
		var enemy = world.AllSquads.Where(s => s.Player == ELVONEX_PLAYER.PLAYER2).ToList();
		Assert.InRange(enemy.Count, 2, 3);
		Assert.All(enemy, s => Assert.Equal(ELVONEX_PLAYER.PLAYER2, s.SquadTile.Player));
		Assert.InRange(enemy.Sum(s => s.People.Count), 10, 20);
		Assert.Equal(ELVONEXMainConfig.Get().GameplaySettings.GameSpeed, Time.timeScale);
		var input = world.GetHumanArmyController(ELVONEX_PLAYER.PLAYER1).InputController;
		// Input is switched to GAME mode once the battle starts.
		Assert.Same(input.GetInputMode(CYEINPUTMODE.GAME), input.CurrentMode);
		// The bar's item names are remembered in this order for the next battle.
		Assert.Equal(new[] { "portal", "smokescreen", "tent" }, ELVONEXGameStateController.Get().GameState.LastChoosedItems);
	}

	[Fact]
	public void BarButtonSwitchedFromSmokescreenDropsItsPlacementRule()
	{
		var setup = StartSetup("battle_1");
		var button = ELVONEXIngameUI.Get().ItemsControllerForPlayer1.ItemsButtons.Select(b => b.GetComponent<ELVONEXInventoryItemController>()).Single(b => b.ItemPrefab.name == "Smokescreen");
		Assert.True(button.OnlyOnMyTilesOrSquad);

		// Clicking a bar button and then a box puts that item on the button. Swapping Smokescreen
		// for Tent replaces the tiles-or-squad rule with the tiles-only rule.
		button.GetComponent<Button>().onClick.Invoke();
		ClickBox(setup, "Tent");

		Assert.Equal("Tent", button.ItemPrefab.name);
		Assert.True(button.OnlyOnMyTiles);
		Assert.False(button.OnlyOnMyTilesOrSquad);
	}

	[Fact]
	public void LastBattlesItemOrderRefillsTheBar()
	{
		Load("battle_2");
		// Names added between two loads of battle_2 set the bar's order on the second load, each
		// name matching a prefab, such as landmine to Landmine.
		ELVONEXGameStateController.Get().GameState.LastChoosedItems.AddRange(new[] { "landmine", "portal", "tent" });
		Load("battle_2");

		var bar = ELVONEXIngameUI.Get().ItemsControllerForPlayer1.GetComponentsInChildren<ELVONEXInventoryItemController>();
		Assert.Equal(new[] { "Landmine", "Portal", "Tent" }, bar.Select(b => b.ItemPrefab.name));
	}

	[Fact]
	public void HotSeatFirstReadyHandsOverToPlayer2()
	{
		// The local multiplayer state is static, so finally restores None for the tests that
		// follow.
		ELVONEXGameStateController.LocalMultiplayerState = ELVONEXGameStateController.LocalMultiplayerStates.VersusHuman;
		try
		{
			var setup = StartSetup("multi_battle");
			// In hot seat the first ready hands over to PLAYER2 and shows the prepare splash again
			// without starting. ReadyAndStart then starts the game.
			setup.SetupPhaseReadyButtonUI.onClick.Invoke();
			Assert.Equal(ELVONEX_PLAYER.PLAYER2, setup.CurrentPlayer);
			Assert.False(setup.IsGameStarted);
			Assert.True(ELVONEXIngameUI.Get().IsPrepareSplashPanelActive());

			setup.ReadyAndStart();
			Assert.True(setup.IsGameStarted);
		}
		finally
		{
			ELVONEXGameStateController.LocalMultiplayerState = ELVONEXGameStateController.LocalMultiplayerStates.None;
		}
	}
}
