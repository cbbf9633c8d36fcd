using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using Xunit;

public class StoryMapTests : GameTest
{
	static List<Vector3> Path(Vector3 from, Vector3 to)
	{
		ELVONEXWorldController world = ELVONEXWorldController.Get();
		var evaluator = new ELVONEXFindPathCostEvaluatorForStoryMap { Squad = world.StoryMapController.CurrentSquad };
		return world.WalkingGraph.FindPath(world.CalculateIndexOfPositon(from), world.CalculateIndexOfPositon(to), ELVONEX_PLAYER.PLAYER1, 1f, evaluator, 0f)
			.Select(step => step.Vertex.Position).ToList();
	}

	[Fact]
	public void SquadWalksOnlyTheMarkedPathAndOpenBattles()
	{
		EnterMap();
		Vector3 start = new Vector3(-3, 0, 0);
		Assert.True(ELVONEXWorldController.IsStoryMap);
		Assert.Equal(start, ELVONEXWorldController.Get().StoryMapController.CurrentSquad.transform.position);

		// Steps cost their own length: the straight way, not the equally long diagonal trail.
		Assert.Equal(new List<Vector3> { new Vector3(-2, 0, 0), new Vector3(-1, 0, 0) }, Path(start, new Vector3(-1, 0, 0)));
		Assert.Empty(Path(start, new Vector3(-3, 1, 0)));

		// A closed battle blocks its tile: the squad goes round by the trail, or can't reach it at all.
		GameObject.Find("World/battle_1").SetActive(false);
		List<Vector3> around = Path(start, new Vector3(1, 0, 0));
		Assert.Contains(new Vector3(0, -1, 0), around);
		Assert.DoesNotContain(new Vector3(0, 0, 0), around);
		GameObject.Find("World/battle_2").SetActive(false);
		Assert.Empty(Path(start, new Vector3(4, 0, 0)));
	}

	[Fact]
	public void SquadStandsWhereItLastStoppedWhenTheMapOpensAgain()
	{
		EnterMap();
		ELVONEXSquadController squad = ELVONEXWorldController.Get().StoryMapController.CurrentSquad;
		squad.StartMovement(Path(new Vector3(-3, 0, 0), new Vector3(4, 0, 0)), squad.PeopleHPSum);
		EngineHost.Frames(600);
		// Opened again as the main menu opens it.
		ELVONEXGameStateController.Get().LoadCampaign("campaign_part1");
		EngineHost.Frames(60);
		squad = ELVONEXWorldController.Get().StoryMapController.CurrentSquad;
		Assert.Equal(new Vector3(4, 0, 0), squad.transform.position);
		Assert.All(squad.People, person => Assert.True(Mathf.Abs(person.transform.position.x - 4f) < 0.5f));

		// A move from there: the squad walks back to the tile east of battle_1.
		squad.StartMovement(Path(new Vector3(4, 0, 0), new Vector3(1, 0, 0)), squad.PeopleHPSum);
		EngineHost.Frames(600);
		Assert.Equal(new Vector3(1, 0, 0), ELVONEXWorldController.Get().StoryMapController.CurrentSquad.transform.position);
	}

	[Fact]
	public void PostProcessSwitcherShowsTheCurrentSet()
	{
		EnterMap();
		var switcher = Object.FindObjectOfType<ELVONEXPostProcessSwitcher>();
		GameObject sun = switcher.PostProcessSets[0].ObjectsToShow[0], rain = switcher.PostProcessSets[1].ObjectsToShow[0];
		PostEffectsBase[] effects = Camera.main.GetComponents<PostEffectsBase>();
		Assert.True(rain.activeSelf && effects[1].enabled);
		Assert.False(sun.activeSelf || effects[0].enabled);

		switcher.CurrrentPostProcessSetID = "sunny_day";
		EngineHost.Frame();
		Assert.True(sun.activeSelf && effects[0].enabled);
		Assert.False(rain.activeSelf || effects[1].enabled);

		// With rain off in the settings, a switcher asked for rain shows the sunny day.
		switcher.CurrrentPostProcessSetID = "rain";
		EngineHost.Frame();
		ELVONEXMainConfig.Get().GraphicsSettings.RainEnabled = false;
		var second = new GameObject("PostProcess2").AddComponent<ELVONEXPostProcessSwitcher>();
		second.PostProcessSets = switcher.PostProcessSets;
		second.CurrrentPostProcessSetID = "rain";
		EngineHost.Frame();
		Assert.True(sun.activeSelf && effects[0].enabled);
		Assert.False(rain.activeSelf);

		// At half the music volume the rain's ambient settles at half its own level, 0.6.
		ELVONEXGameStateController.Get().GameState.MusicVolume = 0.5f;
		EngineHost.Frames(300);
		Assert.Equal(0.3f, rain.GetComponentInChildren<AudioSource>(true).volume, 2);
	}
}
