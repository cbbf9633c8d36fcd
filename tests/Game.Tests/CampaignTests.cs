using System.IO;
using UnityEngine;
using Xunit;

public class CampaignTests : GameTest
{
	public CampaignTests()
	{
		Directory.CreateDirectory(SaveRoot);
	}

	[Fact]
	public void TheHumanSidesResultIsCountedOncePerBattle()
	{
		Load("battle_1");
		ELVONEXGameStateController gsc = ELVONEXGameStateController.Get();
		ELVONEXWorldController world = ELVONEXWorldController.Get();
		ELVONEXGameplayStatistics battle = world.BattleState.Statistics, global = gsc.GameState.GlobalStatistics;
		Assert.Equal("campaign_map", gsc.CurrentCampaign.NameID);
		Assert.Equal(1, battle.Visits);
		Assert.Equal(1, global.Escapes);

		world.FinishedGame = true;
		world.GameResult = ELVONEX_GAMERESULTTYPE.PLAYER1WINS;
		gsc.UpdateStatisticsAfterBattle();
		gsc.UpdateStatisticsAfterBattle();
		Assert.Equal(1, battle.Wins);
		Assert.Equal(1, global.Wins);
		Assert.Equal(0, global.Escapes);

		Load("battle_1");
		world = ELVONEXWorldController.Get();
		world.GetComponent<ELVONEXHumanArmyController>().ChangePlayer(ELVONEX_PLAYER.PLAYER2);
		world.FinishedGame = true;
		world.GameResult = ELVONEX_GAMERESULTTYPE.PLAYER1WINS;
		gsc.UpdateStatisticsAfterBattle();
		Assert.Equal(2, battle.Visits);
		Assert.Equal(1, battle.Wins);
		Assert.Equal(1, battle.Loses);
		Assert.Equal(0, global.Escapes);

		Load("battle_1");
		gsc.UpdateStatisticsAfterBattle();
		Assert.Equal(1, global.Escapes);
	}
}
