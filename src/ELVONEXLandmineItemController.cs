using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Landmine: when a squad of another side comes onto its tile it goes off after DetonateDelay,
/// killing KillCount HP of every such squad there, walking people included.
/// </summary>
public class ELVONEXLandmineItemController : MonoBehaviour
{
	public float KillCount = 5f;
	public float DetonateDelay = 0.5f;
	public GameObject ExplosionEffectPrefab;

	private ELVONEXItem HelperItem;
	private float DetonateTimer = -1f;

	void Awake()
	{
		HelperItem = GetComponent<ELVONEXItem>();
	}

	void Update()
	{
		if (DetonateTimer < 0f) {
			ELVONEXTileController tile = ELVONEXWorldController.Get().GetTileControllerAt(transform.position);
			if (!tile) return;
			foreach (ELVONEXSquadController squad in tile.SquadsList) {
				if (squad.Player != HelperItem.OwnerPlayer) BeginDetonate(DetonateDelay);
			}
			return;
		}
		DetonateTimer -= Time.deltaTime;
		if (DetonateTimer <= 0f) Detonate();
	}

	/// <summary>
	/// Lights the fuse, unless it is already burning.
	/// </summary>
	public void BeginDetonate(float delay)
	{
		if (DetonateTimer < 0f) DetonateTimer = Mathf.Max(delay, 0f);
	}

	public void Detonate()
	{
		ELVONEXTileController tile = ELVONEXWorldController.Get().GetTileControllerAt(transform.position);
		if (tile) {
			foreach (ELVONEXSquadController squad in new List<ELVONEXSquadController>(tile.SquadsList)) {
				if (squad.Player != HelperItem.OwnerPlayer) {
					squad.KillPeople(KillCount, KillCount, false, true, squad.transform.position - transform.position);
					ELVONEXPadController.VibrateController(squad.Player, transform.position);
				}
			}
		}
		if (ExplosionEffectPrefab) Instantiate(ExplosionEffectPrefab, transform.position, Quaternion.identity);
		Destroy(gameObject);
	}
}
