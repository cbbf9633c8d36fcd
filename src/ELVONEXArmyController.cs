using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base of the sides of a battle (human, AI, online opponent): the player it plays and its squads.
/// </summary>
public class ELVONEXArmyController : MonoBehaviour
{
	public ELVONEX_PLAYER Player = ELVONEX_PLAYER.PLAYER1;

	[HideInInspector]
	public List<ELVONEXSquadController> MySquads = new List<ELVONEXSquadController>();

	public virtual void ChangePlayer(ELVONEX_PLAYER player)
	{
		Player = player;
	}

	protected void Start()
	{
		UpdateMySquads();
	}

	protected void Update()
	{
		UpdateMySquads();
	}

	/// <summary>
	/// Refills MySquads with the living squads of this army's player.
	/// </summary>
	private void UpdateMySquads()
	{
		MySquads.Clear();
		if (!ELVONEXWorldController.Get())
			return;
		foreach (ELVONEXSquadController squad in ELVONEXWorldController.Get().AllSquads)
		{
			if (squad && !squad.IsKilled && squad.Player == Player)
				MySquads.Add(squad);
		}
	}
}
