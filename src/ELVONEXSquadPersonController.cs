/*
 * A squad member walks toward Destination each Update at the squad's MovementSpeed times its own
 * SpeedMultiplier and its tile's speed multiplier, and re-reads TileUnder from the world grid
 * after each step. BeginMove keeps it inactive until it arrives, then activates it and calls the
 * squad's OnPersonArrived; the other moves leave IsActive alone. Facing flips the sign of the
 * visual object's x scale, and a walking person without a target follows its direction of travel.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One soldier of a squad. It carries a share of the squad's HP, walks to the places the squad
/// gives it and faces its target.
/// </summary>
public class ELVONEXSquadPersonController : MonoBehaviour
{
	public GameObject VisualPersonObject;
	public GameObject AnimPersonObject;
	public SpriteRenderer AnimPersonRender;
	public GameObject BloodSourceObject;

	[HideInInspector] public float HPFracture = 1f;
	[HideInInspector] public bool IsActive = true;
	[HideInInspector] public bool IsNewPerson;
	[HideInInspector] public bool InRegeneration;
	[HideInInspector] public bool HasTarget;
	[HideInInspector] public int TickToResetTarget;
	[HideInInspector] public Vector3 MoveOffset;
	[HideInInspector] public ELVONEX_PLAYER Player = ELVONEX_PLAYER.NONE;
	[System.NonSerialized] public bool InDistantCombat;
	[System.NonSerialized] public ELVONEXSquadController MySquad;
	[System.NonSerialized] public ELVONEXTileController TileUnder;
	[System.NonSerialized] public LinkedListNode<ELVONEXSquadPersonController> LLNode;
	/// <summary>
	/// Holds a far-off value until the first LateUpdate or teleport writes a real position.
	/// </summary>
	[System.NonSerialized] public Vector3 LastPosition = new Vector3(-666f, -666f, -666f);

	private Vector3 Destination;
	private Vector3 AimDir;
	private bool IsMoving;
	/// <summary>
	/// Set only by BeginMove, it makes reaching the destination activate the person and notify the
	/// squad once.
	/// </summary>
	private bool ArrivalActivates;
	private float SpeedMultiplier = 1f;

	public bool HaveBloodSourceObject { get { return BloodSourceObject; } }
	public bool IsSinglePerson { get { return MySquad && MySquad.People.Count + MySquad.InactivePeople.Count == 1; } }

	void Awake()
	{
		if (!AnimPersonRender && AnimPersonObject) AnimPersonRender = AnimPersonObject.GetComponent<SpriteRenderer>();
	}

	public void SetPlayer(ELVONEX_PLAYER player)
	{
		Player = player;
	}

	/// <summary>
	/// Walks to the destination as an inactive person; it tells its squad when it arrives.
	/// </summary>
	public void BeginMove(Vector3 destination)
	{
		IsActive = false;
		ArrivalActivates = true;
		SpeedMultiplier = 1f;
		Destination = destination;
		IsMoving = true;
	}

	public void BeginMoveWithoutActivationChange(Vector3 destination, float speedMultiplier, float minRandomSpeed, float maxRandomSpeed, bool instant, bool lookAtDestination)
	{
		// Example: speedMultiplier 2 with a random range of 0.9 to 1.1 gives a speed factor
		// between 1.8 and 2.2.
		SpeedMultiplier = speedMultiplier * Random.Range(minRandomSpeed, maxRandomSpeed);
		if (lookAtDestination) FaceX(destination.x - transform.position.x);
		Destination = destination;
		IsMoving = true;
		// An instant move still leaves IsMoving set, so the next Update finds zero distance and
		// finishes the arrival there.
		if (instant) transform.position = destination;
	}

	public void TeleportToTile(ELVONEXTileController tile)
	{
		Vector3 position = tile.transform.position + MoveOffset;
		position.z = transform.position.z;
		transform.position = Destination = LastPosition = position;
		TileUnder = tile;
		// A walking person arrives in its next Update, outside the squad's list loops.
		IsMoving = ArrivalActivates;
	}

	void Update()
	{
		if (!IsMoving) return;
		float speed = (MySquad ? MySquad.MovementSpeed : 1f) * SpeedMultiplier;
		// Example: squad speed 2 on a tile multiplier of 0.5 gives 1 unit per second; the 0.1
		// floor keeps people moving on a zero-speed tile.
		if (TileUnder) speed *= Mathf.Max(0.1f, TileUnder.MovementSpeedMultiplier);
		Vector3 position = transform.position;
		Vector3 toDestination = Destination - position;
		float distance = toDestination.magnitude;
		float step = speed * Time.deltaTime;
		// Snapping to Destination once the rest of the way fits in this frame's step avoids
		// overshoot and keeps a zero distance from reaching the division.
		bool arrived = distance <= step;
		position = arrived ? Destination : position + toDestination / distance * step;
		if (!HasTarget) FaceX(toDestination.x);
		transform.position = position;
		if (ELVONEXWorldController.Get()) TileUnder = ELVONEXWorldController.Get().GetTileControllerAt(position);
		if (!arrived) return;
		IsMoving = false;
		if (ArrivalActivates) {
			ArrivalActivates = false;
			IsActive = true;
			if (MySquad) MySquad.OnPersonArrived(this);
		}
	}

	void LateUpdate()
	{
		LastPosition = transform.position;
	}

	public void SetDir(Vector3 dir)
	{
		AimDir = dir;
		// While the person walks, the aim is only stored, and SetDistantCombat(true) turns the
		// person to it later.
		if (!IsMoving) FaceX(dir.x);
	}

	/// <summary>
	/// Faces the given direction when look is set; force turns a walking person too.
	/// </summary>
	public void SetLookAtDir(bool force, float x, float y, bool look)
	{
		if (look && (force || !IsMoving)) FaceX(x);
	}

	public void SetDistantCombat(bool value)
	{
		InDistantCombat = value;
		if (value) FaceX(AimDir.x);
	}

	void FaceX(float x)
	{
		// A zero x keeps the current facing; only the sign of the scale changes and its size
		// stays.
		if (x == 0f) return;
		Transform visual = VisualPersonObject ? VisualPersonObject.transform : transform;
		Vector3 scale = visual.localScale;
		scale.x = Mathf.Abs(scale.x) * (x < 0f ? -1f : 1f);
		visual.localScale = scale;
	}
}
