/*
 * Checks the generic message box and the hint box in loaded scenes. For the message box, that
 * covers parenting, text, pausing and hiding the menu, when clicks on its answers are taken, and
 * that callbacks run once the box is closed. It also checks that Escape answers only the newest
 * open box. For the hint box, it checks when it shows or hides around dialogue, pause, a finished
 * game and the hint settings. Answers are given with GameTest's Click or as Escape sent through
 * the host.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class MessageBoxTests : GameTest
{
	/// <summary>
	/// Unlike the helper in InputTests, no frame runs after KeyUp; callers run their own frames.
	/// </summary>
	static void Press(KeyCode key)
	{
		EngineHost.KeyDown(key);
		EngineHost.Frame();
		EngineHost.KeyUp(key);
	}

	[Fact]
	public void MessageBoxAnswersRunTheirCallbacksAndEscapeAnswersTheNewestBox()
	{
		Load("main_menu");
		GameObject mainPanel = ELVONEXMainMenuUI.Get().MainPanel;
		var answers = new List<string>();

		// Yes on a pausing box that hides the menu: the box is closed when its callback runs.
		var box = ELVONEXGenericMessageBox.Show("Header", "Quit?", ELVONEXGenericMessageBox.ButtonsConfigEnum.YES_NO, "", null,
			() => answers.Add("yes " + (ELVONEXGenericMessageBox.GetCurrentMessageBox() == null)), () => answers.Add("no"), true, true);
		Assert.Equal(ELVONEXMainMenuUI.Get().transform, box.transform.parent);
		Assert.Equal("Header", box.HeaderText.text);
		Assert.Equal("Quit?", box.ContentText.text);
		Assert.False(box.CustomButton.gameObject.activeSelf);
		Assert.Equal(0f, Time.timeScale);
		Assert.False(mainPanel.activeSelf);
		// A click on the frame the box opens is not taken. The same click after two frames answers
		// Yes.
		Click(box.YesButton.gameObject);
		Assert.Empty(answers);
		EngineHost.Frames(2);
		Click(box.YesButton.gameObject);
		Assert.Equal(new[] { "yes True" }, answers);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(mainPanel.activeSelf);
		// The box is destroyed a frame later. box == null uses Unity's overloaded equality, which
		// is true for destroyed objects.
		EngineHost.Frame();
		Assert.True(box == null);

		// A box that is not auto-destroyed stays open after its Custom answer.
		var custom = ELVONEXGenericMessageBox.Show("", "Waiting", ELVONEXGenericMessageBox.ButtonsConfigEnum.CUSTOM, "Cancel",
			() => answers.Add("custom"), null, null, false, false, false);
		// An empty header string leaves HeaderText null.
		Assert.Null(custom.HeaderText);
		Assert.Equal("Cancel", custom.CustomButton.GetComponentInChildren<Text>().text);
		EngineHost.Frames(2);
		Click(custom.CustomButton.gameObject);
		EngineHost.Frame();
		// Index 1, because answers[0] is still "yes True".
		Assert.Equal("custom", answers[1]);
		Assert.Equal(custom, ELVONEXGenericMessageBox.GetCurrentMessageBox());

		// Escape answers only the newest box, with No.
		var newest = ELVONEXGenericMessageBox.Show("", "Sure?", ELVONEXGenericMessageBox.ButtonsConfigEnum.YES_NO, "", null,
			() => answers.Add("yes"), () => answers.Add("no"));
		EngineHost.Frames(2);
		// Only the newest box answers, with No, and is destroyed. The custom box below it becomes
		// current again, and the Escape does not request a quit.
		Press(KeyCode.Escape);
		EngineHost.Frames(2);
		Assert.Equal(new[] { "yes True", "custom", "no" }, answers);
		Assert.True(newest == null);
		Assert.Equal(custom, ELVONEXGenericMessageBox.GetCurrentMessageBox());
		Assert.False(EngineHost.QuitRequested);
	}

	[Fact]
	public void MenuHiddenByABoxShowsAgainOnceTheBoxHasPlayedItsHideAnimation()
	{
		Load("main_menu");
		GameObject mainPanel = ELVONEXMainMenuUI.Get().MainPanel;
		var box = ELVONEXGenericMessageBox.Show("", "Quit?", ELVONEXGenericMessageBox.ButtonsConfigEnum.YES_NO, "", null, null, null, true, true);
		// The added activation animation must play its hide before the box goes. After 30 frames
		// the box is gone and MainPanel is shown again.
		box.gameObject.AddComponent<ELVONEXActivationAnimation>();
		EngineHost.Frames(30);
		Click(box.YesButton.gameObject);
		EngineHost.Frames(30);
		Assert.True(box == null);
		Assert.True(mainPanel.activeSelf);
	}

	[Fact]
	public void HintShowsOnlyWhenHintsAreOnAndHidesDuringDialogueClosedPanelsAndAFinishedGame()
	{
		Load("battle_1", 20);
		ELVONEXDialogueUI.Get().CloseDialogue(); // the battle's own dialogue, open from its start
		EngineHost.Frame();
		var hint = GameObject.Find("Canvas/HUD/HintBox").GetComponent<ELVONEXHintBox>();
		ELVONEXIngameUI ui = ELVONEXIngameUI.Get();
		Assert.True(hint.IsHintBoxActive());

		ELVONEXDialogueUI.Get().ShowDialogue(new List<string> { "Hello" });
		EngineHost.Frame();
		Assert.False(hint.IsHintBoxActive());
		ELVONEXDialogueUI.Get().CloseDialogue();
		EngineHost.Frame();
		Assert.True(hint.IsHintBoxActive());

		ui.OnPauseButtonClick();
		EngineHost.Frame();
		Assert.False(hint.IsHintBoxActive());
		ui.OnResumeButtonClick();
		EngineHost.Frame();
		Assert.True(hint.IsHintBoxActive());

		// Set back to false right after, so the IGetIt click below runs in an unfinished game.
		ELVONEXWorldController.Get().FinishedGame = true;
		EngineHost.Frame();
		Assert.False(ELVONEXActivationAnimation.IsObjectActive(hint.Content));
		ELVONEXWorldController.Get().FinishedGame = false;

		// IGetIt deactivates the whole hint object within 20 frames.
		Click(hint.IGetItButton.gameObject);
		EngineHost.Frames(20);
		Assert.False(hint.gameObject.activeSelf);

		// Hints turned off by the player keep the box closed, unless the config forces its default.
		ELVONEXGameStateController.Get().GameState.ShowHints = false;
		Load("battle_1", 20);
		// Looked up through Transform.Find, because GameObject.Find does not return inactive
		// objects.
		Assert.False(GameObject.Find("Canvas/HUD").transform.Find("HintBox").gameObject.activeSelf);
		Assert.False(ELVONEXHintBox.CanShowHints());
		// Forcing the default makes CanShowHints follow DefaultShowHints, which is true at first:
		// it returns true although ShowHints is false. With DefaultShowHints false, it returns
		// false although ShowHints is true.
		ELVONEXMainConfig.Get().GameplaySettings.ForceSetShowHintsToDefault = true;
		Assert.True(ELVONEXHintBox.CanShowHints());
		ELVONEXGameStateController.Get().GameState.ShowHints = true;
		ELVONEXMainConfig.Get().GameplaySettings.DefaultShowHints = false;
		Assert.False(ELVONEXHintBox.CanShowHints());
	}
}
