using UnityEngine;

/// <summary>
/// Dummy: on its tile it spawns a decoy squad (DummySquadPrefab, a child of the item) of its owner
/// with HPQuantity people that draws the enemy's attacks; the item is gone once the decoy is killed
/// or OperatingTime runs out.
/// </summary>
public class ELVONEXDummyItemController : MonoBehaviour
{
	public bool CanBePlacedOnSquads = false;
	public int HPQuantity = 5;
	public float OperatingTime = 20f;
	public GameObject DummySquadPrefab;

	[System.NonSerialized] public ELVONEXSquadController MySquad;
	[System.NonSerialized] public ELVONEXItem HelperItem;
	[System.NonSerialized] public float OperatingCounter;

	void Awake()
	{
		HelperItem = GetComponent<ELVONEXItem>();
	}

	void Start()
	{
		MySquad = (Instantiate(DummySquadPrefab, transform.position, Quaternion.identity) as GameObject).GetComponent<ELVONEXSquadController>();
		MySquad.transform.parent = transform;
		MySquad.ThisDummy = this;
		MySquad.SetPlayer(HelperItem.OwnerPlayer);
		MySquad.IniPersonsByCount(HPQuantity);
	}

	void Update()
	{
		OperatingCounter += Time.deltaTime;
		if (!MySquad || MySquad.IsKilled || (OperatingTime > 0f && OperatingCounter >= OperatingTime)) Destroy(gameObject);
	}
}
