using UnityEngine;

/// <summary>
/// Shows and hides its object with a scale animation in unscaled time. Enabling the object plays
/// the show; SetObjectActive plays the hide, optionally deactivating the object at its end.
/// </summary>
public class ELVONEXActivationAnimation : MonoBehaviour
{
	public enum ACTIVE_STATE
	{
		INACTIVE,
		ON_ACTIVE,
		IDLE,
		ON_DEACTIVE
	}

	public float Duration = 0.25f;

	[HideInInspector]
	public ACTIVE_STATE LastState = ACTIVE_STATE.INACTIVE;

	private float Progress;
	private bool DeactivateWhenHidden;
	private bool CanUpdate = true;
	private Vector3 ShownScale = Vector3.one;

	void Awake()
	{
		ShownScale = transform.localScale;
	}

	void OnEnable()
	{
		if (LastState == ACTIVE_STATE.INACTIVE || LastState == ACTIVE_STATE.ON_DEACTIVE)
			Show();
	}

	void OnDisable()
	{
		LastState = ACTIVE_STATE.INACTIVE;
		Progress = 0.0f;
		transform.localScale = ShownScale;
	}

	void Update()
	{
		if (!CanUpdate)
			return;

		if (LastState == ACTIVE_STATE.ON_ACTIVE)
		{
			Progress = Duration > 0.0f ? Progress + Time.unscaledDeltaTime / Duration : 1.0f;
			if (Progress >= 1.0f)
			{
				Progress = 1.0f;
				LastState = ACTIVE_STATE.IDLE;
			}
			ApplyProgress();
		}
		else if (LastState == ACTIVE_STATE.ON_DEACTIVE)
		{
			Progress = Duration > 0.0f ? Progress - Time.unscaledDeltaTime / Duration : 0.0f;
			if (Progress <= 0.0f)
				FinishHide();
			else
				ApplyProgress();
		}
	}

	private void Show()
	{
		LastState = ACTIVE_STATE.ON_ACTIVE;
		ApplyProgress();
	}

	private void Hide(bool deactivate)
	{
		DeactivateWhenHidden = deactivate;
		if (LastState == ACTIVE_STATE.ON_ACTIVE || LastState == ACTIVE_STATE.IDLE)
			LastState = ACTIVE_STATE.ON_DEACTIVE;

		// Without updates the animation could never end, so it ends at once.
		if (!gameObject.activeInHierarchy || !CanUpdate || Duration <= 0.0f)
			FinishHide();
	}

	private void FinishHide()
	{
		Progress = 0.0f;
		LastState = ACTIVE_STATE.INACTIVE;
		ApplyProgress();
		if (DeactivateWhenHidden)
			gameObject.SetActive(false);
	}

	private void ApplyProgress()
	{
		transform.localScale = ShownScale * Progress;
	}

	public void SetCanUpdate(bool canUpdate)
	{
		CanUpdate = canUpdate;
	}

	/// <summary>
	/// Snaps to the hidden state at once, leaving the object active.
	/// </summary>
	public void SetHideState()
	{
		DeactivateWhenHidden = false;
		FinishHide();
	}

	/// <summary>
	/// Shows or hides go through its animation, or by activation when it has none. When hiding,
	/// deactivate also deactivates the object once the animation ends.
	/// </summary>
	public static void SetObjectActive(GameObject go, bool active, bool deactivate)
	{
		if (!go)
			return;

		ELVONEXActivationAnimation anim = go.GetComponent<ELVONEXActivationAnimation>();
		if (!anim)
		{
			if (active || deactivate)
				go.SetActive(active);
			return;
		}

		if (active)
		{
			if (!go.activeSelf)
				go.SetActive(true);
			else if (anim.LastState == ACTIVE_STATE.INACTIVE || anim.LastState == ACTIVE_STATE.ON_DEACTIVE)
				anim.Show();
		}
		else if (go.activeSelf)
		{
			anim.Hide(deactivate);
		}
	}

	/// <summary>
	/// True while go is active and its animation is showing or shown.
	/// </summary>
	public static bool IsObjectActive(GameObject go)
	{
		if (!go || !go.activeSelf)
			return false;

		ELVONEXActivationAnimation anim = go.GetComponent<ELVONEXActivationAnimation>();
		return !anim || anim.LastState == ACTIVE_STATE.ON_ACTIVE || anim.LastState == ACTIVE_STATE.IDLE;
	}
}
