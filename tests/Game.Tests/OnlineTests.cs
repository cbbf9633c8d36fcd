/*
 * Plays online matches from the main menu through setup, battle start, rematch and abandon, acting
 * as the opponent through the network host's room, instantiate and RPC delivery calls. The
 * constructor sends console output into a string buffer, so every RPC this side prints can be
 * matched by text afterwards. Dispose puts the original writer back before the base cleanup. Each
 * test calls ToSetup first, then Ready and OpponentReady to exchange readiness and start times.
 * SentStartTime reads back the start time this side announced.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// An online match: the test plays the opponent through the Photon stand-in's host API;
// the RPCs this side sends are read from the console, where the stand-in prints them.
public class OnlineTests : GameTest, IDisposable
{
	/// <summary>
	/// Kept so Dispose can restore the real console; Console.SetOut is process-wide, so without
	/// this every later test would keep writing into this test's buffer.
	/// </summary>
	readonly TextWriter console = Console.Out;
	/// <summary>
	/// Collects all console output since construction, so the assertions on sent RPCs see every
	/// message in the test, not only the latest one.
	/// </summary>
	readonly StringWriter sent = new StringWriter();

	public OnlineTests()
	{
		Directory.CreateDirectory(SaveRoot);
		Console.SetOut(sent);
	}

	void IDisposable.Dispose()
	{
		// The console is restored before the base Dispose, so any output from that cleanup reaches
		// the real console again.
		Console.SetOut(console);
		Dispose();
	}

	// From the main menu's online Play to the setup phase, the opponent joining once the battle is loaded.
	// A guest is in the master's room before the battle starts, and the master's NetController comes after.
	static void ToSetup(bool guest = false)
	{
		Click(ELVONEXMainMenuUI.Get().MultiplayerButton.gameObject);
		Click(ELVONEXMainMenuUI.Get().MCM_OnlineButton.gameObject);
		Click(ELVONEXMainMenuUI.Get().MCBP_PlayButton.gameObject);
		// A guest joins once before the battle loads; the JoinRoom call below then passes !guest,
		// so a guest joins twice with false and a master joins once with true.
		if (guest)
			PhotonNetwork.Host.JoinRoom(false);
		EngineHost.Frames(30);
		PhotonNetwork.Host.JoinRoom(!guest);
		EngineHost.Frames(120);
		if (guest)
			PhotonNetwork.Host.Instantiate("NetController");
		// After the splash is dismissed, 120 frames pass, leaving the setup phase's ready button
		// usable for the caller.
		Click(ELVONEXIngameUI.Get().PrepareSplashButton.gameObject);
		EngineHost.Frames(120);
	}

	static void Ready()
	{
		Click(ELVONEXMainSetupPhaseController.Get().SetupPhaseReadyButton);
	}

	static void OpponentReady(double startTime)
	{
		// Delivered as the opponent in this order: readiness, scene preparation, then its start
		// time. The time uses the invariant culture, so 12.5 goes out as "12.5" and not "12,5"
		// under a comma-decimal locale.
		PhotonNetwork.Host.DeliverRpc("OnSetupPhaseOpponentIsReady");
		PhotonNetwork.Host.DeliverRpc("PrepareSceneToBattle");
		PhotonNetwork.Host.DeliverRpc("OnOpponentLoaded", startTime.ToString(CultureInfo.InvariantCulture));
	}

	double SentStartTime()
	{
		// Parses the token after the first OnOpponentLoaded line in the captured output. Call it
		// only after that RPC was printed: with no match the group is empty and double.Parse
		// throws.
		return double.Parse(Regex.Match(sent.ToString(), @"RPC OnOpponentLoaded (\S+)").Groups[1].Value, CultureInfo.InvariantCulture);
	}

	static ELVONEXGameplayStatistics SavedMultiStatistics()
	{
		// The save file is Base64 text of the serialized state XML, decoded here with the default
		// encoding before deserializing.
		string file = Path.Combine(ELVONEXGameStateController.Get().GetSaveDir(), "save");
		string xml = Encoding.Default.GetString(Convert.FromBase64String(File.ReadAllText(file)));
		var state = (ELVONEXGameState)new System.Xml.Serialization.XmlSerializer(typeof(ELVONEXGameState)).Deserialize(new StringReader(xml));
		return state.OnlyMultiGlobalStatistics;
	}

	[Fact]
	public void BothSidesCountDownInTheWaitingBoxToTheLaterStartTimeThenTimeRunsAtGameSpeed()
	{
		Load("main_menu");
		ToSetup();
		// Exactly one description RPC is expected by the time setup is reached, so a second send
		// fails the test here.
		Assert.Single(Regex.Matches(sent.ToString(), "RPC OnOpponentDescription"));
		Ready();
		// The announced start time must fall 5.0 to 5.02 seconds after this moment; the small
		// slack covers the one frame stepped before the RPC is read.
		double readyTime = PhotonNetwork.time;
		EngineHost.Frame();
		double mine = SentStartTime();
		Assert.InRange(mine - readyTime, 5.0, 5.02);

		// Set before the start so the last check can see timeScale follow it. The opponent starts
		// half a second later than this side, and the countdown runs to that later time.
		ELVONEXMainConfig.Get().GameplaySettings.GameSpeed = 1.5f;
		OpponentReady(mine + 0.5);
		EngineHost.Frames(2);
		ELVONEXGenericMessageBox box = ELVONEXNetArmyController.Get().MultiWaitingBox;
		Assert.True(box.gameObject.activeSelf);
		// Worked case: just after the RPCs, about 5.5 seconds remain to mine + 0.5, shown as
		// "6...". At mine + 0.45 only 0.05 seconds remain, shown as "1...".
		Assert.Equal("6...", box.ContentText.text);
		while (PhotonNetwork.time < mine + 0.45)
			EngineHost.Frame();
		Assert.Equal("1...", box.ContentText.text);
		// Game time stays frozen while the waiting box counts down.
		Assert.Equal(0f, Time.timeScale);

		// Six more frames are expected to pass the later start time. The box is then gone and time
		// runs at the configured 1.5.
		EngineHost.Frames(6);
		Assert.Null(ELVONEXNetArmyController.Get().MultiWaitingBox);
		Assert.Equal(1.5f, Time.timeScale);
	}

	[Fact]
	public void AGuestPlaysPlayer2ThroughTheMastersNetControllerAndSendsItsDescriptionAndStartTime()
	{
		Load("main_menu");
		ToSetup(true);
		Ready();
		EngineHost.Frame();
		// The guest's army is PLAYER2 even though it plays through the NetController instantiated
		// by ToSetup.
		Assert.Equal(ELVONEX_PLAYER.PLAYER2, UnityEngine.Object.FindObjectOfType<ELVONEXHumanArmyController>().Player);
		Assert.Contains("RPC OnOpponentDescription", sent.ToString());
		Assert.Contains("RPC OnOpponentLoaded", sent.ToString());
	}

	[Fact]
	public void ARematchAskedAtTheEndReloadsTheBattleOnTheSameConnectionOnceTheOpponentAccepts()
	{
		Load("main_menu");
		ToSetup();
		Ready();
		OpponentReady(0);
		EngineHost.Frames(400);
		// The opponent's KillPeople RPC with these arguments is expected to end the match within
		// 200 frames and bring up the success splash with its rematch button.
		PhotonNetwork.Host.DeliverRpc("KillPeople", "10000001", "10", "10", "true");
		EngineHost.Frames(200);

		Click(ELVONEXIngameUI.Get().SuccessSplashRematchButton.gameObject);
		// The request carries False and the scene name, and the accept echoes both. The battle
		// then reloads unfinished on the same connection.
		Assert.Contains("RPC OnRequestRematch False multi_battle", sent.ToString());
		PhotonNetwork.Host.DeliverRpc("OnAcceptRematch", "false", "multi_battle");
		EngineHost.Frames(60);
		Assert.False(ELVONEXWorldController.Get().FinishedGame);
		Assert.True(PhotonNetwork.connected);
	}

	[Fact]
	public void OpponentsAbandonIsAWinSavedAtOnceAndTheNextMatchStartsClean()
	{
		Load("main_menu");
		ToSetup();
		Ready();
		OpponentReady(0);
		EngineHost.Frames(400);

		// No frame is stepped: the win must already be finished and written to disk, so the save
		// read next holds one win and no escape.
		PhotonNetwork.Host.DeliverRpc("OnOpponentAbandoned");
		Assert.True(ELVONEXWorldController.Get().FinishedGame);
		ELVONEXGameplayStatistics saved = SavedMultiStatistics();
		Assert.Equal(1, saved.Wins);
		Assert.Equal(0, saved.Escapes);

		// The opponent leaving the room afterwards must not alter the result. Closing the splash
		// then returns to the menu.
		PhotonNetwork.Host.OpponentLeaves();
		EngineHost.Frames(200);
		Click(ELVONEXIngameUI.Get().SuccessSplashCloseButton.gameObject);
		EngineHost.Frames(60);
		Assert.NotNull(ELVONEXMainMenuUI.Get());
		// Only the opponent abandoned, so this side never sends an abandon RPC of its own.
		Assert.DoesNotContain("RPC OnOpponentAbandoned", sent.ToString());
		// The in-memory statistics still show a single win back at the menu, so the abandon is not
		// counted twice.
		Assert.Equal(1, ELVONEXGameStateController.Get().GameState.OnlyMultiGlobalStatistics.Wins);

		// A second match in the same test reaches a usable ready button, so nothing left from the
		// abandoned match blocks setup.
		ToSetup();
		Assert.True(ELVONEXMainSetupPhaseController.Get().SetupPhaseReadyButton.activeSelf);
	}

	[Fact]
	public void LeavingAnUnfinishedMatchSendsTheAbandonAndKeepsTheEscape()
	{
		Load("main_menu");
		ToSetup();
		Ready();
		OpponentReady(0);
		EngineHost.Frames(400);

		// Exit asks for confirmation, and two frames let the message box appear before its Yes
		// button is clicked.
		Click(ELVONEXIngameUI.Get().ExitButton);
		EngineHost.Frames(2);
		Click(ELVONEXGenericMessageBox.GetCurrentMessageBox().YesButton.gameObject);
		// Confirming sends the abandon RPC and marks this side as the one who abandoned.
		Assert.Contains("RPC OnOpponentAbandoned", sent.ToString());
		Assert.True(ELVONEXNetController.Get().IAbandoned);
		EngineHost.Frames(60);
		Assert.NotNull(ELVONEXMainMenuUI.Get());
		ELVONEXGameplayStatistics stats = ELVONEXGameStateController.Get().GameState.OnlyMultiGlobalStatistics;
		Assert.Equal(0, stats.Wins);
		// Leaving an unfinished match counts as one escape and no win.
		Assert.Equal(1, stats.Escapes);
	}
}
