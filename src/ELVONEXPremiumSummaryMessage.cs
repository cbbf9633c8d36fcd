/*
 * Runs a paged premium purchase dialog whose Buy and Restore buttons act on the Soomla item
 * premium_status_ID. Get finds the first such component under the main menu, story map or in-game
 * UI and caches it; Awake also sets the cache, and after application quit Get returns nothing new.
 * OnEnable starts the store's background billing service when Soomla is on, shows the first page
 * and remembers the selected UI object. OnDisable stops that service, makes the buttons
 * interactable again and reselects the remembered object if it is still active.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ELVONEXPremiumSummaryMessage : MonoBehaviour {

	private static ELVONEXPremiumSummaryMessage m_Instance = null ;
	public static bool CanFindInstance = true ;

	public static bool WasQuit = false ;
		
	public Button RestoreButton ;
	public GameObject RestoreButtonSeparator ;
	public Button BuyButton ;
	public Button NoButton;
	public Button NextPageButton ;
	
	
	private int CurrentPage = -1 ;
	public List<GameObject> Pages = new List<GameObject>() ;
	
	private bool RevertLastSelectionAfterGone = true ;
	/// <summary>
	/// This is static, so it holds the selection from before the most recent opening.
	/// </summary>
	private static GameObject LastSelectedObject = null ;
	
	public static ELVONEXPremiumSummaryMessage Get(){
		
		// The search includes inactive children, so a hidden dialog is still found. Only the first
		// UI present, in this order, is searched.
		if( !WasQuit && CanFindInstance && m_Instance == null )
		{
			if( ELVONEXMainMenuUI.Get() )
			{
				var listing = ELVONEXMainMenuUI.Get().GetComponentsInChildren<ELVONEXPremiumSummaryMessage>(true) ;

				if( listing != null && listing.Length > 0 )
				{
					m_Instance = listing[0]; ;
				}

			} else if( ELVONEXStoryMapUI.Get() ){

				var listing = ELVONEXStoryMapUI.Get().GetComponentsInChildren<ELVONEXPremiumSummaryMessage>(true) ;
				
				if( listing != null && listing.Length > 0 )
				{
					m_Instance = listing[0]; ;
				}

			} else if( ELVONEXIngameUI.Get() ){

				var listing = ELVONEXIngameUI.Get().GetComponentsInChildren<ELVONEXPremiumSummaryMessage>(true) ;

				if( listing != null && listing.Length > 0 )
				{
					m_Instance = listing[0]; ;
				}
			}
		}
		
		return m_Instance ;
	}
	
	public static void ResetInstance(){

		m_Instance = null ;
		CanFindInstance = true ;
	}

	void OnDestroy(){
		
		CanFindInstance = true ;
	}
	
	/// <summary>
	/// WasQuit stays set, so from then on Get returns null.
	/// </summary>
	void OnApplicationQuit (){
		
		CanFindInstance = false ;
		WasQuit = true ;
		
		m_Instance = null ;
	}

	
	void Awake(){

		m_Instance = this ;
		CanFindInstance = true ;

		// The Restore controls stay visible only in the macOS player.
		if( Application.platform != RuntimePlatform.OSXPlayer ){

			if( RestoreButton ){
				RestoreButton.gameObject.SetActive( false );
			}
			
			if( RestoreButtonSeparator ){
				RestoreButtonSeparator.SetActive( false );
			}
		}
	}
	
	void Start(){
		
		foreach( GameObject page in Pages )
		{
			if( page )
			{
				Text[] textElements = page.GetComponentsInChildren<Text>( true ) ;
				
				foreach( Text text in textElements )
				{
					if( text ){
						
						// A text is replaced by its localized term when it has an enabled Localize
						// component, then passed through the rich-text presets. An empty result at
						// either step keeps the earlier text instead of blanking it.
						string val = text.text ;
							
						var locElement = text.GetComponent<I2.Loc.Localize>() ;
						if( locElement && locElement.enabled )
						{
							val = I2.Loc.ScriptLocalization.Get( locElement.Term ) ;
						}
						
						if( val.Length > 0 ) {											
							text.text = val;
						}
						
						val = ELVONEXMainConfig.Get().GraphicsSettings.RichTextPresets.ReplaceInText( val );
						
						if( val.Length > 0 ) {											
							text.text = val;
						}
					}
				}
			}
		}
	}

	void OnEnable(){

		if (ELVONEXPlatformController.Get () && ELVONEXPlatformController.Get().SoomlaEnabled) {
			if (Soomla.Store.SoomlaStore.Initialized) {
				Soomla.Store.SoomlaStore.StartIabServiceInBg ();
			} else {
				Debug.LogError ("Store is not Initialized!");
			}
		}

		// Starting at -1 makes ShowNextPage land on page 0.
		CurrentPage = -1 ;
		ShowNextPage() ;
		
		if( UnityEngine.EventSystems.EventSystem.current )
		{
			LastSelectedObject = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject ;
		}

	}
	
	void OnDisable(){
		
		if (ELVONEXPlatformController.Get () && ELVONEXPlatformController.Get().SoomlaEnabled) {
			if (Soomla.Store.SoomlaStore.Initialized) {
				Soomla.Store.SoomlaStore.StopIabServiceInBg ();
			} else {
				Debug.LogError ("Store is not Initialized!");
			}
		}

		if( BuyButton ){

			BuyButton.interactable = true ;
		}

		if( RestoreButton ){
			
			RestoreButton.interactable = true ;
		}

		CurrentPage = -1 ;

		if( RevertLastSelectionAfterGone && LastSelectedObject && 
		    UnityEngine.EventSystems.EventSystem.current && LastSelectedObject.activeInHierarchy )
		{
			UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(LastSelectedObject ) ;
		}
	}

	public void OnBuyButtonClick(){

		if (ELVONEXPlatformController.Get () && ELVONEXPlatformController.Get().SoomlaEnabled) {
			if (Soomla.Store.SoomlaStore.Initialized) {
				// A balance above zero means the item is owned, so Buy is disabled and no purchase
				// starts.
				int balance = Soomla.Store.StoreInventory.GetItemBalance("premium_status_ID") ;
				
				if( balance > 0 ){
					Debug.Log("Premium account was already buyed.") ;

					if( BuyButton ){
						
						BuyButton.interactable = false ;
					}
					
				} else {
				
					Soomla.Store.StoreInventory.BuyItem("premium_status_ID","Thank You!") ;
					ELVONEXGameStateController.Get().TimeToNextCheckPremium = 0.0f ;
				}
			} else {
				Debug.LogError ("Store is not Initialized!");
			}
		}
	}

	public void OnRestoreButtonClick(){

		if (ELVONEXPlatformController.Get () && ELVONEXPlatformController.Get().SoomlaEnabled) {
			if (Soomla.Store.SoomlaStore.Initialized) {
				int balance = Soomla.Store.StoreInventory.GetItemBalance("premium_status_ID") ;
				
				// Unlike Buy, restore runs even when the item is already owned; only the button is
				// disabled.
				if( balance > 0 ){
					
					Debug.Log("Premium account was already buyed.") ;
					
					if( RestoreButton ){
						
						RestoreButton.interactable = false ;
					}
				}
				
				Soomla.Store.SoomlaStore.RestoreTransactions();
				ELVONEXGameStateController.Get().TimeToNextCheckPremium = 0.0f ;
			} else {
					Debug.LogError ("Store is not Initialized!");
			}
		}
	}
	
	public void ShowNextPage(){
		
		// The page is clamped to the last one, e.g. with 3 pages a call on page 2 stays on 2 and
		// disables Next. With no pages, the index ends at -1 and the Pages.Count check keeps it
		// from being used.
		CurrentPage++ ;
		CurrentPage = Mathf.Clamp( CurrentPage , 0 , Pages.Count-1 ) ;
		
		foreach( GameObject page in Pages )
		{
			if( page ){
				page.SetActive(false) ;
			}
		}
		
		if( Pages.Count > 0 && Pages[CurrentPage] )
		{
			Pages[CurrentPage].SetActive( true ) ;
		}

		// NextPageButton must be assigned, because it is used here without a null test.
		NextPageButton.interactable = CurrentPage < Pages.Count-1 ;
	}
	
	public void ShowPrevPage(){
		
		// The page stops at 0, so going back from the first page just shows it again.
		CurrentPage-- ;
		CurrentPage = Mathf.Clamp( CurrentPage , 0 , Pages.Count-1 ) ;
		
		foreach( GameObject page in Pages )
		{
			if( page ){
				page.SetActive(false) ;
			}
		}
		
		if( Pages.Count > 0 && Pages[CurrentPage] )
		{
			Pages[CurrentPage].SetActive( true ) ;
		}

		NextPageButton.interactable = CurrentPage < Pages.Count-1 ;
	}

}
