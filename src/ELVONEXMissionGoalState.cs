/*
 * Serializable record of an achieved mission goal, identified only by NameID.
 */
using UnityEngine;

[System.Serializable]
public class ELVONEXMissionGoalState 
{
    public string NameID;

    public ELVONEXMissionGoalState()
	{

	}
}
