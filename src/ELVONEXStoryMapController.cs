using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The campaign map: its battles, the player's squad walking between them along the marked path
/// tiles (the battle panel opens when it stops on an open battle), and the x the map scrolls to.
/// </summary>
public class ELVONEXStoryMapController : MonoBehaviour
{
	public ELVONEXSquadController CurrentSquad;
	public List<ELVONEXStoryMapBattleController> AllStoryMapBattles = new List<ELVONEXStoryMapBattleController>();

	[HideInInspector] public float MaxXVisiblePos = -666f;
	[HideInInspector] public float TargetPosX = -666f;
	[HideInInspector] public bool IsSomeFreshTarget = false;

	private bool Initialized = false;
	private ELVONEXTileController LastStopTile;

	void Start()
	{
		if (AllStoryMapBattles.Count == 0)
			AllStoryMapBattles.AddRange(FindObjectsOfType<ELVONEXStoryMapBattleController>());
		FindCurrentSquad();
		// The map is visible up to its furthest open battle.
		foreach (ELVONEXStoryMapBattleController battle in AllStoryMapBattles)
		{
			if (battle && battle.gameObject.activeInHierarchy && battle.transform.position.x > MaxXVisiblePos)
				MaxXVisiblePos = battle.transform.position.x;
		}
		// The squad stands where it last stopped in this campaign (a z of 666 means nowhere yet).
		ELVONEXCampaignState campaign = ELVONEXGameStateController.Get().CurrentCampaign;
		if (CurrentSquad && campaign != null && campaign.LastWorldMapPlayerPos.z != 666f)
			CurrentSquad = CurrentSquad.TeleportToTile(ELVONEXWorldController.Get().GetTileControllerAt(campaign.LastWorldMapPlayerPos), true);
		if (CurrentSquad)
			LastStopTile = CurrentSquad.SquadTile;
		Initialized = true;
	}

	/// <summary>
	/// A moving squad goes on as a new squad object, so the leading player's living squad is
	/// looked up again whenever the one held is gone.
	/// </summary>
	private void FindCurrentSquad()
	{
		if (CurrentSquad && !CurrentSquad.IsKilled)
			return;
		foreach (ELVONEXSquadController squad in ELVONEXWorldController.Get().AllSquads)
		{
			if (squad && !squad.IsKilled && squad.Player == ELVONEXWorldController.Get().GetLeadingPlayer())
			{
				CurrentSquad = squad;
				return;
			}
		}
	}

	void Update()
	{
		FindCurrentSquad();
		if (!CurrentSquad || CurrentSquad.IsDuringMovement || CurrentSquad.SquadTile == LastStopTile)
			return;
		LastStopTile = CurrentSquad.SquadTile;
		if (ELVONEXGameStateController.Get().CurrentCampaign != null)
			ELVONEXGameStateController.Get().CurrentCampaign.LastWorldMapPlayerPos = CurrentSquad.transform.position;
		foreach (ELVONEXStoryMapBattleController battle in AllStoryMapBattles)
		{
			if (battle && battle.Tile == LastStopTile && battle.gameObject.activeInHierarchy && ELVONEXStoryMapUI.Get())
				ELVONEXStoryMapUI.Get().ShowBattlePanel(battle.BattleNameID);
		}
	}

	public bool IsInitialized()
	{
		return Initialized;
	}

	/// <summary>
	/// The squad walks only onto enterable tiles that are marked path tiles or hold an open battle.
	/// </summary>
	public bool CanEnterTile(ELVONEXTileController fromTile, ELVONEXTileController toTile, ELVONEXSquadController squad)
	{
		if (!toTile.Enterable)
			return false;
		foreach (ELVONEXStoryMapBattleController battle in AllStoryMapBattles)
		{
			if (battle && battle.Tile == toTile)
				return battle.gameObject.activeInHierarchy;
		}
		return toTile.StoryMapPathController;
	}
}
