using UnityEngine;

/// <summary>
/// Eases its object from StartPos toward DestPos while IsDuringMovement is set.
/// </summary>
public class ELVONEXSimpleMover : MonoBehaviour
{
	public float Speed = 8f;
	[HideInInspector] public Vector3 StartPos;
	[HideInInspector] public Vector3 DestPos;
	[HideInInspector] public bool IsDuringMovement;

	void Awake()
	{
		StartPos = DestPos = transform.position;
	}

	void Update()
	{
		if (!IsDuringMovement) return;
		StartPos = Vector3.Lerp(StartPos, DestPos, Time.deltaTime * Speed);
		if ((DestPos - StartPos).magnitude < 0.001f) {
			StartPos = DestPos;
			IsDuringMovement = false;
		}
		transform.position = StartPos;
	}
}
