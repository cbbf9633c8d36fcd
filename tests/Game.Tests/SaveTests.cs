/*
 * Tests the game state controller's save cycle: a delayed write after a change, a write at quit,
 * loading on the next start, and merging a debug copy. It also covers plain or unreadable save
 * files, and the Android cloud copy that is merged at start and cleared by reset. Restart
 * simulates a fresh launch in the same process: it resets the engine, clears the controller's
 * private static WasDestroy flag by reflection, re-registers the scenes and loads the menu. Saves
 * are read back by Base64-decoding the file and searching the XML text.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SaveTests : GameTest
{
	static void Restart()
	{
		EngineHost.Reset();
		// A static field outlives the objects of the previous run, so it is cleared here before
		// the menu loads again. If the field is renamed, GetField returns null and this line
		// throws at run time.
		typeof(ELVONEXGameStateController).GetField("WasDestroy", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
		Scenes.Register();
		Load("main_menu");
	}

	[Fact]
	public void AChangeIsSavedAfterItsDelayAndAtQuitAndTheNextStartLoadsIt()
	{
		Load("main_menu");
		string file = Path.Combine(ELVONEXGameStateController.Get().GetSaveDir(), "save");
		InputField nick = ELVONEXMainMenuUI.Get().NickNameInputField;
		nick.text = "Zed";
		// Invoked by hand because assigning text raises only the value-changed event, not
		// end-edit.
		nick.onEndEdit.Invoke("Zed");
		EngineHost.Frames(30);
		// No file after 30 frames but one after 70 places the save delay between those two counts.
		Assert.False(File.Exists(file));
		EngineHost.Frames(40);
		string xml = Encoding.Default.GetString(Convert.FromBase64String(File.ReadAllText(file)));
		Assert.Contains("<PlayerName>Zed</PlayerName>", xml);

		// Both flags are changed just before quitting, yet after the restart they read false and
		// true while the nickname survives, so these flags do not carry over.
		ELVONEXGameStateController.Get().GameState.IsStartFromMap = true;
		ELVONEXGameStateController.Get().GameState.CanShowGoalsOnStart = false;
		EngineHost.Quit();
		Restart();

		ELVONEXGameState state = ELVONEXGameStateController.Get().GameState;
		Assert.Equal("Zed", ELVONEXMainMenuUI.Get().NickNameInputField.text);
		Assert.False(state.IsStartFromMap);
		Assert.True(state.CanShowGoalsOnStart);

		var debugCopy = new ELVONEXGameState();
		debugCopy.GlobalStatistics.Wins = 5;
		// With StateToMerge and DoMerge set, a single frame later the file already holds the
		// merged Wins of 5.
		ELVONEXGameStateController.Get().StateToMerge = debugCopy;
		ELVONEXGameStateController.Get().DoMerge = true;
		EngineHost.Frame();
		Assert.Contains("<Wins>5</Wins>", Encoding.Default.GetString(Convert.FromBase64String(File.ReadAllText(file))));
	}

	[Fact]
	public void APlainXmlSaveLoadsWithoutItsMultiplayerFieldsAndAnUnreadableOneGivesANewState()
	{
		var state = new ELVONEXGameState { PlayerName = "Cheat", CurrentMultiHighScore = 99 };
		state.OnlyMultiGlobalStatistics.Wins = 99;
		state.VisitedCampaigns.Add(new ELVONEXCampaignState { NameID = "campaign_part1", BeerCount = 7 });
		var xml = new StringWriter();
		new System.Xml.Serialization.XmlSerializer(typeof(ELVONEXGameState)).Serialize(xml, state);
		// A controller on a bare object is used only to get the save directory before any scene
		// loads.
		string dir = new GameObject().AddComponent<ELVONEXGameStateController>().GetSaveDir();
		Directory.CreateDirectory(dir);
		// Plain XML rather than Base64. The declared encoding is switched to utf-8 to match the
		// bytes File.WriteAllText writes.
		File.WriteAllText(Path.Combine(dir, "save"), xml.ToString().Replace("utf-16", "utf-8"));

		Load("main_menu");

		ELVONEXGameState loaded = ELVONEXGameStateController.Get().GameState;
		// From a plain XML save, the name and multiplayer fields come back at their defaults,
		// while the campaign's BeerCount of 7 is kept.
		Assert.Equal(string.Empty, loaded.PlayerName);
		Assert.Equal(0, loaded.OnlyMultiGlobalStatistics.Wins);
		Assert.Equal(0, loaded.CurrentMultiHighScore);
		Assert.Equal(7, loaded.VisitedCampaigns.Find(c => c.NameID == "campaign_part1").BeerCount);

		// An unreadable file gives a new state with no visited campaigns instead of a failed
		// start.
		File.WriteAllText(Path.Combine(dir, "save"), "not a save");
		Restart();
		Assert.Empty(ELVONEXGameStateController.Get().GameState.VisitedCampaigns);
	}

	[Fact]
	public void OnAndroidTheCloudCopyIsMergedAtStartUploadedAndClearedByReset()
	{
		EngineHost.Platform = RuntimePlatform.Android;
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(SaveRoot, "files"));
		string cloudFile = Path.Combine(SaveRoot, "cloud", "save.txt");
		Directory.CreateDirectory(Path.GetDirectoryName(cloudFile));
		var cloud = new ELVONEXGameState();
		cloud.GlobalStatistics.Wins = 3;
		cloud.VisitedCampaigns.Add(new ELVONEXCampaignState { NameID = "campaign_part2", IsUnlocked = true });
		var xml = new StringWriter();
		new System.Xml.Serialization.XmlSerializer(typeof(ELVONEXGameState)).Serialize(xml, cloud);
		// The cloud copy holds the XML with each double quote replaced by a bar, and the start-up
		// merge is expected to read it in this form. After loading, the same file holds Base64
		// instead.
		File.WriteAllText(cloudFile, xml.ToString().Replace('"', '|'));
		// The cloud host's folder is shared static state, so it is saved here and restored in
		// finally.
		string folder = Trollpants.CloudOnce.Cloud.Host.Folder;
		Trollpants.CloudOnce.Cloud.Host.Folder = Path.GetDirectoryName(cloudFile);
		Trollpants.CloudOnce.Cloud.Host.SignedIn = true;
		try
		{
			Load("main_menu");

			ELVONEXGameStateController gsc = ELVONEXGameStateController.Get();
			Assert.Equal(3, gsc.GameState.GlobalStatistics.Wins);
			Assert.True(gsc.GameState.VisitedCampaigns.Find(c => c.NameID == "campaign_part2").IsUnlocked);
			// With no name in either copy the nickname becomes Player, and the merged state is
			// uploaded back to the cloud file.
			Assert.Equal("Player", ELVONEXMainMenuUI.Get().NickNameInputField.text);
			string uploaded = Encoding.Default.GetString(Convert.FromBase64String(File.ReadAllText(cloudFile)));
			Assert.Contains("<PlayerName>Player</PlayerName>", uploaded);

			string local = Path.Combine(gsc.GetSaveDir(), "save");
			Assert.True(File.Exists(local));
			// ResetGame succeeds, deletes the local save and overwrites the cloud copy with one
			// that no longer holds the unlocked campaign.
			Assert.True(gsc.ResetGame());
			Assert.False(File.Exists(local));
			Assert.DoesNotContain("campaign_part2", Encoding.Default.GetString(Convert.FromBase64String(File.ReadAllText(cloudFile))));
		}
		finally
		{
			// Platform, sign-in and folder are restored even when an assertion fails.
			EngineHost.Reset();
			Trollpants.CloudOnce.Cloud.Host.SignedIn = false;
			Trollpants.CloudOnce.Cloud.Host.Folder = folder;
		}
	}

	[Fact]
	public void MergeCombinesCampaignsBattlesAndAchievementsByTheirIds()
	{
		var mine = new ELVONEXGameState { PlayerName = "Me" };
		mine.GlobalStatistics.Wins = 1;
		var myCampaign = new ELVONEXCampaignState { NameID = "campaign_part1", BeerCount = 30 };
		myCampaign.VisitedBattles.Add(new ELVONEXBattleState { NameID = "battle_1" });
		mine.VisitedCampaigns.Add(myCampaign);
		mine.Achievements.Add(new ATAchievements.Achievement { ID = "PARTY_STARTER", CurrentSteps = 5 });

		var cloud = new ELVONEXGameState { PlayerName = "Cloud", Language = "Polish" };
		cloud.GlobalStatistics.Wins = 4;
		var cloudCampaign = new ELVONEXCampaignState { NameID = "campaign_part1", IsUnlocked = true, IsFinished = true, BeerCount = 10 };
		cloudCampaign.VisitedBattles.Add(new ELVONEXBattleState { NameID = "battle_1", WasWon = true, IsJustWon = true });
		cloudCampaign.VisitedBattles.Add(new ELVONEXBattleState { NameID = "battle_2" });
		cloud.VisitedCampaigns.Add(cloudCampaign);
		cloud.VisitedCampaigns.Add(new ELVONEXCampaignState { NameID = "campaign_part2", IsUnlocked = true });
		cloud.Achievements.Add(new ATAchievements.Achievement { ID = "PARTY_STARTER", CurrentSteps = 2, State = ATAchievements.Achievement.STATE.UNLOCKED });
		cloud.Achievements.Add(new ATAchievements.Achievement { ID = "GENERICIDE", CurrentSteps = 9 });

		// Merge keeps this side's PlayerName, takes Language from the other side, and keeps the
		// larger Wins, 4.
		Assert.True(mine.Merge(cloud));

		Assert.Equal("Me", mine.PlayerName);
		Assert.Equal("Polish", mine.Language);
		Assert.Equal(4, mine.GlobalStatistics.Wins);
		Assert.Equal(2, mine.VisitedCampaigns.Count);
		// campaign_part1 is matched by NameID and gains the unlocked and finished flags, while
		// BeerCount keeps the larger 30.
		Assert.True(myCampaign.IsUnlocked && myCampaign.IsFinished);
		Assert.Equal(30, myCampaign.BeerCount);
		Assert.Equal(2, myCampaign.VisitedBattles.Count);
		// battle_1 is matched by NameID and gains both win flags, and battle_2 is appended.
		Assert.True(myCampaign.VisitedBattles[0].WasWon && myCampaign.VisitedBattles[0].IsJustWon);
		Assert.Equal(2, mine.Achievements.Count);
		// PARTY_STARTER is matched by ID: it keeps the larger 5 steps and takes the UNLOCKED
		// state, and GENERICIDE is appended.
		Assert.Equal(5, mine.Achievements[0].CurrentSteps);
		Assert.Equal(ATAchievements.Achievement.STATE.UNLOCKED, mine.Achievements[0].State);

		// A campaign refuses to merge with one that has a different NameID.
		Assert.False(myCampaign.Merge(new ELVONEXCampaignState { NameID = "campaign_part2" }));
		var partial = new ELVONEXGameState { GlobalStatistics = null };
		partial.ShownGlobalStuff.Add("hint");
		// With null GlobalStatistics, ShownGlobalStuff is still merged in, though Merge returns
		// false.
		Assert.False(mine.Merge(partial));
		Assert.Contains("hint", mine.ShownGlobalStuff);
	}
}
