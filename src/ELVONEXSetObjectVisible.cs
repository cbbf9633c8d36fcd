using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Ties ObjectToControll to OtherObject: it is destroyed when the other object is gone or hidden
/// (as configured), hides HideImageWhenObjectIsActive while it shows, and hides
/// ObjectsToHideOnDisable when it is disabled.
/// </summary>
public class ELVONEXSetObjectVisible : MonoBehaviour
{
	public GameObject ObjectToControll;
	public GameObject OtherObject;

	public bool DestroyIfObjectToControllMissing;
	public bool DestroyIfOtherObjectInvisible;
	public bool DestroyIfOtherObjectMissing;

	public List<GameObject> ObjectsToHideOnDisable = new List<GameObject>();
	public GameObject HideImageWhenObjectIsActive;

	void Update()
	{
		CheckObjects();

		if (HideImageWhenObjectIsActive && ObjectToControll)
			HideImageWhenObjectIsActive.SetActive(!ObjectToControll.activeInHierarchy);
	}

	void OnDisable()
	{
		foreach (GameObject go in ObjectsToHideOnDisable)
		{
			if (go)
				go.SetActive(false);
		}

		CheckObjects();
	}

	void OnDestroy()
	{
		if (HideImageWhenObjectIsActive)
			HideImageWhenObjectIsActive.SetActive(true);
	}

	private void CheckObjects()
	{
		if (!ObjectToControll)
		{
			if (DestroyIfObjectToControllMissing)
				Destroy(this);
		}
		else if (!OtherObject)
		{
			if (DestroyIfOtherObjectMissing)
				Destroy(ObjectToControll);
		}
		else if (!OtherObject.activeInHierarchy && DestroyIfOtherObjectInvisible)
		{
			Destroy(ObjectToControll);
		}
	}
}
