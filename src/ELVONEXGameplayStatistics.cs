/*
 * Per-battle counters for visits, results, kills and seized tiles, with a Merge that keeps the
 * larger value of each.
 */
using UnityEngine;

[System.Serializable]
public class ELVONEXGameplayStatistics
{
	public bool WasInitialized = false;
	public int Visits = 0;
	public int Wins = 0;
	public int Loses = 0;
	public int Draws = 0;
	public int Escapes = 0;
	
	public float TotalSingleKills = 0;
	public float TotalMultiKills = 0;
    public float EnemyKills = 0;
    public float MyKills = 0;
	public int SeizedTiles = 0;

    /// <summary>
    /// Static, so it is shared by all instances: after the first merge anywhere in the running
    /// game, Escapes follows a stricter rule.
    /// </summary>
    private static bool WasFirstMerge = false;

	/// <summary>
	/// Returns false only for null; WasInitialized keeps this copy's value.
	/// </summary>
	public bool Merge(ELVONEXGameplayStatistics stat)
	{
        if (stat == null)
            return false;

        Visits = Mathf.Max(Visits, stat.Visits);
        Wins = Mathf.Max(Wins, stat.Wins);
        Loses = Mathf.Max(Loses, stat.Loses);
        Draws = Mathf.Max(Draws, stat.Draws);

        // Escapes is raised on the first merge, while it is 0 or less, or when the other copy is
        // ahead by at least 2; e.g. after the first merge 3 against 4 stays 3, while 3 against 5
        // becomes 5.
        if (!WasFirstMerge || Escapes <= 0 || stat.Escapes - Escapes >= 2)
        {
            Escapes = Mathf.Max(Escapes, stat.Escapes);
        }

        TotalSingleKills = Mathf.Max(TotalSingleKills, stat.TotalSingleKills);
        TotalMultiKills = Mathf.Max(TotalMultiKills, stat.TotalMultiKills);
        EnemyKills = Mathf.Max(EnemyKills, stat.EnemyKills);
        MyKills = Mathf.Max(MyKills, stat.MyKills);
        SeizedTiles = Mathf.Max(SeizedTiles, stat.SeizedTiles);

        WasFirstMerge = true;
        return true;
	}
}
