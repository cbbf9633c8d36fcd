/*
 * Keeps reusable pools of squad flags, squad line drawers and squad clickable objects as inactive
 * children of the manager. Awake fills each pool through CreateNewObject up to its configured
 * count. Pull takes from the end of a pool, filtering line drawers by player, builds a new object
 * when nothing fits, and activates whatever it returns. Push deactivates an object, reparents it
 * here and appends it to its list. Get finds the manager in the scene, or, when a world controller
 * exists, finds or instantiates the object named CYEPOOLMANAGER.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ELVONEXPoolManager : MonoBehaviour {

	public enum ObjectType
	{
		/// <summary>
		/// COUNT is not a pool: CreateNewObject returns null for it, and Push destroys any object
		/// given with it.
		/// </summary>
		SQUAD_FLAG = 0 ,
		SQUAD_LINE_DRAWER ,
		SQUAD_CLICKABLE_MESH ,

		COUNT
	}
	

	private static ELVONEXPoolManager m_Instance = null ;
	private bool WasFirstLateUpdate = false ;

	public int FlagCountOnAwake = 10 ;
	public List<GameObject> SquadFlags = new List<GameObject>() ;

	public int LineDrawerCountOnAwake = 2 ;
	public List<GameObject> SquadLineDrawers = new List<GameObject>() ;

	public int SquadClickableMeshCountOnAwake = 10 ;
	public List<GameObject> SquadClickableMeshes = new List<GameObject>() ;

	private static GameObject Prefab = null;

	
	
	public static ELVONEXPoolManager Get()
	{
		if( m_Instance == null )
		{
			m_Instance = FindObjectOfType(typeof(ELVONEXPoolManager)) as ELVONEXPoolManager ;

			if( m_Instance ) return m_Instance ;

			// Without a world controller, Get returns null and creates nothing.
			if( ELVONEXWorldController.Get() && m_Instance == null )
			{
				GameObject go = GameObject.Find("CYEPOOLMANAGER");

				if (!go) {
					Prefab = Resources.Load ("CYEPOOLMANAGER") as GameObject;
					if (Prefab) {
						go = Instantiate (Prefab);
						go.name = "CYEPOOLMANAGER";
					}
				}

				if( go )
				{
					m_Instance = go.GetComponent<ELVONEXPoolManager>() ;
				}
			}
		}
		
		return m_Instance;
	}
	
	void Awake(){
		
		for( int i = 0 ; i < FlagCountOnAwake ; i++ )
		{
			GameObject obj = CreateNewObject( ObjectType.SQUAD_FLAG ) ;
			
			if( obj )
			{
				Push( obj , ObjectType.SQUAD_FLAG ) ;
			}
		}
		
		for( int i = 0 ; i < LineDrawerCountOnAwake ; i++ )
		{
			GameObject obj = CreateNewObject( ObjectType.SQUAD_LINE_DRAWER ) ;
			
			if( obj )
			{
				Push( obj , ObjectType.SQUAD_LINE_DRAWER ) ;
			}
		}
		
		for( int i = 0 ; i < SquadClickableMeshCountOnAwake ; i++ )
		{
			GameObject obj = CreateNewObject( ObjectType.SQUAD_CLICKABLE_MESH ) ;
			
			if( obj )
			{
				Push( obj , ObjectType.SQUAD_CLICKABLE_MESH ) ;
			}
		}
	}
	
	public void Push( GameObject obj , ObjectType type )
	{
		if( obj.GetActive() )
		{
			obj.SetActive(false);
		}

		// Pooled objects live under the manager, so they are destroyed along with it.
		obj.transform.parent = this.transform ;

		switch (type)
		{
			case ObjectType.SQUAD_FLAG:

				// Every occurrence of Input is removed from the name, e.g. FlagInput becomes Flag.
				if( obj.name.Contains("Input") ){
					obj.name = obj.name.Replace( "Input" , string.Empty ) ;	
				}
				SquadFlags.Add( obj ) ;
				break ;

			case ObjectType.SQUAD_LINE_DRAWER:
				SquadLineDrawers.Add( obj ) ;
				break ;

			case ObjectType.SQUAD_CLICKABLE_MESH:
				SquadClickableMeshes.Add( obj ) ;
				break ;
			default:
				Destroy( obj ) ;
				break ;
		}
	}
	
	public GameObject Pull( ObjectType type , ELVONEX_PLAYER for_player = ELVONEX_PLAYER.MAX )
	{
		GameObject obj = null ;

		switch (type)
		{
			case ObjectType.SQUAD_FLAG :
				if( SquadFlags.Count > 0 )
				{
					// Flags are taken last in, first out, and reset before reuse. A destroyed
					// entry still leaves the list and falls through to creating a new flag.
					obj = SquadFlags[SquadFlags.Count-1] ;
					SquadFlags.RemoveAt(SquadFlags.Count-1) ;
				
					if( obj )
					{
						obj.GetComponent<ELVONEXFlagController>().Reset() ;
					}
				}
				break ;
			
			case ObjectType.SQUAD_LINE_DRAWER :
				if( SquadLineDrawers.Count > 0 )
				{
					// Scans from the end for a drawer whose Player fits. A PLAYER2 request needs a
					// PLAYER2 drawer; any other request takes any drawer that is not PLAYER2.
					// Example: with the pool [P1 drawer, P2 drawer], a MAX request skips index 1
					// and takes index 0. Drawers that do not fit, and destroyed ones, stay in the
					// list.
					for( int i = SquadLineDrawers.Count-1 ; i >= 0 ; --i )
					{
						var canChoose = false ;
						var drawerObj = SquadLineDrawers[i] ;
						
						if( drawerObj )
						{
							if( for_player == ELVONEX_PLAYER.PLAYER2 )
							{
								var lineDrawer = drawerObj.GetComponent<ELVONEXLineDrawer>() ;
								if( lineDrawer && lineDrawer.Player == for_player )
								{
									canChoose = true ;
								}

							} else {

								var lineDrawer = drawerObj.GetComponent<ELVONEXLineDrawer>() ;
								if( lineDrawer && lineDrawer.Player != ELVONEX_PLAYER.PLAYER2 )
								{
									canChoose = true ;
								}
							}

						}

						if( canChoose )
						{
							obj = drawerObj ;
							SquadLineDrawers.RemoveAt(i) ;
							break ;
						}
					}
				}
				break ;
			
			case ObjectType.SQUAD_CLICKABLE_MESH :
				if( SquadClickableMeshes.Count > 0 )
				{
					obj = SquadClickableMeshes[SquadClickableMeshes.Count-1] ;
					SquadClickableMeshes.RemoveAt(SquadClickableMeshes.Count-1) ;
				}
				break ;

			default:
				break;
		}
		
		// An empty pool or one with no fitting drawer leads to a fresh object, so Pull returns
		// null only when creation gives nothing, as for COUNT.
		if( obj == null )
		{
			obj = CreateNewObject( type , for_player ) ;
		}
		
		if( obj && !obj.GetActive() )
		{
			obj.SetActive( true ) ;
		}
		
		return obj ;
	}

	public GameObject CreateNewObject( ObjectType type , ELVONEX_PLAYER for_player = ELVONEX_PLAYER.MAX )
	{
		GameObject obj = null ;
		
		switch (type)
		{
			case ObjectType.SQUAD_FLAG :
				obj = Instantiate(ELVONEXMainConfig.Get().GameplaySettings.SquadFlagPrefab) ;
				break ;
			
			case ObjectType.SQUAD_LINE_DRAWER :
				
				// PLAYER2 gets a different prefab from every other player value.
				if( for_player == ELVONEX_PLAYER.PLAYER2 )
				{
					obj = Instantiate(ELVONEXMainConfig.Get().InputSettings.GeneriaLineDrawerPrefab) ;

				} else {

					obj = Instantiate(ELVONEXMainConfig.Get().InputSettings.LineDrawerPrefab) ;	
				}
				break ;
			
			case ObjectType.SQUAD_CLICKABLE_MESH :

				obj = new GameObject("SquadClickableObject") ;
				obj.tag = "SquadClickable" ;
				obj.AddComponent<ELVONEXSimpleMover>() ;

				// With a story map controller the trigger is a unit box; otherwise it is a circle
				// of radius 0.85. The shape is fixed at creation, so a pooled object keeps the
				// shape of the scene it was made in.
				if( ELVONEXWorldController.Get() && ELVONEXWorldController.Get().StoryMapController )
				{
					BoxCollider2D coll = obj.AddComponent<BoxCollider2D>() ;
                    coll.size = Vector2.one ;
                    coll.isTrigger = true ;
				
				} else {

					CircleCollider2D coll = obj.AddComponent<CircleCollider2D>() ;
                    coll.radius = 0.85f ;
                    coll.isTrigger = true ;
				}
				break ;

			default:
				break;
		}
		
		return obj ;
	}

	void LateUpdate(){

		if( !WasFirstLateUpdate ){

			WasFirstLateUpdate = true ;
		}
	}
}
