/*
 * Holds everything the player's save keeps: settings, scores, statistics, campaign, almanac and
 * achievement records. Merge folds another copy into this object in place, so merging is one-way,
 * and campaigns or achievements found only in the other copy are appended as they are.
 * GetMusicVolume and UpdateOnlyMultiGlobalStatistics protect callers from an out-of-range volume
 * and from a missing statistics block after loading.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The player's save, written with XmlSerializer (root element ELVONEXGameState).
/// </summary>
[System.Serializable]
public class ELVONEXGameState
{
	public string PlayerName = string.Empty;
	public string Language = string.Empty;
	public long ModifiedTime = 0;

	public bool AutoSignToCloud = true;
	public bool WasFirstSignedIn = false;

	public bool IsStartFromMap = false;
	public bool CanShowGoalsOnStart = true;
	public bool ShowHints = true;
	public float MusicVolume = 1.0f;

	public int CurrentMultiHighScore = 0;
	public int LastMultiHighScore = 0;
	public int MultiHighScoreDiff = 0;
	public int GlobalRankingPlace = 0;
	public int LastGlobalRankingPlace = 0;

	public ELVONEXGameplayStatistics GlobalStatistics = new ELVONEXGameplayStatistics();
	public ELVONEXGameplayStatistics OnlyMultiGlobalStatistics = new ELVONEXGameplayStatistics();

	public List<ELVONEXCampaignState> VisitedCampaigns = new List<ELVONEXCampaignState>();
	public ELVONEXAlmanachState AlmanachState = new ELVONEXAlmanachState();
	public List<string> ShownGlobalStuff = new List<string>();

	public List<string> LastChoosedItems = new List<string>();
	public List<string> LastChoosedItemsBySecondPlayer = new List<string>();

	public List<ATAchievements.Achievement> Achievements = new List<ATAchievements.Achievement>();

	public ELVONEXGameState()
	{

	}

	public float GetMusicVolume()
	{
		// A stored volume outside 0 to 1, for example 1.4, plays at 1.
		return Mathf.Clamp01(MusicVolume);
	}

	/// <summary>
	/// Saves written before the multiplayer statistics existed load without them.
	/// </summary>
	public void UpdateOnlyMultiGlobalStatistics()
	{
		if (OnlyMultiGlobalStatistics == null)
			OnlyMultiGlobalStatistics = new ELVONEXGameplayStatistics();
	}

	/// <summary>
	/// Merges another copy of the save (cloud or debug): flags use OR, counters take the larger
	/// value, an empty name or language is taken from the other copy, and records are merged by
	/// NameID (achievements by ID). The result is false if any nested merge fails.
	/// </summary>
	public bool Merge(ELVONEXGameState state)
	{
		if (state == null)
			return false;

		bool isValid = true;

		// Only an empty value is filled in; a non-empty local name or language wins even when the
		// other copy differs.
		if (PlayerName == string.Empty)
			PlayerName = state.PlayerName;
		if (Language == string.Empty)
			Language = state.Language;

		AutoSignToCloud = AutoSignToCloud || state.AutoSignToCloud;
		WasFirstSignedIn = WasFirstSignedIn || state.WasFirstSignedIn;

		// Keeps the later timestamp and the higher scores; MultiHighScoreDiff and the ranking
		// places are not merged and keep their local values.
		ModifiedTime = System.Math.Max(ModifiedTime, state.ModifiedTime);
		CurrentMultiHighScore = Mathf.Max(CurrentMultiHighScore, state.CurrentMultiHighScore);
		LastMultiHighScore = Mathf.Max(LastMultiHighScore, state.LastMultiHighScore);

		// Both statistics merges run even after one fails; a failure only clears isValid, and the
		// rest of the merge goes on.
		if (GlobalStatistics.Merge(state.GlobalStatistics) == false)
			isValid = false;

		if (OnlyMultiGlobalStatistics.Merge(state.OnlyMultiGlobalStatistics) == false)
			isValid = false;

		if (state.VisitedCampaigns != null)
		{
			foreach (ELVONEXCampaignState campaign in state.VisitedCampaigns)
			{
				bool found = false;
				// Linear search per incoming campaign, matched by NameID; campaigns with no local
				// match are appended after the loop.
				foreach (ELVONEXCampaignState myCampaign in VisitedCampaigns)
				{
					if (myCampaign.NameID == campaign.NameID)
					{
						if (myCampaign.Merge(campaign) == false)
							isValid = false;
						found = true;
						break;
					}
				}
				if (found == false)
					VisitedCampaigns.Add(campaign);
			}
		}

		// Only the other copy's discovered hints are passed to the almanac merge.
		if (state.AlmanachState != null && AlmanachState.Merge(state.AlmanachState.DiscoveredHints) == false)
			isValid = false;

		if (state.ShownGlobalStuff != null)
		{
			foreach (string shown in state.ShownGlobalStuff)
			{
				// Contains stops the other copy from adding entries already listed here.
				if (ShownGlobalStuff.Contains(shown) == false)
					ShownGlobalStuff.Add(shown);
			}
		}

		if (state.Achievements != null)
		{
			foreach (ATAchievements.Achievement achievement in state.Achievements)
			{
				// Entries with an empty ID are skipped so they are neither added nor matched.
				if (achievement == null || achievement.ID.Length == 0)
					continue;
				ATAchievements.Achievement mine = null;
				foreach (ATAchievements.Achievement myAchievement in Achievements)
				{
					if (myAchievement != null && myAchievement.ID == achievement.ID)
					{
						mine = myAchievement;
						break;
					}
				}
				if (mine == null)
				{
					Achievements.Add(achievement);
				}
				else
				{
					// Steps take the larger count and an unlocked state is never relocked: local 3
					// steps locked plus other 5 steps unlocked gives 5 steps unlocked.
					mine.CurrentSteps = Mathf.Max(mine.CurrentSteps, achievement.CurrentSteps);
					if (achievement.State == ATAchievements.Achievement.STATE.UNLOCKED)
						mine.State = ATAchievements.Achievement.STATE.UNLOCKED;
				}
			}
		}

		return isValid;
	}
}
