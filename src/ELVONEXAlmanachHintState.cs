/*
 * Serializable record of one discovered hint: its identifier and whether it is still fresh.
 */
using UnityEngine;

[System.Serializable]
public class ELVONEXAlmanachHintState
{
    public string NameID;
    public bool IsFresh = false;

    public ELVONEXAlmanachHintState()
	{
	
	}
}
