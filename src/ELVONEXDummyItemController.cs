using UnityEngine;

/// <summary>
/// Dummy: a decoy squad (the ELVONEXSquadController on the same object) of HPQuantity people that
/// draws the enemy's attacks until it is killed or OperatingTime runs out.
/// </summary>
public class ELVONEXDummyItemController : MonoBehaviour
{
	public bool CanBePlacedOnSquads = false;
	public int HPQuantity = 5;
	public float OperatingTime = 20f;

	[System.NonSerialized] public ELVONEXSquadController MySquad;
	[System.NonSerialized] public ELVONEXItem HelperItem;
	[System.NonSerialized] public float OperatingCounter;

	void Awake()
	{
		HelperItem = GetComponent<ELVONEXItem>();
		MySquad = GetComponent<ELVONEXSquadController>();
	}

	void Start()
	{
		if (!MySquad) return;
		MySquad.SetPlayer(HelperItem.OwnerPlayer);
		MySquad.IniPersonsByCount(HPQuantity);
	}

	void Update()
	{
		OperatingCounter += Time.deltaTime;
		if (OperatingTime > 0f && OperatingCounter >= OperatingTime) Destroy(gameObject);
	}
}
