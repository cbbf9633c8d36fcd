/*
 * Part of a squad component: turns move orders into a list of positions in Path and hands them to
 * the MoveAlongPath(bool, task) overload, which may return a split-off squad. Every order entry
 * point clears Path and refills it from pathfinding, an explicit vertex list, a single destination
 * or a given position list. Most entry points first refuse when the squad has inactive people, is
 * blocked by a distant attack, or shares its tile with a squad owned by a player other than NONE.
 * The same partial class keeps HP totals where each person carries a fractional HPFracture, splits
 * people off by HP amount, and teleports squads, with FinalizeTeleporting resetting people, flags
 * and distant attacks.
 */
#pragma warning disable 414
#pragma warning disable 108
#pragma warning disable 168
using System;
using UnityEngine;
using System.Collections;										//必须添加，因为系统自带部分类才包含在此命名空间中。
using System.Collections.Generic;
using System.Linq;
public partial class ELVONEXSquadController:MonoBehaviour
{
	/// <summary>
	/// Pathfinds between each consecutive pair of tileIndexes and joins the segments into Path.
	/// With fewer than two indexes the loop does not run and Path stays empty. The squad returned
	/// by MoveAlongPath is discarded.
	/// </summary>
	public void MoveWithPathFinding(Vector2[] tileIndexes,float amount)
	{
		if (InactivePeople.Count > 0) {
			Debug.Log ("Trying to MoveWithPathFinding with InactivePeople in squad!");
			return;
		}
		if (IsBlockedByDistantAttack) {
			return;
		}
		// Any other squad on this tile whose Player isn't NONE cancels the order. That includes
		// squads of this squad's own player. Only this squad and NONE-owned squads are skipped.
		List<ELVONEXSquadController> squadControllers=ELVONEXWorldController.Get().GetSquadAt(gameObject.transform.position,false);
		if (squadControllers != null) {
			for(int i=0;i<squadControllers.Count;++i) {
				ELVONEXSquadController squadController=squadControllers[i];
				if(squadController==this) continue;
				if(squadController.Player==ELVONEX_PLAYER.NONE) continue;
				return;
			}
		}
		// The amount sent can't exceed the active HP, e.g. 10 requested with PeopleHPSum 6.5 sends
		// 6.5.
		amount=Mathf.Min(amount,PeopleHPSum);
		PeopleToSend=amount;
		IsDuringControll=false;
		Path.Clear();		
		for(int i=0;i<tileIndexes.Length-1;++i) {
			List<ELVONEXPathVertex> path=ELVONEXWorldController.Get().WalkingGraph.FindPath(tileIndexes[i],tileIndexes[i+1],Player,1f,null,0f);
			for(int j=0;j<path.Count;++j) {
				ELVONEXPathVertex pathVertex=path[j];
				// The Contains check drops a position wherever it already occurs, not just next to
				// itself. Shared segment endpoints therefore appear once, and a path that crosses
				// itself loses its second visit.
				if(Path.Contains(pathVertex.Vertex.Position)==false) {					
					Path.Add(pathVertex.Vertex.Position);
				}
			}
		}
		MoveAlongPath(false,CYEAISquadHelper.TASK.NONE);
		RefreshDestinationTile();
	}

	/// <summary>
	/// Same guards as MoveWithPathFinding, but with a caller-built vertex list. It passes true and
	/// the given task to the inner MoveAlongPath, and unlike the other entry points it doesn't call
	/// RefreshDestinationTile.
	/// </summary>
	public void MoveAlongPath(List<ELVONEXPathVertex> path,float amount, CYEAISquadHelper.TASK task)
	{
		if(InactivePeople.Count>0) {
			return;
		}
		if (IsBlockedByDistantAttack) {
			return;
		}
		List<ELVONEXSquadController> squadControllers=ELVONEXWorldController.Get().GetSquadAt(gameObject.transform.position,false);
		if (squadControllers != null) {
			for(int i=0;i<squadControllers.Count;++i) {
				ELVONEXSquadController squadController=squadControllers[i];
				if(squadController==this) continue;
				if(squadController.Player==ELVONEX_PLAYER.NONE) continue;
				// A squad of the same player on this tile is tolerated only when it or this squad
				// is a dragon. Every other non-NONE squad still blocks the move.
				if(squadController.Player==Player) {
					if(squadController.ThisIsDragon || ThisIsDragon) {
						continue;
					}
				}
				return;
			}
		}
		amount=Mathf.Min(amount,PeopleHPSum);
		PeopleToSend=amount;
		IsDuringControll=false;
		Path.Clear();
		for(int i=0;i<path.Count;++i)
		{
			ELVONEXPathVertex pathVertex=path[i];
			if(Path.Contains(pathVertex.Vertex.Position)==false) {					
				Path.Add(pathVertex.Vertex.Position);
			}
		}
		MoveAlongPath(true,task);
	}

	/// <summary>
	/// Scores the eight neighbouring tiles and moves people toward the best one. Rows are scanned
	/// y=1,0,-1 and within each row x=1,-1,0, skipping the centre. The score is written into each
	/// tile's shared FreeDirPoints field.
	/// </summary>
	public void RunAfterSpawnOrTypeChange(List<ELVONEXSquadPersonController> peopleList,bool randomDirection=false)
	{
		List<ELVONEXTileController> tilesWithPriority=new List<ELVONEXTileController>();
		int priority=0;
		for(int y=1;y>=-1;--y) {
			for(int column=2;column>=0;--column) {
				int x=0;
				if(column==0) x=0;
				else if(column==1) x=-1;
				else if(column==2) x=1;
				if(x==0 && y==0) continue;
				Vector3 testPos=transform.position+new Vector3(x,y,0);				
				ELVONEXTileController tileController=ELVONEXWorldController.Get().GetTileControllerAt(testPos);
				if(tileController && tileController.Enterable) {
					// The base score is 0.1 per enterable tile already scored, so later-scanned
					// tiles gain a small tie-breaking bonus. Example: the first enterable tile
					// (base 0) owned like MyTile, with no building, squads, resource or combat,
					// scores 0+1+1+1.5+1+2 = 6.5.
					tileController.FreeDirPoints=((float)priority)*0.1f;
					if(tileController.Player==MyTile.Player) {
						tileController.FreeDirPoints+=1f;
					}
					else if(tileController.Player==ELVONEX_PLAYER.NONE) {
						tileController.FreeDirPoints+=0.5f;
					}
					else if(tileController.Player==ELVONEX_PLAYER.NEUTRAL) {
						tileController.FreeDirPoints+=0.25f;
					}
					if(tileController.BuildingOnTile==false) {
						tileController.FreeDirPoints+=1f;
					}
					if(tileController.SquadsList.Count<=0) {
						tileController.FreeDirPoints+=1.5f;
					}
					if(tileController.ResourceOnTile==null) {
						tileController.FreeDirPoints+=1f;
					}
					if(tileController.DuringCombat==false) {
						tileController.FreeDirPoints+=2f;
					}
					tilesWithPriority.Add(tileController);
					++priority;
				}
			}
		}
		// Default direction is one tile down when no neighbour is enterable. After the 0.75 scale
		// below, people shift 0.75 units.
		Vector3 offsetPosition=new Vector3(0,-1,0);
		if(tilesWithPriority.Count>0) {
			// Sorts in descending order of points. The difference is scaled by 100 and truncated
			// to int, so tiles less than 0.01 apart compare equal. For example 6.6 against 6.5
			// gives about 10, which puts 6.6 first.
			tilesWithPriority.Sort(delegate(ELVONEXTileController a,ELVONEXTileController b){
				return (int)(100*(b.FreeDirPoints-a.FreeDirPoints));
			});
			offsetPosition=tilesWithPriority[0].transform.position-MyTile.transform.position;
		}
		offsetPosition*=0.75f;

		foreach(ELVONEXSquadPersonController personController in peopleList) {
			Vector3 reposition=personController.transform.position;
			// When SquadTile is set, only people inside the ±0.5 square around CurrentPosition are
			// moved. Anyone outside it keeps their place.
			if(SquadTile) {
				if(reposition.x < CurrentPosition.x-0.5f || reposition.x>CurrentPosition.x+0.5f ||
				   reposition.y<CurrentPosition.y-0.5f || reposition.y>CurrentPosition.y+0.5f) {
					continue;
				}
			}
			// Random pick biased toward the best tiles: squaring Random.value skews it toward 0.
			// Example: 8 tiles and a value of 0.8 give floor(8·0.75·0.64) = floor(3.84) = 3. With
			// 8 tiles the index can't exceed 6; the clamp guards small lists. The offset is
			// re-chosen for each person.
			if(tilesWithPriority.Count>0 && randomDirection) {
				float randomPriority=UnityEngine.Mathf.Pow(UnityEngine.Random.value,2f);
				int randomInteger=UnityEngine.Mathf.FloorToInt(((float)tilesWithPriority.Count)*0.75f*randomPriority);
				randomInteger=UnityEngine.Mathf.Clamp(randomInteger,0,tilesWithPriority.Count-1);
				offsetPosition=tilesWithPriority[randomInteger].transform.position-MyTile.transform.position;
				offsetPosition*=0.75f;
			}
			Vector3 personOffset=offsetPosition;
			// Diagonal offsets are divided by √2, e.g. (0.75,0.75) becomes about (0.53,0.53). Each
			// nonzero axis sets that coordinate relative to the squad and jitters the other by
			// ±0.2. On a diagonal the y branch overwrites the y jitter, leaving only x jitter.
			if(personOffset.x!=0 && personOffset.y!=0) personOffset/=Mathf.Sqrt(2);
			if(personOffset.x!=0) {
				reposition.x=personOffset.x+transform.position.x;
				reposition.y+=UnityEngine.Random.Range(-0.2f,0.2f);
			}
			if(personOffset.y!=0) {
				reposition.y=personOffset.y+transform.position.y;
				reposition.x+=UnityEngine.Random.Range(-0.2f,0.2f);
			}
			personController.BeginMoveWithoutActivationChange(reposition,1f,1f,1f,false,true);
		}
	}

	/// <summary>
	/// Leading path entries at the squad's current x,y are dropped first. canInstantMove is false
	/// when there are no active People, unless the next vertex is PreviousPosition. The first
	/// branch only records the path and its drawing, and calls MoveAlongPath just when blocked or
	/// on a tile the player doesn't own. The no-people case therefore waits with DuringMovement
	/// set. overrideTask is passed as MoveAlongPath's bool.
	/// </summary>
	public ELVONEXSquadController StartMovement(List<Vector3> path,float peopleToSend,bool overrideTask=false, CYEAISquadHelper.TASK newTask=CYEAISquadHelper.TASK.NONE)
	{
		ELVONEXSquadController splittedSquad=null;	
		while(path.Count>0 && transform.position.x==path[0].x && transform.position.y==path[0].y) {
			path.RemoveAt(0);
		}
		bool canInstantMove=true;
		if (People.Count <= 0) {
			canInstantMove=false;
			if(path.Count>0) {
				Vector3 pathVertex=path[0];
				if(pathVertex.x==PreviousPosition.x && pathVertex.y==PreviousPosition.y) {
					canInstantMove=true;
				}
			}
		}
		if (canInstantMove == false || IsUnderBlocking()
			|| MyTile.Player != Player) {
			WaitForTileSeizure = false;
			IsDuringControll=false;
			Path.Clear();
			foreach (Vector3 pathVertex in path) {
				Path.Add(pathVertex);
			}
			DrawPath.Clear();
			// DrawPath gets the squad's own position only when Path is non-empty. drawPathVertex
			// is never reassigned in the loop, so the 0.01 skip compares every vertex with this
			// start point, not with the previous vertex. The z is copied so the line lies in the
			// squad's plane.
			ELVONEXLineDrawer.PathVertex drawPathVertex = null;
			if (Path.Count > 0) {
				drawPathVertex = new ELVONEXLineDrawer.PathVertex ();
				drawPathVertex.Position = transform.position;
				drawPathVertex.Correct = true;
				DrawPath.Add (drawPathVertex);
			}
			for (int i = 0; i < Path.Count; ++i) {
				ELVONEXLineDrawer.PathVertex drawPathVertexNew = new ELVONEXLineDrawer.PathVertex ();
				drawPathVertexNew.Position = (Vector3)Path [i];
				drawPathVertexNew.Position.z = transform.position.z;
				drawPathVertexNew.Correct = true;
				if (drawPathVertex != null) {
					if ((drawPathVertexNew.Position - drawPathVertex.Position).magnitude <= 0.01f) {
						continue;
					}
				}
				DrawPath.Add (drawPathVertexNew);
			}
			PeopleToSend = peopleToSend;
			DuringMovement = true;

			if (LineDrawer) {
				LineDrawer.SetPath (DrawPath);
			}
			if (IsUnderBlocking () || MyTile.Player != Player) {
				splittedSquad = MoveAlongPath (overrideTask, CYEAISquadHelper.TASK.NONE);
			}
		} else {
			// In this branch the squad can move at once, so MoveAlongPath is always called after
			// the path and its drawing are stored.
			IsDuringControll=false;
			Path.Clear();
			foreach (Vector3 pathVertex in path) {
				Path.Add(pathVertex);
			}
			DrawPath.Clear();
			// Here the start vertex is always added, so DrawPath has at least one entry before
			// SetPath.
			ELVONEXLineDrawer.PathVertex drawPathVertex = new ELVONEXLineDrawer.PathVertex ();
			drawPathVertex.Position = transform.position;
			drawPathVertex.Correct = true;
			DrawPath.Add (drawPathVertex);
			for (int i = 0; i < Path.Count; ++i) {
				ELVONEXLineDrawer.PathVertex drawPathVertexNew = new ELVONEXLineDrawer.PathVertex ();
				drawPathVertexNew.Position = (Vector3)Path [i];
				drawPathVertexNew.Position.z = transform.position.z;
				drawPathVertexNew.Correct = true;
				if (drawPathVertex != null) {
					if ((drawPathVertexNew.Position - drawPathVertex.Position).magnitude <= 0.01f) {
						continue;
					}
				}
				DrawPath.Add (drawPathVertexNew);
			}
			if (LineDrawer && DrawPath.Count>0) {
				LineDrawer.SetPath (DrawPath);
			}

			PeopleToSend=peopleToSend;
			DuringMovement=true;			
			splittedSquad = MoveAlongPath (overrideTask, CYEAISquadHelper.TASK.NONE);
		}
		RefreshDestinationTile();
		return splittedSquad;
	}
	
	/// <summary>
	/// Sends HP toward one destination. It returns this when refused, or when MoveAlongPath returns
	/// no squad. forceToSplit skips only the shared-tile check, not the inactive-people,
	/// exhausted-dragon or distant-attack checks.
	/// </summary>
	public ELVONEXSquadController StartMovement(Vector3 destination,float amount,bool forceToSplit=false)
	{
		if (InactivePeople.Count > 0) {
			Debug.Log ("Trying to MoveWithPathFinding with InactivePeople in squad!");
			return this;
		}
		if (ThisIsDragon && ThisDragon.StopMovementDuringRegeneration && ThisDragon.IsExhausted) {
			return this;
		}
		if (IsBlockedByDistantAttack) {
			return this;
		}
		List<ELVONEXSquadController> squadControllers=ELVONEXWorldController.Get().GetSquadAt(gameObject.transform.position,false);
		if (forceToSplit==false && squadControllers != null) {
			for(int i=0;i<squadControllers.Count;++i) {
				ELVONEXSquadController squadController=squadControllers[i];
				if(squadController==this) continue;
				if(squadController.Player==ELVONEX_PLAYER.NONE) continue;
				return this;
			}
		}
		amount=Mathf.Min(amount,PeopleHPSum);
		PeopleToSend=amount;
		IsDuringControll=false;
		Path.Clear();
		Path.Add(destination);			
		ELVONEXSquadController newSquad=MoveAlongPath(false,CYEAISquadHelper.TASK.NONE);		
		RefreshDestinationTile();
		if(newSquad) {
			return newSquad;
		}
		return this;
	}
	
	/// <summary>
	/// Clears both path lists and pushes the empty DrawPath to LineDrawer so the drawn line
	/// disappears. It then removes the target flag and refreshes the destination tile.
	/// </summary>
	public void StopMovement()
	{
		DuringMovement=false;
		PathByPathFinding=false;
		IsDuringControll=false;
		Path.Clear();
		DrawPath.Clear();
		if (LineDrawer) {
			LineDrawer.SetPath (DrawPath);
		}
		RemoveTargetFlag();
		RefreshDestinationTile();
	}
	
	/// <summary>
	/// The flag is returned to the pool when a pool manager exists and destroyed otherwise. Nulling
	/// the reference makes a second call only clear the text elements.
	/// </summary>
	public void RemoveTargetFlag()
	{
		if (MovementTargetSquadFlag) {
			if(ELVONEXPoolManager.Get()) {
				ELVONEXPoolManager.Get().Push (MovementTargetSquadFlag.gameObject, ELVONEXPoolManager.ObjectType.SQUAD_FLAG);
			}
			else {
				GameObject.Destroy(MovementTargetSquadFlag.gameObject);
			}
			MovementTargetSquadFlag = null;
		}
		ClearTargetFlagTextElements();
	}
	
	/// <summary>
	/// Estimates the HP of list by counting every entry as DefaultHPFracture except the last, which
	/// adds its own HPFracture. Example: default 1, three entries, last at 0.4 gives 3 − 1 + 0.4 =
	/// 2.4. The adjustment depends on this squad's People count, not on list's count.
	/// </summary>
	public float UpdateSum(LinkedList<ELVONEXSquadPersonController> list)
	{
		float result = list.Count * ELVONEXMainConfig.Get().GameplaySettings.DefaultHPFracture;
		if (People.Count > 0) {
			result += -ELVONEXMainConfig.Get().GameplaySettings.DefaultHPFracture + list.Last.Value.HPFracture;
		}
		return result;
	}
	
	public float UpdateSum(List<ELVONEXSquadPersonController> list)
	{
		float result = list.Count * ELVONEXMainConfig.Get().GameplaySettings.DefaultHPFracture;
		if (People.Count > 0) {
			result += -ELVONEXMainConfig.Get().GameplaySettings.DefaultHPFracture + list[list.Count - 1].HPFracture;
		}
		return result;
	}

	/// <summary>
	/// Recomputes both HP totals from scratch by summing HPFracture over People and InactivePeople.
	/// </summary>
	public void UpdateHPSum()
	{
		PeopleHPSum=0;
		
		LinkedList<ELVONEXSquadPersonController>.Enumerator it;
		for ( it=People.GetEnumerator(); it.MoveNext(); ) { 
			ELVONEXSquadPersonController personController=it.Current;
			
			PeopleHPSum += personController.HPFracture;
		}
		
		InactivePeopleHPSum=0;
		for (it=InactivePeople.GetEnumerator(); it.MoveNext(); ) { 
			ELVONEXSquadPersonController personController=it.Current;
			
			InactivePeopleHPSum += personController.HPFracture;
		}
		
		UpdateHPSumFractureBeforeRound();

	}

	/// <summary>
	/// Records the total only when HP differs from the headcount. Example: 3 people holding 2.5 HP
	/// stores 2.5, while 3 people holding exactly 3.0 leave the earlier value in place.
	/// </summary>
	public void UpdateHPSumFractureBeforeRound()
	{
		float hpSum=PeopleHPSum+InactivePeopleHPSum;
		float people=People.Count+InactivePeople.Count;
		if (Mathf.Ceil(hpSum)!=people || hpSum!=people)
		{
			HPSumFractureBeforeRound=hpSum;
		}
		
	}
	
	
	/// <summary>
	/// Takes peopleToTransfer HP from the front of InactivePeople, then from People. A person left
	/// with ≤0.0001 HP is unlinked and returned whole. Otherwise a new person carrying the trimmed
	/// HP is instantiated and the original keeps the rest. Example: 2.5 from three people of 1.0
	/// returns two whole people plus a new 0.5, leaving one person at 0.5. Inverted puts whole
	/// people at the front of the result; split-off people are always appended.
	/// </summary>
	public List<ELVONEXSquadPersonController> TransferPeople(float peopleToTransfer, bool Inverted= false)
	{
		List<ELVONEXSquadPersonController> removedPeople=new List<ELVONEXSquadPersonController>();
		int pos=0;
		LinkedListNode<ELVONEXSquadPersonController> currentItem=InactivePeople.First;
		while(currentItem!=null) {
			LinkedListNode<ELVONEXSquadPersonController> nextItem=currentItem.Next;
			ELVONEXSquadPersonController personController=currentItem.Value;
			if (peopleToTransfer<=0) {
				break;
			}
			
			float trimmedPeople=Mathf.Min(personController.HPFracture,peopleToTransfer);
			peopleToTransfer-=trimmedPeople;
			InactivePeopleHPSum-=trimmedPeople;
			
			if (personController.HPFracture-trimmedPeople<=0.0001f) {
				// Inactive people are unlinked through their stored LLNode, while active people
				// below are unlinked through the current iteration node.
				InactivePeople.Remove(personController.LLNode);
				if (Inverted) {
					removedPeople.Insert(0,personController);
				}
				else {
					removedPeople.Add(personController);
				}		
			}
			else {				
				GameObject newPerson=InstantiateNewPerson(personController.gameObject.transform.position,personController.gameObject.transform.rotation,null);				
				ELVONEXSquadPersonController newPersonController=newPerson.GetComponent<ELVONEXSquadPersonController>();
				newPersonController.IsActive=personController.IsActive;
				newPersonController.HPFracture=trimmedPeople;
				newPersonController.SetPlayer(Player);
				newPersonController.MySquad=this;
				newPersonController.IsNewPerson=true;
				//新建 也要保证相对于针对的小队位置不发生变动
				for (int i=pos; i<InactivePeople.Count; ++i) {
					newPersonController.transform.position=InactivePeople.ElementAt(i).transform.position;
					newPersonController.MoveOffset=InactivePeople.ElementAt(i).MoveOffset;
					pos=i;
					if (pos>=(InactivePeople.Count-1)) {
						pos=0;
					}
				}
				removedPeople.Add(newPersonController);
				personController.HPFracture-=trimmedPeople;
			}
			currentItem=nextItem;
		}		
		pos=0;
		currentItem=People.First;
		while(currentItem!=null) {
			LinkedListNode<ELVONEXSquadPersonController> nextItem=currentItem.Next;
			ELVONEXSquadPersonController personController=currentItem.Value;
			if (peopleToTransfer<=0) {
				break;
			}
			
			float trimmedPeople=Mathf.Min(personController.HPFracture,peopleToTransfer);
			peopleToTransfer-=trimmedPeople;
			PeopleHPSum-=trimmedPeople;
			
			if (personController.HPFracture-trimmedPeople<=0.0001f) {
				People.Remove(currentItem);
				if (Inverted) {
					removedPeople.Insert(0,personController);
				}
				else {
					removedPeople.Add(personController);
				}
			}
			else {				
				GameObject newPerson=InstantiateNewPerson(personController.gameObject.transform.position,personController.gameObject.transform.rotation,null);				
				ELVONEXSquadPersonController newPersonController=newPerson.GetComponent<ELVONEXSquadPersonController>();
				newPersonController.IsActive=personController.IsActive;
				newPersonController.HPFracture=trimmedPeople;
				newPersonController.SetPlayer(Player);
				newPersonController.MySquad=this;
				newPersonController.IsNewPerson=true;
				for (int i=pos; i<People.Count; ++i) {
					newPersonController.transform.position=People.ElementAt(i).transform.position;
					newPersonController.MoveOffset=People.ElementAt(i).MoveOffset;
					pos=i;
					if (pos>=(People.Count-1)) {
						pos=0;
					}
				}
				removedPeople.Add(newPersonController);
				personController.HPFracture-=trimmedPeople;
			}
			currentItem=nextItem;
		}
		// Totals are recomputed after the lists change. ReorganizeSquadDuringBattle runs only when
		// the squad couldn't supply the full amount.
		CleanListOfPeople(People);
		UpdateHPSum();
		if(peopleToTransfer>0)
			ReorganizeSquadDuringBattle();
		return removedPeople;
	}

	public void SetPosition(Vector3 position)
	{
		SetPosition(ELVONEXWorldController.Get().GetTileControllerAt(position));
	}

	/// <summary>
	/// OnExitTile must run before MyTile changes and OnEnterTile after, so tile bookkeeping sees
	/// both the old and the new tile. The z coordinate is kept.
	/// </summary>
	public void SetPosition(ELVONEXTileController destTile)
	{
		OnExitTile();
		MyTile=destTile;
		Vector3 myPosition=destTile.transform.position;
		myPosition.z=transform.position.z;
		transform.position=myPosition;
		CurrentPosition=myPosition;
		OnEnterTile();
		RefreshDestinationTile();
	}
	
	/// <summary>
	/// The GameObject is deactivated while the move is made. A forced teleport snaps via
	/// SetPosition and informs the net controller when one exists. Otherwise, only offline or for
	/// the leading player, it starts a forceToSplit movement with all HP, so a split squad may come
	/// back. Finalization runs when forced or when a different squad was returned, and on the
	/// network only for the leading player.
	/// </summary>
	public ELVONEXSquadController TeleportToTile(ELVONEXTileController destTile, bool forceReposition=false, int colorID=-1)
	{
		StopMovement ();

		Vector3 offsetFromSquadToFlag = Vector3.zero;
		if (SquadFlag) {
			offsetFromSquadToFlag=SquadFlag.transform.position-transform.position;
		}

		ELVONEXSquadController targetSquad = this;

		gameObject.SetActive (false);

	
		if (forceReposition == true) {
			SetPosition (destTile);
			if(ELVONEXNetArmyController.Get()) {
				ELVONEXNetArmyController.Get().SetSquadPosition(NetID,destTile);
			}
		} 
		else if (forceReposition==false)
		{			
			if (ELVONEXNetArmyController.Get()==false || Player == ELVONEXWorldController.Get().GetLeadingPlayer() ) {
				targetSquad = StartMovement (destTile.transform.position, InactivePeopleHPSum + PeopleHPSum, true);
			}
		}		
		Debug.Log("TeleportSquad "+targetSquad+" forceReposition: "+forceReposition);		
		// If StartMovement left no squad, the method falls back to returning this.
		if (targetSquad) {
			targetSquad.StopMovement();
			if((forceReposition || targetSquad!=this) && (!ELVONEXNetArmyController.Get() || Player == ELVONEXWorldController.Get().GetLeadingPlayer())) {
				if(ELVONEXNetArmyController.Get()) {
					ELVONEXNetArmyController.Get().FinalizeTeleporting(targetSquad.NetID,destTile,offsetFromSquadToFlag,colorID);
				}
				FinalizeTeleporting (targetSquad, destTile, offsetFromSquadToFlag, colorID);
			}
		}
		else {
			targetSquad=this;
		}

		// The second StopMovement clears whatever the movement call above set on this squad before
		// it is reactivated.
		StopMovement ();
		gameObject.SetActive (true);
		return targetSquad;
	}
	
	/// <summary>
	/// Records the target tile and plays the effect only when colorID is 0 or more. It remembers
	/// the first portal item on the tile and teleports every active and inactive person.
	/// PreviousPosition gets only x and y; z is kept.
	/// </summary>
	public static void FinalizeTeleporting(ELVONEXSquadController targetSquad, ELVONEXTileController targetTile, Vector3 flagOffset, int colorID)
	{
		targetSquad.LastTeleportingTargetTile = targetTile;

		if (colorID >= 0) {
			ELVONEXPortalItemController.SpawnTeleportEffect (targetTile.transform.position, colorID);
		}

		foreach (ELVONEXItem item in targetTile.AllItemsList) {
			if(item.HelperPortal!=null) {
				targetSquad.LastVisitedPortal=item.HelperPortal;
				break;
			}
		}

		foreach (ELVONEXSquadPersonController person in targetSquad.People) {
			person.TeleportToTile(targetTile);
		}
		foreach (ELVONEXSquadPersonController person in targetSquad.InactivePeople) {
			person.TeleportToTile(targetTile);
		}
		targetSquad.PreviousPosition.x=targetTile.transform.position.x;
		targetSquad.PreviousPosition.y=targetTile.transform.position.y;
		targetSquad.PreviousTile=targetTile;
		targetSquad.UpdateTileUnderPerson ();
				
		ELVONEXSquadDistantAttacks squadAttacks = targetSquad.GetActiveDistantAttacks ();
		if (squadAttacks) {
			squadAttacks.StopForcedAttacking ();
			squadAttacks.FinishDuringDistantAttack ();
			squadAttacks.ClearTargets ();
		}
		// Distant attackers that were forcing or currently targeting the moved squad are stopped
		// and cleared too, not just the squad's own attacks.
		foreach (ELVONEXSquadDistantAttacks squadChecked in ELVONEXWorldController.Get().AllDistantAttackSquads) {
			if(squadChecked && squadChecked.isActiveAndEnabled) {
				if (squadChecked.ForcedTargetSquad == targetSquad || squadChecked.CurrentTargetSquad == targetSquad) {				
					squadChecked.StopForcedAttacking ();
					squadChecked.FinishDuringDistantAttack ();
					squadChecked.ClearTargets ();
				}
			}
		}

		{
			// The clickable mesh is recentred on the people's average position unless a
			// StoryMapController exists. Its mover is reset either way, so it doesn't slide back.
			targetSquad.CalculateAvargePeoplePosition(true);
			if(targetSquad.ClickableMesh) {
				if(ELVONEXWorldController.Get().StoryMapController==false) {
					targetSquad.ClickableMesh.transform.position=targetSquad.AvargePeoplePosition;
				}
				ELVONEXSimpleMover simpleMover=targetSquad.ClickableMesh.GetComponent<ELVONEXSimpleMover>();
				if(simpleMover) {
					simpleMover.StartPos=targetSquad.ClickableMesh.transform.position;
					simpleMover.DestPos=targetSquad.ClickableMesh.transform.position;
					simpleMover.IsDuringMovement=false;
				}
			}			
		}

		// The squad flag keeps its earlier offset from the squad, now measured from the target
		// tile, and its mover is pinned to the new spot.
		if (targetSquad.SquadFlag) {
			targetSquad.SquadFlag.transform.position=targetTile.transform.position + flagOffset;			
			ELVONEXFlagController flag=targetSquad.SquadFlag.GetComponent<ELVONEXFlagController>();
			if(flag) {
				flag.TileUnder=targetTile;
			}
			ELVONEXSimpleMover simpleMover=targetSquad.SquadFlag.GetComponent<ELVONEXSimpleMover>();
			if(simpleMover) {
				simpleMover.StartPos=simpleMover.DestPos=targetSquad.SquadFlag.transform.position;
			}
		}
	}
}
