using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Scene singleton for typed dialogues. ShowDialogue opens DialoguePanel and types its pages
/// (I2 terms or plain text) into DialogueText; a panel click finishes the page or advances,
/// Skip jumps to the finished last page, I-understand and Close close the dialogue, and Buy opens
/// the premium offer. The game is paused while a dialogue is open. The scene's StartPages, if any,
/// open on start.
/// </summary>
public class ELVONEXDialogueUI : MonoBehaviour
{
	public GameObject DialoguePanel;
	public Text DialogueText;
	public Button PanelButton;
	public Button CloseButton;
	public Button SkipButton;
	public Button BuyButton;
	public Button IUnderstandButton;
	public float CharactersPerSecond = 40.0f;
	public List<string> StartPages = new List<string>();

	private List<string> Pages = new List<string>();
	private int CurrentPage;
	private float TypedCharacters;
	private float PrevTimeScale = -1.0f;

	private static ELVONEXDialogueUI Instance;

	public static ELVONEXDialogueUI Get()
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
		if (PanelButton)
			PanelButton.onClick.AddListener(OnPanelClick);
		if (CloseButton)
			CloseButton.onClick.AddListener(CloseDialogue);
		if (SkipButton)
			SkipButton.onClick.AddListener(OnSkipClick);
		if (BuyButton)
			BuyButton.onClick.AddListener(OnBuyClick);
		if (IUnderstandButton)
			IUnderstandButton.onClick.AddListener(OnIUnderstandClick);
		ShowDialogue(StartPages);
	}

	public void ShowDialogue(List<string> pages)
	{
		Pages.Clear();
		foreach (string page in pages)
		{
			string text = I2.Loc.ScriptLocalization.Get(page);
			Pages.Add(string.IsNullOrEmpty(text) ? page : text);
		}
		if (Pages.Count == 0)
			return;

		CurrentPage = 0;
		TypedCharacters = 0.0f;
		if (!IsDialoguePanelActive() && Time.timeScale > 0.0f)
		{
			PrevTimeScale = Time.timeScale;
			Time.timeScale = 0.0f;
		}
		ELVONEXActivationAnimation.SetObjectActive(DialoguePanel, true, true);
		UpdateTexts();
	}

	public bool IsDialoguePanelActive()
	{
		return ELVONEXActivationAnimation.IsObjectActive(DialoguePanel);
	}

	private bool IsWriting()
	{
		return TypedCharacters < Pages[CurrentPage].Length;
	}

	private bool IsLastPage()
	{
		return CurrentPage >= Pages.Count - 1;
	}

	void Update()
	{
		if (!IsDialoguePanelActive() || Pages.Count == 0 || !IsWriting())
			return;

		TypedCharacters += Time.unscaledDeltaTime * CharactersPerSecond;
		UpdateTexts();
	}

	public void FinishWriting()
	{
		if (Pages.Count == 0)
			return;
		TypedCharacters = Pages[CurrentPage].Length;
		UpdateTexts();
	}

	/// <summary>
	/// Finishes the page being typed, else goes to the next page, else closes the dialogue.
	/// </summary>
	public void OnPanelClick()
	{
		if (!IsDialoguePanelActive() || Pages.Count == 0)
			return;

		if (IsWriting())
		{
			FinishWriting();
		}
		else if (!IsLastPage())
		{
			CurrentPage++;
			TypedCharacters = 0.0f;
			UpdateTexts();
		}
		else
		{
			CloseDialogue();
		}
	}

	public void OnSkipClick()
	{
		if (Pages.Count == 0)
			return;
		CurrentPage = Pages.Count - 1;
		FinishWriting();
	}

	public void OnIUnderstandClick()
	{
		CloseDialogue();
	}

	public void OnBuyClick()
	{
		CloseDialogue();
		ELVONEXPremiumSummaryMessage summary = ELVONEXPremiumSummaryMessage.Get();
		if (summary)
			summary.gameObject.SetActive(true);
	}

	public void CloseDialogue()
	{
		if (!IsDialoguePanelActive())
			return;

		ELVONEXActivationAnimation.SetObjectActive(DialoguePanel, false, true);
		if (PrevTimeScale > 0.0f && Time.timeScale <= 0.0f)
			Time.timeScale = PrevTimeScale;
		PrevTimeScale = -1.0f;
	}

	private void UpdateTexts()
	{
		string page = Pages[CurrentPage];
		int count = Mathf.Min(page.Length, (int)TypedCharacters);
		if (DialogueText)
			DialogueText.text = page.Substring(0, count);

		bool finished = IsLastPage() && !IsWriting();
		if (SkipButton)
			SkipButton.gameObject.SetActive(!finished);
		if (IUnderstandButton)
			IUnderstandButton.gameObject.SetActive(finished);
	}
}
