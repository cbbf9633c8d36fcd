using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The battles of a campaign; sits beside its ELVONEXCampaignDescription.
/// </summary>
public class ELVONEXBattlesList : MonoBehaviour
{
	public List<ELVONEXBattleDescription> Battles = new List<ELVONEXBattleDescription>();
}
