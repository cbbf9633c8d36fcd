using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Scene singleton that shows GamePadObjects only while a gamepad is in use, and
/// NoGamePadObjects only while none is.
/// </summary>
public class ELVONEXForGamePadObjectsActivator : MonoBehaviour
{
	public List<GameObject> GamePadObjects = new List<GameObject>();
	public List<GameObject> NoGamePadObjects = new List<GameObject>();

	private bool NeedsUpdate = true;

	private static ELVONEXForGamePadObjectsActivator Instance;

	public static ELVONEXForGamePadObjectsActivator Get()
	{
		return Instance;
	}

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	/// <summary>
	/// Re-evaluates at the end of this frame, after a pad controller has come or gone.
	/// </summary>
	public void DoForceUpdate()
	{
		NeedsUpdate = true;
	}

	void LateUpdate()
	{
		if (!NeedsUpdate)
			return;
		NeedsUpdate = false;

		bool isGamePad = ELVONEXPadController.IsSomeGamePad();
		foreach (GameObject go in GamePadObjects)
		{
			if (go)
				go.SetActive(isGamePad);
		}
		foreach (GameObject go in NoGamePadObjects)
		{
			if (go)
				go.SetActive(!isGamePad);
		}
	}
}
