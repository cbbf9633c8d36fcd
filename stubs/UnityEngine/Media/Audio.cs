// Stands in for UnityEngine audio (AudioClip, AudioSource, AudioListener): nothing is heard. A source records what it was
// last told to play; isPlaying holds until the clip's length has passed in unscaled time (or forever when looping) or Stop.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public int samples;
		public int channels = 1;
		public int frequency = 44100;

		public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

		/// <summary>
		/// Arguments are not checked: Unity throws for a non-positive length, channel count or
		/// frequency, while here they are stored as given, and a frequency of 0 gives a length of
		/// 0.
		/// </summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip c = new AudioClip();
			c.name = name;
			c.samples = lengthSamples;
			c.channels = channels;
			c.frequency = frequency;
			return c;
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		public float spatialBlend;
		public float minDistance = 1f;
		public float maxDistance = 500f;
		public float panStereo;
		public int priority = 128;
		bool playing, paused;
		float start, end, oneShotEnd = float.NegativeInfinity;

		public AudioClip lastPlayedClip { get; private set; }

		static float Now { get { return Time.unscaledTime; } }

		public bool isPlaying { get { return !paused && playing && (loop || Now < end) || Now < oneShotEnd; } }
		public float time { get { return playing ? Now - start : 0f; } set { start = Now - value; } }

		public void Play()
		{
			playing = clip != null;
			paused = false;
			start = Now;
			end = playing ? start + clip.length : start;
			lastPlayedClip = clip;
		}

		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip == null)
				return;
			oneShotEnd = Mathf.Max(oneShotEnd, Now + clip.length);
			lastPlayedClip = clip;
		}

		public void Stop()
		{
			playing = paused = false;
			oneShotEnd = float.NegativeInfinity;
		}

		public void Pause()
		{
			if (!playing || paused)
				return;
			paused = true;
			end -= Now;
		}

		public void UnPause()
		{
			if (!paused)
				return;
			paused = false;
			end += Now;
		}
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
		public static bool pause;
	}
}
