// Stands in for UnityEngine.ParticleSystem: no particles; play state and settings are kept.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public struct MainModule
		{
			readonly ParticleSystem system;

			internal MainModule(ParticleSystem system) { this.system = system; }

			public float duration { get { return system.duration; } set { system.duration = value; } }
			public bool loop { get { return system.loop; } set { system.loop = value; } }
			/// <summary>
			/// Unity types these start values as MinMaxCurve and startColor as MinMaxGradient; here
			/// each holds one plain constant.
			/// </summary>
			public float startLifetime { get { return system.startLifetime; } set { system.startLifetime = value; } }
			public float startSpeed { get { return system.startSpeed; } set { system.startSpeed = value; } }
			public float startSize { get { return system.startSize; } set { system.startSize = value; } }
			public float startRotation { get { return system.startRotation; } set { system.startRotation = value; } }
			public Color startColor { get { return system.startColor; } set { system.startColor = value; } }
			public float simulationSpeed { get { return system.playbackSpeed; } set { system.playbackSpeed = value; } }
		}

		public struct EmissionModule
		{
			readonly ParticleSystem system;

			internal EmissionModule(ParticleSystem system) { this.system = system; }

			public bool enabled { get { return system.emissionEnabled; } set { system.emissionEnabled = value; } }
		}

		public float duration = 5f;
		public bool loop = true;
		public bool playOnAwake = true;
		public float startLifetime = 5f;
		public float startSpeed = 5f;
		public float startSize = 1f;
		public float startRotation;
		public Color startColor = Color.white;
		public float playbackSpeed = 1f;
		bool emissionEnabled = true;
		bool playing, paused;

		public MainModule main { get { return new MainModule(this); } }
		public EmissionModule emission { get { return new EmissionModule(this); } }
		public bool isPlaying { get { return playing && !paused; } }
		public bool isPaused { get { return paused; } }
		public bool isStopped { get { return !playing; } }

		/// <summary>
		/// withChildren is ignored here; Unity by default also plays, pauses or stops child
		/// systems.
		/// </summary>
		public void Play(bool withChildren = true) { playing = true; paused = false; }
		public void Pause(bool withChildren = true) { if (playing) paused = true; }
		public void Stop(bool withChildren = true) { playing = paused = false; }
		public void Clear(bool withChildren = true) { }
	}
}
