using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays frame animations on SpriteRendererToAnimate. Animations are grouped (for example one group
/// per portal colour); StartAnimation picks one of the current group.
/// </summary>
public class ELVONEXComplexSpriteAnimator : MonoBehaviour
{
	[System.Serializable]
	public class SpriteAnimation
	{
		public string GroupID = string.Empty;
		public string Name = string.Empty;
		public Sprite[] Frames = {};
		public float FramesPerSecond = 12f;
		public bool Loop = true;
	}

	public SpriteRenderer SpriteRendererToAnimate;
	public List<SpriteAnimation> Animations = new List<SpriteAnimation>();
	public string CurrentGroupID = string.Empty;

	private SpriteAnimation CurrentAnimation;
	private float Timer;

	void Awake()
	{
		if (!SpriteRendererToAnimate) SpriteRendererToAnimate = GetComponent<SpriteRenderer>();
	}

	void Start()
	{
		if (CurrentAnimation == null) StartAnimation(string.Empty, 0f, false);
	}

	public void SetCurrentAnimationsGroup(string groupId)
	{
		CurrentGroupID = groupId;
	}

	/// <summary>
	/// Starts the named animation of the current group (the first one for an empty name) at the
	/// given time; keepIfPlaying leaves an animation that is already running alone.
	/// </summary>
	public void StartAnimation(string animationName, float startTime, bool keepIfPlaying)
	{
		foreach (SpriteAnimation spriteAnimation in Animations) {
			if (spriteAnimation.GroupID != CurrentGroupID || (animationName != string.Empty && spriteAnimation.Name != animationName)) continue;
			if (keepIfPlaying && spriteAnimation == CurrentAnimation) return;
			CurrentAnimation = spriteAnimation;
			Timer = startTime;
			ShowFrame();
			return;
		}
	}

	void Update()
	{
		if (CurrentAnimation == null) return;
		Timer += Time.deltaTime;
		ShowFrame();
	}

	void ShowFrame()
	{
		int count = CurrentAnimation.Frames.Length;
		if (count <= 0 || !SpriteRendererToAnimate) return;
		int frame = Mathf.FloorToInt(Timer * CurrentAnimation.FramesPerSecond);
		frame = CurrentAnimation.Loop ? frame % count : Mathf.Min(frame, count - 1);
		SpriteRendererToAnimate.sprite = CurrentAnimation.Frames[frame];
	}
}
