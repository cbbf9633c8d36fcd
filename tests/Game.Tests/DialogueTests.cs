using I2.Loc;
using Xunit;

public class DialogueTests : GameTest
{
	// battle_1 opens with its dialogue: the first page types, a click finishes it, the next click
	// starts the last page, Skip finishes it (I understand instead of Skip), Close closes the dialogue.
	[Fact]
	public void BattleDialogueTypesAdvancesSkipsAndCloses()
	{
		Load("battle_1", 10);
		ELVONEXDialogueUI dialogue = ELVONEXDialogueUI.Get();
		string first = ScriptLocalization.Get("Dialogue/battle_1_page_1"), last = ScriptLocalization.Get("Dialogue/battle_1_page_2");
		Assert.True(dialogue.IsDialoguePanelActive());
		Assert.InRange(dialogue.DialogueText.text.Length, 1, first.Length - 1);
		Assert.StartsWith(dialogue.DialogueText.text, first);

		Click("Canvas/Dialogue/DialoguePanel/Panel");
		Assert.Equal(first, dialogue.DialogueText.text);
		Click("Canvas/Dialogue/DialoguePanel/Panel");
		Assert.StartsWith(dialogue.DialogueText.text, last);
		Assert.NotEqual(last, dialogue.DialogueText.text);

		Click("Canvas/Dialogue/DialoguePanel/Skip");
		Assert.Equal(last, dialogue.DialogueText.text);
		Assert.False(dialogue.SkipButton.gameObject.activeSelf);
		Assert.True(dialogue.IUnderstandButton.gameObject.activeSelf);

		Click("Canvas/Dialogue/DialoguePanel/Close");
		Assert.False(dialogue.IsDialoguePanelActive());
	}
}
