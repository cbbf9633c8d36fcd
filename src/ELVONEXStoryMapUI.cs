/*
 * Instance is set in Awake and cleared on destroy only while it still points here, and Get returns
 * null in scenes without this UI. Start wires each assigned button to its handler, and panels open
 * and close through ELVONEXActivationAnimation. Opening a menu stops time with timeScale 0, while
 * closing one restores the configured game speed, and so does loading a scene. ShowBattlePanel
 * stores the battle that the Let's fight button later loads.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Scene singleton for the story-map UI: the game, pause, battle and shop panels, the epilogue
/// and credits screens and the UI-locking popup. Menus pause the map while they are open.
/// </summary>
public class ELVONEXStoryMapUI : MonoBehaviour
{
	public GameObject GamePanel;
	public GameObject PausePanel;
	public GameObject BattlePanel;
	public GameObject ShopPanel;
	public GameObject EpilogueScreen;
	public GameObject CredtitsScreen;
	public GameObject UILockingObject;
	public GameObject PadCursor;

	public Button PauseButton;
	public Button ShopButton;
	public Button AlmanachButton;
	public Button PP_ResumeButton;
	public Button PP_MainMenuButton;
	public Button CloseShopButton;

	public Text BP_BattleNameText;
	public GameObject NotEnoughRespect;
	public GameObject BP_LetsFightButton;
	public Button BP_CloseButton;

	/// <summary>
	/// True from HideBattlePanel until this object's next LateUpdate, so code running in between
	/// can tell the panel has just closed.
	/// </summary>
	[HideInInspector]
	public bool IsBattlePanelJustHidded;

	/// <summary>
	/// Empty means no battle has been chosen, and Let's fight then does nothing.
	/// </summary>
	[HideInInspector]
	public string BattleToPlay = string.Empty;

	private static ELVONEXStoryMapUI Instance;

	public static ELVONEXStoryMapUI Get()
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
		AddListener(PauseButton, OnPauseButtonClick);
		AddListener(ShopButton, OnShopButtonClick);
		AddListener(AlmanachButton, OnAlmanachButtonClick);
		AddListener(PP_ResumeButton, OnResumeButtonClick);
		AddListener(PP_MainMenuButton, OnMainMenu);
		AddListener(CloseShopButton, OnCloseShopButtonClick);
		AddListener(BP_CloseButton, OnBattlePanelCloseClick);
		// These three are GameObjects, so their Button component is looked up; AddListener skips a
		// missing object or button.
		AddListener(BP_LetsFightButton ? BP_LetsFightButton.GetComponent<Button>() : null, OnLetsFightClick);
		AddListener(EpilogueScreen ? EpilogueScreen.GetComponent<Button>() : null, OnEpilogueScreenClick);
		AddListener(CredtitsScreen ? CredtitsScreen.GetComponent<Button>() : null, OnCreditsScreenClick);
	}

	private void AddListener(Button button, UnityEngine.Events.UnityAction action)
	{
		if (button)
			button.onClick.AddListener(action);
	}

	void LateUpdate()
	{
		IsBattlePanelJustHidded = false;
	}

	public bool IsGamePanelActive()
	{
		return ELVONEXActivationAnimation.IsObjectActive(GamePanel);
	}

	public bool IsPausePanelActive()
	{
		return ELVONEXActivationAnimation.IsObjectActive(PausePanel);
	}

	public bool IsBattlePanelActive()
	{
		return ELVONEXActivationAnimation.IsObjectActive(BattlePanel);
	}

	public bool IsShopPanelActive()
	{
		return ELVONEXActivationAnimation.IsObjectActive(ShopPanel);
	}

	public void SetGamePanelActive(bool active)
	{
		ELVONEXActivationAnimation.SetObjectActive(GamePanel, active, true);
	}

	public void SetPausePanelActive(bool active)
	{
		ELVONEXActivationAnimation.SetObjectActive(PausePanel, active, true);
	}

	/// <summary>
	/// A menu opened over the map: the map stops.
	/// </summary>
	public void OnInStoryMapMenuShow()
	{
		// With timeScale 0, ELVONEXWorldController.Update skips its ranged, melee and
		// end-of-battle checks.
		Time.timeScale = 0.0f;
	}

	public void OnInStoryMapMenuHide()
	{
		// Restores the configured game speed, not whatever value was set before the menu opened.
		Time.timeScale = ELVONEXMainConfig.Get().GameplaySettings.GameSpeed;
	}

	public void OnPauseButtonClick()
	{
		SetPausePanelActive(true);
		OnInStoryMapMenuShow();
		SetGamePanelActive(false);
	}

	public void OnResumeButtonClick()
	{
		SetGamePanelActive(true);
		OnInStoryMapMenuHide();
		SetPausePanelActive(false);
	}

	/// <summary>
	/// Opens the battle panel for the battle scene battleNameID; Let's fight loads it.
	/// </summary>
	public void ShowBattlePanel(string battleNameID)
	{
		BattleToPlay = battleNameID;
		if (BP_BattleNameText)
		{
			string battleName = I2.Loc.ScriptLocalization.Get(battleNameID);
			// Falls back to the raw ID when the localization lookup gives null or an empty string.
			BP_BattleNameText.text = string.IsNullOrEmpty(battleName) ? battleNameID : battleName;
		}
		ELVONEXActivationAnimation.SetObjectActive(BattlePanel, true, true);
		OnInStoryMapMenuShow();
		SetGamePanelActive(false);
	}

	public void HideBattlePanel()
	{
		ELVONEXActivationAnimation.SetObjectActive(BattlePanel, false, true);
		IsBattlePanelJustHidded = true;
	}

	public void OnBattlePanelCloseClick()
	{
		OnInStoryMapMenuHide();
		HideBattlePanel();
		SetGamePanelActive(true);
	}

	public void OnLetsFightClick()
	{
		// Refuses while the not-enough-respect marker is itself active, whatever its parents show.
		if (BattleToPlay == string.Empty || (NotEnoughRespect && NotEnoughRespect.activeSelf))
			return;

		// Time is not resumed here; LoadScene restores the game speed before the new scene loads.
		HideBattlePanel();
		LoadScene(BattleToPlay);
	}

	public void OnShopButtonClick()
	{
		ELVONEXActivationAnimation.SetObjectActive(ShopPanel, true, true);
		OnInStoryMapMenuShow();
		SetGamePanelActive(false);
	}

	public void OnCloseShopButtonClick()
	{
		ELVONEXActivationAnimation.SetObjectActive(ShopPanel, false, true);
		OnInStoryMapMenuHide();
		SetGamePanelActive(true);
	}

	public void OnAlmanachButtonClick()
	{
		if (ELVONEXAlmanachUI.Get())
			ELVONEXAlmanachUI.Get().ShowAlmanach(string.Empty);
	}

	public void OnEpilogueScreenClick()
	{
		// Clicking the epilogue moves on to the credits when a credits screen is assigned.
		EpilogueScreen.SetActive(false);
		if (CredtitsScreen)
			CredtitsScreen.SetActive(true);
	}

	public void OnCreditsScreenClick()
	{
		CredtitsScreen.SetActive(false);
	}

	/// <summary>
	/// A click on the map panel (also a dismissed hint) closes the UI-locking popup.
	/// </summary>
	public void OnInStoryMapPanelClick()
	{
		if (GetUILockingObject())
			UILockingObject.SetActive(false);
	}

	public GameObject GetUILockingObject()
	{
		// Null when there is no locking object or it is inactive in the hierarchy.
		return UILockingObject && UILockingObject.activeInHierarchy ? UILockingObject : null;
	}

	public void OnMainMenu()
	{
		// The game state is saved before the scene changes.
		ELVONEXGameStateController.Get().SaveState();
		LoadScene(ELVONEXMainConfig.Get().MainMenuSceneName);
	}

	private void LoadScene(string sceneName)
	{
		// Restored first so the next scene does not start with time stopped by an open menu.
		Time.timeScale = ELVONEXMainConfig.Get().GameplaySettings.GameSpeed;
		if (ELVONEXLoadingScreenUI.Get())
			ELVONEXLoadingScreenUI.Get().FateToScene(sceneName, false);
		else
			SceneManager.LoadScene(sceneName);
	}
}
