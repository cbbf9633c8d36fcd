using UnityEngine;

/// <summary>
/// Booze: the owner's squad on the tile attacks harder for Duration seconds; the item is used up
/// at once.
/// </summary>
public class ELVONEXBoozeItemController : MonoBehaviour
{
	public float AttackMultiplier = 1.5f;
	public float Duration = 15f;

	void Start()
	{
		ELVONEXItem item = GetComponent<ELVONEXItem>();
		ELVONEXTileController tile = ELVONEXWorldController.Get().GetTileControllerAt(transform.position);
		if (tile) {
			foreach (ELVONEXSquadController squad in tile.SquadsList) {
				if (squad.Player == item.OwnerPlayer) {
					squad.AttackMultByBoozeItem = AttackMultiplier;
					squad.BoozeTimeLeft = Duration;
					break;
				}
			}
		}
		Destroy(gameObject);
	}
}
