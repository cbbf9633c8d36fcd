using UnityEngine;

/// <summary>
/// A condition of the ELVONEXStuffToShow on the same object. The plain condition holds as soon as
/// it is initialised; derived conditions narrow CheckCondition.
/// </summary>
public class ELVONEXConditionBase : MonoBehaviour
{
	[HideInInspector]
	public bool WasIni;

	public virtual void IniCondition()
	{
		WasIni = true;
	}

	public virtual bool CheckCondition()
	{
		return WasIni;
	}
}
