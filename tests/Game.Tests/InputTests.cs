/*
 * Drives the main menu and a versus-AI battle with keyboard and pad input through the engine host,
 * with EngineHost.Platform set per test. Press and Pad each hold an input for one frame and
 * release it on the next, so each call is one full press. The tests walk back through menu panels
 * with Escape and the pad's Back button. They then pause and resume a battle, and steer the pad
 * cursor to send a squad.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class InputTests : GameTest
{
	static void Press(KeyCode key)
	{
		EngineHost.KeyDown(key);
		EngineHost.Frame();
		EngineHost.KeyUp(key);
		EngineHost.Frame();
	}

	/// <summary>
	/// Sets both the button and the axis of the same action on player 0, so one helper serves
	/// buttons and sticks. A value of 0 leaves the button up.
	/// </summary>
	static void Pad(string action, float value = 1f)
	{
		Rewired.ReInput.Host.SetButton(0, action, value != 0f);
		Rewired.ReInput.Host.SetAxis(0, action, value);
		EngineHost.Frame();
		Rewired.ReInput.Host.SetButton(0, action, false);
		Rewired.ReInput.Host.SetAxis(0, action, 0f);
		EngineHost.Frame();
	}

	// The multiplayer battle against the AI in its setup phase: PLAYER1's squad stands on tile 1,2.
	static void EnterVersusAIBattle()
	{
		Click("Canvas/MainPanel/Multiplayer");
		Click("Canvas/MultiChooseModePanel/Content/VersusAI");
		Click("Canvas/MultiChooseBattlePanel/Play");
		EngineHost.Frames(120);
	}

	static void StartBattle()
	{
		ELVONEXIngameUI.Get().HidePrepareSlpash();
		ELVONEXMainSetupPhaseController.Get().ReadyAndStart(true);
		EngineHost.Frames(10);
		Assert.True(ELVONEXMainSetupPhaseController.Get().IsGameStarted);
	}

	[Fact]
	public void EscapeGoesBackOneStepPerPress()
	{
		EngineHost.Platform = RuntimePlatform.PS4;
		Load("main_menu");
		ELVONEXMainMenuUI menu = ELVONEXMainMenuUI.Get();
		Click("Canvas/MainPanel/Multiplayer");
		Click("Canvas/MultiChooseModePanel/Content/VersusAI");

		// From the VersusAI panel, Escape goes back one step to the mode panel. A pad Back from
		// there leaves no panel open.
		Press(KeyCode.Escape);
		Assert.Equal(menu.MultiChooseModePanel, menu.CurrentPanel);
		Pad("ButtonBack");
		Assert.Null(menu.CurrentPanel);

		EngineHost.Platform = RuntimePlatform.LinuxPlayer;
		EnterVersusAIBattle();
		ELVONEXHintBox hint = ELVONEXHintBox.GetCurrentHintBox();
		// The first Escape in the battle closes the hint box without opening a message box. In the
		// started battle, Escape then toggles the pause panel and time scale.
		Press(KeyCode.Escape);
		Assert.False(hint.IsHintBoxActive());
		Assert.Null(ELVONEXGenericMessageBox.GetCurrentMessageBox());
		StartBattle();
		ELVONEXIngameUI ui = ELVONEXIngameUI.Get();
		Press(KeyCode.Escape);
		Assert.True(ui.IsPausePanelActive());
		Assert.Equal(0f, Time.timeScale);
		Press(KeyCode.Escape);
		Assert.True(ui.IsGamePanelActive());
		Assert.False(ui.IsPausePanelActive());
		Assert.True(Time.timeScale > 0f);
	}

	[Fact]
	public void PadCursorMovesWithTheStickAndSendsASquad()
	{
		EngineHost.Platform = RuntimePlatform.PS4;
		Load("main_menu");
		EnterVersusAIBattle();
		StartBattle();
		// On PS4 the human army's input controller must be the pad controller; the cast throws
		// otherwise.
		var pad = (ELVONEXPadController)ELVONEXWorldController.Get().GetHumanArmyController(ELVONEX_PLAYER.PLAYER1).InputController;
		ELVONEXSquadController squad = ELVONEXWorldController.Get().AllSquads.Single(s => s.Player == ELVONEX_PLAYER.PLAYER1);
		Vector2 start = Camera.main.WorldToScreenPoint(squad.transform.position);

		// the first press hides the mouse cursor; from then on the pad's shows
		Pad("ButtonLB");
		// The cursor snaps to the screen point of PLAYER1's squad.
		Pad("ButtonLB");
		Assert.Equal(start, pad.SnappedCursorPosition);
		Pad("ButtonA");
		// A full right push on the left stick moves the snapped cursor 72 pixels along x. The
		// second A then sends the squad, which after 300 frames stands on the tile at (2, 2).
		Pad("AxisLSX", 1f);
		Assert.Equal(start + new Vector2(72, 0), pad.SnappedCursorPosition);
		Pad("ButtonA");

		EngineHost.Frames(300);
		ELVONEXTileController target = ELVONEXWorldController.Get().GetTileControllerAt(new Vector3(2, 2, 0));
		Assert.Contains(target.SquadsList, s => s.Player == ELVONEX_PLAYER.PLAYER1);
	}
}
