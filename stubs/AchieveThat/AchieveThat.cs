// Stands in for the AchieveThat achievements plug-in: the achievement calls are recorded in memory
// (ATAchievements.Steps / Unlocked) instead of going to a platform service.
using System.Collections.Generic;
using UnityEngine;

public class AchieveThat : MonoBehaviour
{
	static AchieveThat instance;

	public ATAchievements Achievements = new ATAchievements();
	public GameObject FakeSarverPrefab;

	public static AchieveThat Get()
	{
		if (!instance) instance = FindObjectOfType<AchieveThat>();
		return instance;
	}
}

public class ATAchievements
{
	public readonly Dictionary<string, int> Steps = new Dictionary<string, int>();
	public readonly List<string> Unlocked = new List<string>();

	public void SetSteps(string id, int steps) { Steps[id] = steps; }

	public void Unlock(string id)
	{
		if (!Unlocked.Contains(id)) Unlocked.Add(id);
	}

	[System.Serializable]
	public class Achievement
	{
		public enum TYPE { REGULAR, INCREMENTAL }
		public enum STATE { HIDDEN, REVEALED, UNLOCKED }

		public string ID = string.Empty;
		public string Name = string.Empty;
		public string Description = string.Empty;
		public int XpValue;
		public int TotalSteps;
		public int CurrentSteps;
		public TYPE Type;
		public STATE State;
	}
}

// The achievement definitions of the game (kept on the AchieveThat prefab's FakeSarverPrefab).
public class ATFakeSarver : MonoBehaviour
{
	public List<ATAchievements.Achievement> Achievements = new List<ATAchievements.Achievement>();

	public ATAchievements.Achievement GetAchievement(string id) { return Achievements.Find(a => a.ID == id); }
}
