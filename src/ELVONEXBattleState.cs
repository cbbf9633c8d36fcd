/*
 * Saved progress of one battle: whether it was won, respect points, beer counts, achieved goals
 * and statistics. Merge combines two saved copies of the same battle, keeping the larger numbers
 * and the union of goals. SetWon marks the first win and tells the mission controller about it.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ELVONEXBattleState 
{
	public string NameID;

	public bool WasWon = false;
	public bool IsJustWon = false;

	public int PrevRespectPoints = 0;
	public int ObtainedRespectPoints = 0;

	public int TotalEarnedBeers = 0;
	public int BeersToEarn = 0;
	public List<ELVONEXMissionGoalState> AchievedGoals = new List<ELVONEXMissionGoalState>();
	public ELVONEXGameplayStatistics Statistics = new ELVONEXGameplayStatistics();

	public ELVONEXBattleState()
	{

	}

    /// <summary>
    /// Returns false without changes when the other copy is null or has a different NameID;
    /// otherwise returns false only if the statistics merge fails.
    /// </summary>
    public bool Merge(ELVONEXBattleState battle)
    {
        if (battle == null)
            return false;

        bool isValid = true;

        if (NameID != battle.NameID)
            return false;

        // Win flags are taken from the other copy only when it is won and this one is not, so an
        // IsJustWon from the other copy is ignored when this copy is already won.
        if (!WasWon && battle.WasWon)
        {
            WasWon = WasWon || battle.WasWon;
            IsJustWon = IsJustWon || battle.IsJustWon;
        }

        // Counters keep the larger of the two values, e.g. 3 and 5 beers gives 5;
        // PrevRespectPoints keeps this copy's value.
        ObtainedRespectPoints = Mathf.Max(ObtainedRespectPoints, battle.ObtainedRespectPoints);
        TotalEarnedBeers = Mathf.Max(TotalEarnedBeers, battle.TotalEarnedBeers);
        BeersToEarn = Mathf.Max(BeersToEarn, battle.BeersToEarn);

        if(AchievedGoals == null)
            AchievedGoals = new List<ELVONEXMissionGoalState>();

        if (battle.AchievedGoals != null)
        {
            foreach (ELVONEXMissionGoalState goal in battle.AchievedGoals)
            {
                bool already = false;
                foreach (ELVONEXMissionGoalState myGoal in AchievedGoals)
                {
                    // A goal with an empty NameID never matches, so it is always appended;
                    // appended goals are the same objects as in the other list.
                    if (goal.NameID.Length > 0 && goal.NameID == myGoal.NameID)
                    {
                        already = true;
                        break;
                    }
                }
                if (already == false)
                    AchievedGoals.Add(goal);
            }
        }

        if(Statistics==null)
            Statistics = new ELVONEXGameplayStatistics();
        if (battle.Statistics != null)
        {
            if (Statistics.Merge(battle.Statistics)==false)
                isValid = false;
        }
        return isValid;
    }

	public void SetWon()
	{
		// Only the first win sets IsJustWon and notifies the mission controller, and only if one
		// exists.
		if(WasWon == false)
		{
			WasWon = true;
			IsJustWon = true;
			
			if(ELVONEXMissionController.Get())
			{
				ELVONEXMissionController.Get().BattleIsJustWon = true;
			}
		}
	}
}
