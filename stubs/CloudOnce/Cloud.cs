// Stands in for the CloudOnce cloud-save plug-in: the cloud variables are kept as files in a folder on
// this machine (Cloud.Host.Folder, default $CLOUDONCE_DIR or <temp>/CloudOnce) and the sign-in comes
// from a setting of the start (Cloud.Host.SignedIn, default $CLOUDONCE_SIGNED_IN == "1"), reported
// with the cloud's first use (Storage.Load).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SocialPlatforms;

namespace Trollpants.CloudOnce
{
	public static class Cloud
	{
		public static event Action<string[]> OnNewCloudValues;
		public static event Action<bool> OnCloudLoadComplete;
		public static event Action<bool> OnSignedInChanged;

		static bool started;

		static Cloud() { UnityEngine.EngineHost.Resetting += Host.Reset; }
		internal static readonly Dictionary<string, string> values = new Dictionary<string, string>();

		public static bool IsSignedIn { get; private set; }
		public static string PlayerID { get { return IsSignedIn ? Host.PlayerID : string.Empty; } }
		public static string PlayerDisplayName { get { return IsSignedIn ? Host.PlayerDisplayName : string.Empty; } }

		public static class Host
		{
			static bool signedIn = Environment.GetEnvironmentVariable("CLOUDONCE_SIGNED_IN") == "1";

			public static string Folder = Environment.GetEnvironmentVariable("CLOUDONCE_DIR") ?? Path.Combine(Path.GetTempPath(), "CloudOnce");
			public static string PlayerID = "local-player";
			public static string PlayerDisplayName = "Player";

			// Once the cloud is in use, a change is reported at once through OnSignedInChanged.
			public static bool SignedIn
			{
				get { return signedIn; }
				set
				{
					signedIn = value;
					if (started) Report();
				}
			}

			public static void Reset()
			{
				started = IsSignedIn = false;
				values.Clear();
				OnNewCloudValues = null;
				OnCloudLoadComplete = null;
				OnSignedInChanged = null;
			}
		}

		static void Report()
		{
			if (IsSignedIn == Host.SignedIn) return;
			IsSignedIn = Host.SignedIn;
			if (OnSignedInChanged != null) OnSignedInChanged(IsSignedIn);
		}

		public static void LoadUsers(string[] userIds, Action<IUserProfile[]> callback)
		{
			List<IUserProfile> users = new List<IUserProfile>();
			foreach (string id in userIds)
			{
				if (IsSignedIn && id == PlayerID) users.Add(new UserProfile(id));
			}
			callback(users.ToArray());
		}

		class UserProfile : IUserProfile
		{
			public UserProfile(string id) { this.id = id; }
			public string id { get; private set; }
		}

		public static class Storage
		{
			static string FileOf(string key) { return Path.Combine(Host.Folder, key + ".txt"); }

			// Reads the cloud copy; changed variables are reported through OnNewCloudValues, and the
			// load ends with OnCloudLoadComplete (false while signed out).
			public static void Load()
			{
				if (!started)
				{
					started = true;
					Report();
				}
				if (!IsSignedIn)
				{
					if (OnCloudLoadComplete != null) OnCloudLoadComplete(false);
					return;
				}
				List<string> changed = new List<string>();
				if (Directory.Exists(Host.Folder))
				{
					foreach (string file in Directory.GetFiles(Host.Folder, "*.txt"))
					{
						string key = Path.GetFileNameWithoutExtension(file);
						string v = File.ReadAllText(file);
						string old;
						if (!values.TryGetValue(key, out old) || old != v) changed.Add(key);
						values[key] = v;
					}
				}
				if (changed.Count > 0 && OnNewCloudValues != null) OnNewCloudValues(changed.ToArray());
				if (OnCloudLoadComplete != null) OnCloudLoadComplete(true);
			}

			public static void Save()
			{
				if (!IsSignedIn) return;
				Directory.CreateDirectory(Host.Folder);
				foreach (KeyValuePair<string, string> kv in values) File.WriteAllText(FileOf(kv.Key), kv.Value);
			}

			public static void DeleteAll()
			{
				foreach (string key in values.Keys)
				{
					if (IsSignedIn && File.Exists(FileOf(key))) File.Delete(FileOf(key));
				}
				values.Clear();
			}
		}
	}

	public static class CloudVariables
	{
		public static string save
		{
			get { string v; return Cloud.values.TryGetValue("save", out v) ? v : string.Empty; }
			set { Cloud.values["save"] = value; }
		}
	}

	public class Leaderboard
	{
		public readonly List<long> SubmittedScores = new List<long>();

		/// <summary>
		/// Scores are only added to SubmittedScores here; the CloudOnce leaderboard submits them to
		/// the platform's leaderboard service.
		/// </summary>
		public void SubmitScore(long score) { SubmittedScores.Add(score); }
	}

	public static class Leaderboards
	{
		public static readonly Leaderboard MultiplayerScores = new Leaderboard();
	}
}
