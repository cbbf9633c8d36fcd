using UnityEngine;

/// <summary>
/// Sorts its sprite by height on screen: lower sprites are drawn over higher ones. A sprite that
/// snaps to the ground sorts by its own y, others by their parent's; AddZToSorting shifts it.
/// </summary>
public class ELVONEXSpriteSorter : MonoBehaviour
{
	public float AddZToSorting = 0f;
	public bool SnapToGround = false;
	[HideInInspector] public bool ForceUpdateForInvisible = false;

	private SpriteRenderer MyRenderer;

	void LateUpdate()
	{
		UpdateSorter();
	}

	public void UpdateSorter()
	{
		if (!MyRenderer) MyRenderer = GetComponent<SpriteRenderer>();
		if (!MyRenderer || (!MyRenderer.enabled && !ForceUpdateForInvisible)) return;
		float y = SnapToGround || !transform.parent ? transform.position.y : transform.parent.position.y;
		MyRenderer.sortingOrder = Mathf.RoundToInt(-(y + AddZToSorting) * 100f);
	}
}
