using UnityEngine;

/// <summary>
/// A spawned sound: starts after its delay, fades in, fades out when asked, after FadeOutAfterTime
/// or when its owner is gone, eases a 3D source toward TargetMinDistance, and destroys itself when
/// it has finished.
/// </summary>
public class ELVONEXSoundObject : MonoBehaviour
{
	public bool Is3D;
	public bool doFadeOut;
	public float FadeOutSpeed = 1.0f;
	public float FadeOutAfterTime;
	public float TargetMinDistance = 1.0f;

	private AudioSource Source;
	private float Volume = 1.0f;
	private float Fade = 1.0f;
	private float FadeInTime;
	private float StartDelay;
	private float PlayTime;
	private bool IsStarted;
	private GameObject Owner;
	private bool HasOwner;

	/// <summary>
	/// Called by ELVONEXSoundManager right after the AudioSource is set up.
	/// </summary>
	public void Ini(float volume, float fadeInTime, float startDelay, bool is3D)
	{
		Source = GetComponent<AudioSource>();
		Volume = volume;
		FadeInTime = fadeInTime;
		StartDelay = startDelay;
		Is3D = is3D;
		Fade = fadeInTime > 0.0f ? 0.0f : 1.0f;
		TargetMinDistance = Source.minDistance;
		if (ELVONEXMainConfig.Get())
			TargetMinDistance = ELVONEXMainConfig.Get().AudioSettings.DefaultMinDistance;
		Source.minDistance = TargetMinDistance;
		Source.volume = Volume * Fade;
		if (StartDelay <= 0.0f)
			StartPlaying();
	}

	public float GetPitch()
	{
		return Source.pitch;
	}

	public void SetPitch(float pitch)
	{
		Source.pitch = pitch;
	}

	public void SetFadeOutWhenObjectGone(GameObject owner)
	{
		Owner = owner;
		HasOwner = true;
	}

	private void StartPlaying()
	{
		IsStarted = true;
		Source.Play();
	}

	void Update()
	{
		if (!Source)
			return;

		float dt = Time.unscaledDeltaTime;

		if (!IsStarted)
		{
			StartDelay -= dt;
			if (StartDelay > 0.0f)
				return;
			StartPlaying();
		}

		PlayTime += dt;

		if ((FadeOutAfterTime > 0.0f && PlayTime >= FadeOutAfterTime) || (HasOwner && (!Owner || !Owner.activeInHierarchy)))
			doFadeOut = true;

		if (doFadeOut)
		{
			Fade -= dt * FadeOutSpeed;
			if (Fade <= 0.0f)
			{
				Destroy(gameObject);
				return;
			}
		}
		else if (Fade < 1.0f)
		{
			Fade = Mathf.Min(1.0f, Fade + dt / FadeInTime);
		}
		Source.volume = Volume * Fade;

		if (Is3D)
			Source.minDistance = Mathf.Lerp(Source.minDistance, TargetMinDistance, Mathf.Clamp01(dt * 5.0f));

		if (!Source.isPlaying)
			Destroy(gameObject);
	}
}
