/*
 * Scene component holding the configured campaigns and the battle lists for local and online
 * multiplayer, with helpers that pick the list for the current mode or filter online battles for
 * free accounts.
 */
using UnityEngine;
using System.Collections.Generic;


[System.Serializable]
public class ELVONEXCampaignsList : MonoBehaviour 
{
	[Header("Remember to update MainConfig - Internal MatchMaking Version")]
	public List<ELVONEXCampaignDescription> Campaigns = new List<ELVONEXCampaignDescription>();
	public List<ELVONEXBattleDescription> LocalMultiBattles = new List<ELVONEXBattleDescription>();
	public List<ELVONEXBattleDescription> OnlineMultiBattles = new List<ELVONEXBattleDescription>();
	/// <summary>
	/// Free accounts get a new list with only the battles marked available to them, skipping null
	/// entries. Otherwise, or without a game state controller, the stored list itself is returned,
	/// so changes to it alter the configured list.
	/// </summary>
	public List<ELVONEXBattleDescription> GetOnlyAvailableOnlineMultiBattles()
	{
		if(ELVONEXGameStateController.Get()&&ELVONEXGameStateController.Get().IsFreeAccount())
		{
			List<ELVONEXBattleDescription> res = new List<ELVONEXBattleDescription>();
			foreach (ELVONEXBattleDescription tempBattle in OnlineMultiBattles)
			{
				if(tempBattle)
				{
					if(tempBattle.AvailableOnFreeAccountStatus)
						res.Add(tempBattle);
				}
			}
			return res;
		}
		return OnlineMultiBattles;
	}
	public List<ELVONEXBattleDescription> GetMultiBattlesForCurrentMode()
	{
		if(ELVONEXGameStateController.IsLocalMultiplayer())
			return LocalMultiBattles;
		return OnlineMultiBattles;
	}
}
