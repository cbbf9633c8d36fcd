/*
 * Moves a projectile from where it stood at Ini to a random destination, along a straight lerp
 * with a parabolic lift added, then lets it rest, possibly reparents it, fades it and destroys it.
 * Awake caches the child renderers and sorters. Update does nothing until Ini runs, because Ini
 * fixes the start, the destination and the random lifetime that both flight progress and fading
 * read.
 */
using UnityEngine;

/// <summary>
/// A bullet or arrow: after Ini it flies on an arc to a random point between MinDestinationPlace
/// and MaxDestinationPlace, rests for StopBeforeEndTimeOfLife (stuck to PotentialParent when the
/// attack set one), fades out over FadeOutBeforeEndTimeOfLife and is destroyed.
/// </summary>
public class ELVONEXParabolicMove : MonoBehaviour
{
	public GameObject ArrowObject;
	public float MinTimeOfLife = 1f;
	public float MaxTimeOfLife = 1.2f;
	public float StopBeforeEndTimeOfLife = 0.5f;
	public float FadeOutBeforeEndTimeOfLife = 0.3f;
	public float ArcHeight = 0.5f;

	[HideInInspector] public Vector2 MinDestinationPlace;
	[HideInInspector] public Vector2 MaxDestinationPlace;
	[HideInInspector] public float DefaultBeginSpriteSorterAddZ;
	[System.NonSerialized] public bool HaveArrowObject;
	[System.NonSerialized] public bool IsStopped;
	[System.NonSerialized] public float StartTimeOfLife;
	[System.NonSerialized] public float TimeOfLife;
	[System.NonSerialized] public GameObject PotentialParent;
	[System.NonSerialized] public SpriteRenderer PotentialParentSprite;

	private Vector3 StartPos;
	private Vector3 DestPos;
	private bool WasIni;
	private bool WasAttached;
	private SpriteRenderer[] Renderers;
	private ELVONEXSpriteSorter[] Sorters;

	void Awake()
	{
		HaveArrowObject = ArrowObject;
		Renderers = gameObject.GetComponentsInChildren<SpriteRenderer>(true);
		Sorters = gameObject.GetComponentsInChildren<ELVONEXSpriteSorter>(true);
	}

	public void Ini()
	{
		StartPos = transform.position;
		DestPos = new Vector3(Random.Range(MinDestinationPlace.x, MaxDestinationPlace.x), Random.Range(MinDestinationPlace.y, MaxDestinationPlace.y), StartPos.z);
		StartTimeOfLife = TimeOfLife = Random.Range(MinTimeOfLife, MaxTimeOfLife);
		IsStopped = false;
		WasIni = true;
	}

	void Update()
	{
		if (!WasIni) return;
		TimeOfLife -= Time.deltaTime;
		if (!IsStopped) {
			// Flight lasts the lifetime minus the rest time, and the floor stops a division by
			// zero when the rest is as long as the life; for example, a life of 1.1 with a rest of
			// 0.5 gives 0.6 s of flight.
			float flightTime = Mathf.Max(StartTimeOfLife - StopBeforeEndTimeOfLife, 0.0001f);
			float progress = Mathf.Clamp01((StartTimeOfLife - TimeOfLife) / flightTime);
			Vector3 position = Vector3.Lerp(StartPos, DestPos, progress);
			// 4p(1-p) is 0 at both ends and 1 at p = 0.5, so the peak lift equals ArcHeight.
			position.y += ArcHeight * 4f * progress * (1f - progress);
			// The step taken since the last frame gives the heading that the arrow sprite is
			// turned to.
			Vector3 direction = position - transform.position;
			transform.position = position;
			if (ArrowObject && direction.magnitude > 0f) {
				ArrowObject.transform.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg);
			}
			foreach (ELVONEXSpriteSorter sorter in Sorters) sorter.AddZToSorting = Mathf.Lerp(DefaultBeginSpriteSorterAddZ, 0f, progress);
			if (progress >= 1f) IsStopped = true;
		}
		else if (PotentialParent && !WasAttached) {
			// Setting this first makes the reparenting and sort order change happen only once.
			WasAttached = true;
			transform.parent = PotentialParent.transform;
			if (PotentialParentSprite) {
				foreach (SpriteRenderer spriteRenderer in Renderers) spriteRenderer.sortingOrder = PotentialParentSprite.sortingOrder + 1;
			}
		}
		// Alpha falls from 1 to 0 over the last FadeOutBeforeEndTimeOfLife seconds; for example,
		// 0.15 s left of 0.3 gives 0.5.
		if (FadeOutBeforeEndTimeOfLife > 0f && TimeOfLife < FadeOutBeforeEndTimeOfLife) {
			foreach (SpriteRenderer spriteRenderer in Renderers) {
				Color color = spriteRenderer.color;
				color.a = Mathf.Clamp01(TimeOfLife / FadeOutBeforeEndTimeOfLife);
				spriteRenderer.color = color;
			}
		}
		if (TimeOfLife <= 0f) Destroy(gameObject);
	}
}
