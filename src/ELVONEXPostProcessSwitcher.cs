/*
 * Enables only the image effects and GameObjects of the set whose NameID equals
 * CurrrentPostProcessSetID, and fades ambient audio children toward the music volume. Update
 * reacts only when the ID differs from the last one applied. It then turns on everything listed in
 * the chosen set, turns off whatever other sets list that the chosen set does not, and remembers
 * that set. Start redirects the ID to none in the main menu and from rain to sunny_day when rain
 * is off, then records each child AudioSource's starting volume as its full level.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityStandardAssets.ImageEffects;

public class ELVONEXPostProcessSwitcher : MonoBehaviour {

	[System.Serializable]
	public class PostProcessSet
	{
		public string NameID = string.Empty ;
		public List<PostEffectsBase> PostEffects = new List<PostEffectsBase>() ;
		public List<GameObject> ObjectsToShow = new List<GameObject>() ;
	}
	/// <summary>
	/// Starts as a set no ID names, so the first switch applies even when no set matches.
	/// </summary>
	private PostProcessSet PreviousPostProcessSet = new PostProcessSet() ;
	private PostProcessSet CurrrentPostProcessSet = null ;
	private string PreviousPostProcessSetID = "none_was_choosed" ;
	public string CurrrentPostProcessSetID = string.Empty ;
	public List<PostProcessSet> PostProcessSets = new List<PostProcessSet>() ;

	//AMBIENTS
	public class AmbientAudioSet
	{
		public AudioSource MyAudioSource ;
		public float DefaultVolume = 1.0f ;
	}
	List<AmbientAudioSet> AmbientAudioSets = new List<AmbientAudioSet>() ;

	
	
	void Start(){

		if( ELVONEXMainMenuUI.Get() )
		{
			CurrrentPostProcessSetID = "none";
		} else if( !ELVONEXMainConfig.Get().GraphicsSettings.RainEnabled && CurrrentPostProcessSetID == "rain" ) {

			CurrrentPostProcessSetID = "sunny_day";
		}

		InitAudioSources();

		UpdateVolumes();
	}
	
	void Update(){
		
		UpdateVolumes();



		if( CurrrentPostProcessSetID != PreviousPostProcessSetID ){

			if( PostProcessSets.Count > 0 )
			{
				CurrrentPostProcessSet = null ;
				foreach( PostProcessSet set in PostProcessSets )
				{
					if( set == null ) continue ;

					// There is no break, so with duplicate NameIDs the last match wins. An ID with
					// no match leaves the set null, which disables everything listed.
					if( CurrrentPostProcessSetID == set.NameID )
					{
						CurrrentPostProcessSet = set ;
					}
				}

				// This is skipped when the same set is chosen again, e.g. when two unmatched IDs
				// follow each other and both give null.
				if( CurrrentPostProcessSet != PreviousPostProcessSet )
				{
					foreach( PostProcessSet set in PostProcessSets )
					{
						if( set == null ) continue ;

						foreach( PostEffectsBase post in set.PostEffects ){

							if( post != null )
							{
								bool isInCurrentSet = false ;
								if( CurrrentPostProcessSet != null )
								{
									foreach( PostEffectsBase currentPost in CurrrentPostProcessSet.PostEffects ){

										if( currentPost != null && post == currentPost ){
											isInCurrentSet = true ;
											break ;
										}
									}
								}

								if( isInCurrentSet ){
									
									if( !post.enabled ){
										
										post.enabled = true ;
									}
									
								} else {
									
									if( post.enabled ){
										
										post.enabled = false ;
									}
								}
							}
						}

						foreach( GameObject go in set.ObjectsToShow ){

							if( go != null )
							{

								bool isInCurrentSet = false ;
								if( CurrrentPostProcessSet != null )
								{
									foreach( GameObject currentGo in CurrrentPostProcessSet.ObjectsToShow ){
										
										if( currentGo != null && go == currentGo ){
											isInCurrentSet = true ;
											break ;
										}
									}
								}

								if( isInCurrentSet ){
									
									if( !go.GetActive() ){
										
										go.SetActive( true ) ;
									}
									
								} else {
									
									if( go.GetActive() ){
										
										go.SetActive( false ) ;
									}
								}
							}
						}
					}

					PreviousPostProcessSet = CurrrentPostProcessSet ;
				}
			}
			 
			// The ID is recorded even when no sets exist, so the search runs once per ID change
			// rather than every frame.
			PreviousPostProcessSetID = CurrrentPostProcessSetID ;
		}

	}
	
	
	void InitAudioSources(){
		
		AmbientAudioSets.Clear() ;
		Transform[] t_AllChildTransforms = this.GetComponentsInChildren<Transform>(true) ;
		for( int i = 0 ; i < t_AllChildTransforms.Length ; i++ )
		{
			var t_child = t_AllChildTransforms[i] ;
			
			// Inactive children are included, and an AudioSource on this object itself is not.
			if( t_child == this.transform ) continue ;
			
			var t_AudioSource = t_child.GetComponent<AudioSource>() ;
			if( t_AudioSource ){
				AmbientAudioSet set = new AmbientAudioSet();
				set.MyAudioSource = t_AudioSource ;
				set.DefaultVolume = t_AudioSource.volume ;
				
				AmbientAudioSets.Add( set ) ;
			}
		}
	}
	
	void UpdateVolumes(){

		// Unscaled time keeps the fade running while timeScale is 0. The clamp stops a long frame
		// from jumping the volume, e.g. a 0.1 s frame counts as 0.033 s.
		var t_dt = Mathf.Clamp( Time.unscaledDeltaTime , 0.0f , 1.0f / 30.0f ) ;

		//Audio sources
		for( int i = 0 ; i < AmbientAudioSets.Count ; i++ )
		{
			AmbientAudioSet t_set = AmbientAudioSets[i] ;
			
			if( t_set.MyAudioSource == null ) continue ;
			// The target is the child's starting volume times the music volume, e.g. 0.8 * 0.5 =
			// 0.4. This first pass closes at most a thirtieth of the gap per frame.
			t_set.MyAudioSource.volume = Mathf.Lerp( t_set.MyAudioSource.volume , t_set.DefaultVolume * ELVONEXGameStateController.Get().GameState.GetMusicVolume() , t_dt) ;
			// Second pass eases toward the same level at up to 20x the rate, so at music volume 0
			// it drops quickly toward silence.
			t_set.MyAudioSource.volume = Mathf.Lerp( t_set.MyAudioSource.volume , t_set.DefaultVolume * ELVONEXGameStateController.Get().GameState.GetMusicVolume() , Mathf.Clamp( t_dt * 20.0f , 0.0f , 1.0f)) ;
		}
	}

}
