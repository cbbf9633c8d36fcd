using UnityEngine;

/// <summary>
/// AI side of a squad: the task a move order is given for.
/// </summary>
public class CYEAISquadHelper : MonoBehaviour
{
	public enum TASK
	{
		NONE,
		CAPTURE_TILE
	}
}
