using UnityEngine;

/// <summary>
/// Shows its object only for the chosen account status. It registers itself in the config so the
/// game state controller can update it when the status changes.
/// </summary>
public class ELVONEXToggleByAccountStatus : MonoBehaviour
{
	public ELVONEXGameStateController.AccountStatuses ShowOnAccountStatus = ELVONEXGameStateController.AccountStatuses.FREE;

	void Start()
	{
		ELVONEXMainConfig.Get().ToggleByAccountStatusControllers.Add(this);
		UpdateState();
	}

	public void UpdateState()
	{
		gameObject.SetActive(ELVONEXGameStateController.Get().AccountStatus == ShowOnAccountStatus);
	}
}
