using UnityEngine;

/// <summary>
/// The main camera: it holds the darkening sprite of the setup phase and sits at its start
/// position plus OffsetPosition; on the story map the offset follows the map's TargetPosX.
/// </summary>
public class ELVONEXCameraController : MonoBehaviour
{
	public SpriteRenderer DarkeningSprite;
	public float ScrollSpeed = 4f;

	[HideInInspector] public Vector3 OffsetPosition = Vector3.zero;

	private Vector3 BasePosition;

	void Awake()
	{
		BasePosition = transform.position;
	}

	void LateUpdate()
	{
		ELVONEXWorldController world = ELVONEXWorldController.Get();
		if (world && world.StoryMapController && world.StoryMapController.TargetPosX != -666f)
		{
			Bounds bounds = world.GlobalBounds;
			float target = Mathf.Clamp(world.StoryMapController.TargetPosX, bounds.min.x, bounds.max.x) - BasePosition.x;
			OffsetPosition.x = Mathf.Lerp(OffsetPosition.x, target, Mathf.Clamp01(Time.unscaledDeltaTime * ScrollSpeed));
		}
		transform.position = BasePosition + OffsetPosition;
	}
}
