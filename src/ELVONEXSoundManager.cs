using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Always present: Get() creates a persistent manager when none exists. It spawns sound objects
/// (an AudioSource with ELVONEXSoundObject); a new sound of a named group fades out the previous
/// one of that group.
/// </summary>
public class ELVONEXSoundManager : MonoBehaviour
{
	private static ELVONEXSoundManager Instance;

	private Dictionary<string, ELVONEXSoundObject> SoundsByGroup = new Dictionary<string, ELVONEXSoundObject>();

	public static ELVONEXSoundManager Get()
	{
		if (!Instance)
		{
			GameObject go = new GameObject("ELVONEXSoundManager");
			Instance = go.AddComponent<ELVONEXSoundManager>();
		}
		return Instance;
	}

	void Awake()
	{
		if (Instance && Instance != this)
		{
			Destroy(gameObject);
			return;
		}
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	public GameObject SpawnRandomSound(AudioClip[] clips, Vector3 position, float volume, bool is3D, bool loop, float fadeInTime = 0.0f, float startDelay = 0.0f, string soundGroup = "", bool doPitch = false, bool keepOnSceneLoad = false)
	{
		if (clips == null || clips.Length == 0)
			return null;

		return SpawnSound(clips[Random.Range(0, clips.Length)], position, volume, is3D, loop, fadeInTime, startDelay, soundGroup, doPitch, keepOnSceneLoad);
	}

	public GameObject SpawnSound(AudioClip clip, Vector3 position, float volume, bool is3D, bool loop, float fadeInTime = 0.0f, float startDelay = 0.0f, string soundGroup = "", bool doPitch = false, bool keepOnSceneLoad = false)
	{
		if (!clip)
			return null;

		GameObject go = new GameObject("Sound_" + clip.name);
		go.transform.position = position;
		if (keepOnSceneLoad)
			DontDestroyOnLoad(go);

		AudioSource source = go.AddComponent<AudioSource>();
		source.clip = clip;
		source.loop = loop;
		source.spatialBlend = is3D ? 1.0f : 0.0f;
		source.pitch = doPitch ? Random.Range(0.9f, 1.1f) : 1.0f;

		ELVONEXSoundObject soundObject = go.AddComponent<ELVONEXSoundObject>();
		soundObject.Ini(volume, fadeInTime, startDelay, is3D);

		if (!string.IsNullOrEmpty(soundGroup))
		{
			ELVONEXSoundObject previous;
			if (SoundsByGroup.TryGetValue(soundGroup, out previous) && previous)
				previous.doFadeOut = true;
			SoundsByGroup[soundGroup] = soundObject;
		}

		return go;
	}

	/// <summary>
	/// Plays the list of that type from the sound library on the config object.
	/// </summary>
	public void PlaySoundType(string soundType)
	{
		if (!ELVONEXMainConfig.Get())
			return;

		ELVONEXSoundPlayer library = ELVONEXMainConfig.Get().GetComponent<ELVONEXSoundPlayer>();
		if (library)
			library.PlaySoundFromList(soundType);
	}
}
