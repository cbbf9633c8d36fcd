/*
 * Keeps the device awake, applies the largest listed resolution in Windows fullscreen, starts the
 * Soomla store when enabled, and decides when Unity Ads may show. ShowAd pauses the Photon message
 * queue and sets Time.timeScale to 0. LateUpdate then keeps a UI locker on screen while
 * Advertisement.isShowing holds, and after the ad closes it resumes the queue and hides the
 * locker. CheckShouldShowAd either shows a pending forced ad or lets the message queue run again.
 * The static checks read m_Instance, which only Get fills, so CanShowAd returns false until Get
 * has found this component.
 */
using UnityEngine;

public class ELVONEXPlatformController : MonoBehaviour {

	public bool MacAppStore = false ;

	public string MacAppStoreLeaderboardID = string.Empty ;
	
	[HideInInspector]
	public UnityEngine.SocialPlatforms.ILeaderboard MacLeaderboard = null ;

	[HideInInspector]
	public bool SteamEnabled = false ;
	
	public bool SoomlaEnabled = false ;
	public bool AdsEnabled = false ;

	public static bool ShowAdInNextScene = false ;


	public static ELVONEXGenericUILocker UILockerDuringAds = null ;
	// Set while the Photon message queue is paused by ShowAd, so LateUpdate resumes it once the ad has
	// closed, with or without a locker.
	private static bool MessageQueuePausedForAd = false ;
	public GameObject UILockerPrefab = null ;

	Soomla.Store.ELVONEXStore.ELVONEXSoomlaEventHandler StoreEventHandler = null ;

	private static ELVONEXPlatformController m_Instance = null ;

	[HideInInspector]
	public static int LastSceneWhereAdsWasDisplayed = -1 ;


	void Awake(){
		
		ELVONEXGameStateController.Get().UpdateDefaultLanguage();
		
		Screen.sleepTimeout = SleepTimeout.NeverSleep ;
		
		SteamEnabled = false ;
		
		// The controller survives scene loads, so its LateUpdate can still resume the queue and
		// hide the locker after an ad that started in another scene.
		DontDestroyOnLoad(this.gameObject);
		
		// Unity lists resolutions lowest first, so the last entry is the largest one.
		if( Application.platform == RuntimePlatform.WindowsPlayer && Screen.fullScreen )
		{
			Resolution[] AllowedResolutions = Screen.resolutions ;
			if( AllowedResolutions != null && AllowedResolutions.Length > 0 )
			{
				Screen.SetResolution(AllowedResolutions[AllowedResolutions.Length-1].width, AllowedResolutions[AllowedResolutions.Length-1].height, true);
			}
		}
	}
	
	
	void Start(){
		
		if( SoomlaEnabled )
		{
			// The handler is only created together with the first initialization, so a later Start
			// on another controller makes no second one.
			if( !Soomla.Store.SoomlaStore.Initialized ){
				StoreEventHandler = new Soomla.Store.ELVONEXStore.ELVONEXSoomlaEventHandler() ;
				Soomla.Store.SoomlaStore.Initialize( new ELVONEXSoomlaStoreAssets() );
			}
		}
	}
	
	
	void LateUpdate(){
		

		// This is reapplied every frame in case other code changed the sleep timeout.
		if( Screen.sleepTimeout != SleepTimeout.NeverSleep ){
			Screen.sleepTimeout = SleepTimeout.NeverSleep ;
		}

		if (IsAdShowing ()) {

			// A locker is only built when the prefab carries an ELVONEXGenericUILocker.
			// UILockerDuringAds is static and Unity's null test is true for destroyed objects, so
			// a locker that was lost with its scene's UI is built again.
			if( UILockerPrefab && UILockerPrefab.GetComponent<ELVONEXGenericUILocker>() )
			{
				if( UILockerDuringAds == null )
				{
					var newGo = Instantiate(UILockerPrefab) as GameObject ;

					// The locker goes under the first UI found, checked in this order: in-game,
					// story map, main menu.
					if (ELVONEXIngameUI.Get ()) {

						newGo.transform.SetParent( ELVONEXIngameUI.Get().transform , false);
					} else if (ELVONEXStoryMapUI.Get ()) {

						newGo.transform.SetParent( ELVONEXStoryMapUI.Get().transform , false);
					} else if( ELVONEXMainMenuUI.Get() )
					{
						newGo.transform.SetParent( ELVONEXMainMenuUI.Get().transform , false);
					}
					
					
					// Anchors 0 to 1 stretch the locker over its parent, and a sizeDelta of one
					// adds a single unit past the parent's size. Setting it as last sibling draws
					// it above the other UI.
					newGo.transform.AsRectTransform().sizeDelta = Vector3.one ;
					newGo.transform.AsRectTransform().anchorMin = Vector3.zero ;
					newGo.transform.AsRectTransform().anchorMax = Vector3.one ;
					newGo.transform.AsRectTransform().localPosition = Vector3.zero ;
					
					newGo.transform.SetAsLastSibling();
					
					UILockerDuringAds = newGo.GetComponent<ELVONEXGenericUILocker>() ;
				}
				
				if( UILockerDuringAds && !UILockerDuringAds.gameObject.GetActive() )
				{
					UILockerDuringAds.gameObject.SetActive(true);
				}
			}
			
		} else {
		
			if( MessageQueuePausedForAd )
			{
				PhotonNetwork.isMessageQueueRunning = true ;
				MessageQueuePausedForAd = false ;
			}
			if( UILockerDuringAds && UILockerDuringAds.gameObject.GetActive() )
			{
				UILockerDuringAds.gameObject.SetActive(false);
			}
		}
	}
	
	
	/// <summary>
	/// Set by OnDestroy or OnApplicationQuit, after which IsInitialized returns false.
	/// </summary>
	private bool WasDestroy = false ;
	void OnDestroy(){

		Debug.Log ("ELVONEXPlatformController - OnDestroy");

		WasDestroy = true ;

	}
	
	
	void OnApplicationQuit(){

		Debug.Log ("ELVONEXPlatformController - OnApplicationQuit");

		WasDestroy = true ;
	}

	//######################################### ADS ################################
	public static void CheckShouldShowAd(){

		// Every path that shows no ad turns the message queue back on. When an ad does show,
		// LateUpdate resumes the queue after it closes.
		if (ShowAdInNextScene) {

			Debug.Log ("CheckShouldShowAd - ShowAdInNextScene");

			// The ad is forced, so the scene, setup and timing gates are skipped. The pending flag
			// is cleared only when an ad can actually show.
			if (CanShowAd (true)) {
				ShowAdInNextScene = false;
				ShowAd (true);
			} else {

				Debug.Log ("CheckShouldShowAd - CanShowAd");

				PhotonNetwork.isMessageQueueRunning = true ;
			}
		} else {

			PhotonNetwork.isMessageQueueRunning = true ;
		}
	}

	public static bool CanShowAd( bool force = false ){
		
		// The first gates always apply: the controller was found with ads on, the account is free,
		// the device is not Android TV, and an ad is ready. Unless forced, the scene must also
		// differ from the last ad's scene, the game must have started if a setup controller
		// exists, and the world controller must have been awake for at least 2 seconds if one
		// exists. Example: an unforced call 1.5 s into a world returns false, while a forced one
		// returns true.
		if( m_Instance && m_Instance.AdsEnabled && ELVONEXGameStateController.Get () && ELVONEXGameStateController.Get ().IsFreeAccount () && !ELVONEXGameStateController.CheckIsAndroidTV ()) {
			
			if( UnityEngine.Advertisements.Advertisement.IsReady( )) {

				if( force || LastSceneWhereAdsWasDisplayed == -1 || LastSceneWhereAdsWasDisplayed != Application.loadedLevel ){

					if( force || !ELVONEXMainSetupPhaseController.Get () || ELVONEXMainSetupPhaseController.Get ().IsGameStarted ){
						
						if( force || !ELVONEXWorldController.Get () || ELVONEXWorldController.Get ().TimeSinceAwake >= 2.0f ){

							return true ;

						} else if( ELVONEXGameStateController.ShowOtherLogs ) {
							Debug.Log( "Can't ShowAd because  ELVONEXWorldController.Get().TimeSinceAwake < 2" );
						}
					} else if( ELVONEXGameStateController.ShowOtherLogs ) {
						Debug.Log( "Can't ShowAd because !ELVONEXMainSetupPhaseController.Get().IsGameStarted" );
					}

				} else if( ELVONEXGameStateController.ShowOtherLogs ) {
					Debug.Log( "Can't ShowAd because LastSceneWhereAdsWasDisplayed = " + LastSceneWhereAdsWasDisplayed );
				}
				
			} else if( ELVONEXGameStateController.ShowOtherLogs ) {
				Debug.Log( "Can't ShowAd because !Advertisement.IsReady()" );
			}
			
		}
		
		return false ;
	}
	
	public static void ShowAd( bool force = false ){

		if (ELVONEXGameStateController.ShowOtherLogs) {
			Debug.Log ("ShowAd");
		}
		
		if( CanShowAd(force) ){

			PhotonNetwork.isMessageQueueRunning = false ;
			MessageQueuePausedForAd = true ;

			UnityEngine.Advertisements.Advertisement.Show();
			
			// Recording the scene blocks unforced ads for the rest of this scene.
			LastSceneWhereAdsWasDisplayed = Application.loadedLevel ;
			
			Time.timeScale = 0.0f ;
		}
	}
	
	public static bool IsAdShowing(){

		return UnityEngine.Advertisements.Advertisement.isShowing ;
	}
	//#####################################################################

	public static ELVONEXPlatformController Get(){
		
		// The scene search runs only while nothing is cached, and the result is null if no
		// controller exists.
		if( m_Instance == null )
		{
			m_Instance = FindObjectOfType(typeof(ELVONEXPlatformController)) as ELVONEXPlatformController ;
		}
		
		return m_Instance;
	}
	
	public bool IsInitialized(){
		return !WasDestroy ;
	}

}
