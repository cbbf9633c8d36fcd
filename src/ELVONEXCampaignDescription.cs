using UnityEngine;

/// <summary>
/// A campaign; its object name is the campaign NameID and the story-map scene name.
/// </summary>
public class ELVONEXCampaignDescription : MonoBehaviour
{
	public ELVONEXBattleDescription FirstBattleToPlay;
	public ELVONEXBattleDescription RequiredWinBattleToUnlock;
	public ELVONEXBattleDescription RequiredWinBattleToFinish;
	public int FreeBeerOnStart = 0;

	public static void UnlockCampaing(ELVONEXCampaignDescription cd, ELVONEXCampaignState state)
	{
		state.IsUnlocked = true;
		GiveFreeBeerOnStart(cd, state);
	}

	public static void GiveFreeBeerOnStart(ELVONEXCampaignDescription cd, ELVONEXCampaignState state)
	{
		state.BeerCount += cd.FreeBeerOnStart;
	}
}
