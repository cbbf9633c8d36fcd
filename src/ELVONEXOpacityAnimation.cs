/*
 * Fades the alpha of the listed sprites up and down along a sine wave, one cycle every
 * 1/PulsesPerSecond seconds, and keeps each sprite's RGB. When the list is empty, Awake fills it
 * with all child sprites, inactive ones included.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pulses the alpha of its sprites between MinOpacity and MaxOpacity.
/// </summary>
public class ELVONEXOpacityAnimation : MonoBehaviour
{
	public List<SpriteRenderer> MySpriteRenderers = new List<SpriteRenderer>();
	public float MinOpacity = 0.5f;
	public float MaxOpacity = 1f;
	public float PulsesPerSecond = 1f;

	private float Timer;

	void Awake()
	{
		if (MySpriteRenderers.Count <= 0) MySpriteRenderers.AddRange(gameObject.GetComponentsInChildren<SpriteRenderer>(true));
	}

	void Update()
	{
		Timer += Time.deltaTime * PulsesPerSecond;
		// A Timer of 0.25 gives MaxOpacity, and a Timer of 0.75 gives MinOpacity.
		float alpha = Mathf.Lerp(MinOpacity, MaxOpacity, 0.5f + 0.5f * Mathf.Sin(Timer * 2f * Mathf.PI));
		foreach (SpriteRenderer spriteRenderer in MySpriteRenderers) {
			if (!spriteRenderer) continue;
			Color color = spriteRenderer.color;
			color.a = alpha;
			spriteRenderer.color = color;
		}
	}
}
