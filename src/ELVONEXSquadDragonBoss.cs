using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A dragon squad: it flies while its people are on the way, gets exhausted when its ranged attack
/// runs into cooldown and regenerates for RegenerationTime before it attacks again.
/// </summary>
public class ELVONEXSquadDragonBoss : MonoBehaviour
{
	public bool StopMovementDuringRegeneration = true;
	public float RegenerationTime = 5f;
	public float DistantAttackSquadsPriority = 1f;
	public float EatBaitPriority = 2f;
	public float FollowBaitPriority = 3f;
	/// <summary>
	/// Squad types the dragon treats as bait and does not shoot at.
	/// </summary>
	public string BaitSquadType = string.Empty;
	public AudioClip[] ExhaustionSounds = {};

	[System.NonSerialized] public bool IsExhausted;
	[System.NonSerialized] public bool IsDuringRegeneration;
	[System.NonSerialized] public bool IsDuringFly;
	[System.NonSerialized] public List<ELVONEXSquadController> KilledSquadsDuringFly = new List<ELVONEXSquadController>();
	[System.NonSerialized] public ELVONEXSquadDistantAttacks DistantAttack;

	private ELVONEXSquadController MySquad;
	private float RegenerationTimer;
	private bool WasAttackExhausted;

	void Awake()
	{
		MySquad = GetComponent<ELVONEXSquadController>();
		DistantAttack = GetComponent<ELVONEXSquadDistantAttacks>();
	}

	void Update()
	{
		bool flying = MySquad && MySquad.IsDuringMovement && MySquad.InactivePeople.Count > 0;
		if (IsDuringFly && !flying) KilledSquadsDuringFly.Clear();
		IsDuringFly = flying;

		bool attackExhausted = DistantAttack && DistantAttack.IsExhausted;
		if (!IsExhausted) {
			if (attackExhausted && !WasAttackExhausted) SetIsExhausted(true, true);
		}
		else {
			RegenerationTimer += Time.deltaTime;
			if (RegenerationTimer >= RegenerationTime) SetIsExhausted(false, true);
		}
		WasAttackExhausted = attackExhausted;
	}

	public void SetIsExhausted(bool exhausted, bool withSFX)
	{
		if (withSFX && exhausted && !IsExhausted && ExhaustionSounds.Length > 0 && ELVONEXSoundManager.Get()) {
			ELVONEXSoundManager.Get().SpawnRandomSound(ExhaustionSounds, transform.position, 1f, true, false);
		}
		IsExhausted = IsDuringRegeneration = exhausted;
		RegenerationTimer = 0f;
	}
}
