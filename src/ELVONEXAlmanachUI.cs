using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Scene singleton for the almanac: ShowAlmanach opens AlmanachPanel at the page named after the
/// entry (the first page for an empty or unknown entry); Close hides it.
/// </summary>
public class ELVONEXAlmanachUI : MonoBehaviour
{
	public GameObject AlmanachPanel;
	public ScrollRect ContentScrollView;
	public List<GameObject> Pages = new List<GameObject>();
	public Button CloseButton;

	private static ELVONEXAlmanachUI Instance;

	public static ELVONEXAlmanachUI Get()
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

	void Start()
	{
		if (CloseButton)
			CloseButton.onClick.AddListener(OnCloseClick);
	}

	public void ShowAlmanach(string entry)
	{
		GameObject shownPage = null;
		foreach (GameObject page in Pages)
		{
			if (page && page.name == entry)
				shownPage = page;
		}
		if (!shownPage && Pages.Count > 0)
			shownPage = Pages[0];
		foreach (GameObject page in Pages)
		{
			if (page)
				page.SetActive(page == shownPage);
		}

		ELVONEXActivationAnimation.SetObjectActive(AlmanachPanel, true, true);
	}

	public bool IsAlmanachPanelActive()
	{
		return ELVONEXActivationAnimation.IsObjectActive(AlmanachPanel);
	}

	public void OnCloseClick()
	{
		ELVONEXActivationAnimation.SetObjectActive(AlmanachPanel, false, true);
	}
}
