// Stands in for UnityEngine.Application and the RuntimePlatform and SystemLanguage enums.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
		LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, PS4 = 25, XboxOne = 27, tvOS = 31, Switch = 32
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
		Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
		Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
		Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = Hugarian
	}

	public static class Application
	{
		public static int targetFrameRate = -1;
		public static bool runInBackground;
		public static string version = "1.0";

		public static RuntimePlatform platform { get { return EngineHost.Platform; } }
		public static SystemLanguage systemLanguage { get { return EngineHost.Language; } }
		public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
		public static bool isConsolePlatform { get { return platform == RuntimePlatform.PS4 || platform == RuntimePlatform.XboxOne || platform == RuntimePlatform.Switch; } }
		public static bool isEditor { get { return platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.LinuxEditor; } }
		public static bool isPlaying { get { return true; } }
		/// <summary>
		/// Always this fixed value here; Unity returns the identifier set in the player settings.
		/// </summary>
		public static string bundleIdentifier { get { return "com.example.game"; } }
		public static string identifier { get { return bundleIdentifier; } }

		// The save folder: $GAME_DATA_DIR, else ~/.local/share/game-data.
		public static string persistentDataPath
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(dir))
					dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "game-data");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		public static string loadedLevelName { get { return EngineHost.loadedScene; } }
		public static int loadedLevel { get { return EngineHost.sceneNames.IndexOf(EngineHost.loadedScene); } }
		public static int levelCount { get { return EngineHost.sceneNames.Count; } }
		public static void LoadLevel(string name) { EngineHost.LoadScene(name); }
		public static void LoadLevel(int index) { EngineHost.LoadScene(EngineHost.sceneNames[index]); }
		/// <summary>
		/// Takes effect at the end of the current Frame on every platform; Unity ignores Quit in
		/// the Editor.
		/// </summary>
		public static void Quit() { EngineHost.quitPending = true; }
		/// <summary>
		/// Only logs the address here; Unity opens it with the system's default handler.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
	}
}
