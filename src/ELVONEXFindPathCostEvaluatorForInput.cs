/*
 * Path rules for moving a squad by player input. IsEdgePossible blocks tiles that are not
 * enterable or that hold squads the moving squad may not pass, according to the input and gameplay
 * settings, and allows the start tile and, outside the story map, the target tile.
 * CalculateEdgeCost starts at 1, adds a small position-based tie-breaker, then favours owned or
 * neutral ground and penalises slow tiles, contested enemy tiles, nearby rival squads and distant
 * attackers.
 */
using UnityEngine;

public class ELVONEXFindPathCostEvaluatorForInput : ELVONEXFindPathCostEvaluator {

    public ELVONEXSquadController Squad = null;

    public override bool IsEdgePossible(ELVONEXWalkingEdge edge, ELVONEXWalkingVertex from, ELVONEXWalkingVertex to)
    {

        /// First check if this tile is enterable.
        if (edge.ConnectTo.Tile.Enterable==false)
        {
            return false;
        }

        /// Check if this is our destiny.
        if (edge.ConnectTo.Tile==from.Tile ||
			( ELVONEXWorldController.IsStoryMap==false &&
            edge.ConnectTo.Tile==to.Tile  )
			)
        {
            return true;
        }

        /// then check if there is someone who is blocking that
        if (Squad && edge.ConnectTo.Tile.SquadsList.Count > 0)
        {
            foreach (ELVONEXSquadController tempSquad in edge.ConnectTo.Tile.SquadsList)
            {
				if(tempSquad.People.Count<=0) continue;
                if (tempSquad.People.Count > 0)
                {
                    // A squad is an obstacle when it has a player other than NONE, is a dragon,
                    // stands still, has no path left or is fighting, so a playerless squad
                    // mid-path does not block. An obstacle can still be passed when the setting
                    // allows it and it is a same-player, same-type squad not in combat.
                    if ((tempSquad.Player!=ELVONEX_PLAYER.NONE)||
						(tempSquad.ThisDragon)||
						(tempSquad.IsDuringMovement==false)||
						(tempSquad.MovementPath.Count<=0)||
						(tempSquad.IsDuringCombat))
                    {
                        if (ELVONEXMainConfig.Get().InputSettings.CanMoveTroughSameType==false||
							tempSquad.IsDuringCombat||
							tempSquad.Player!=this.Squad.Player||
							tempSquad.SquadType!=this.Squad.SquadType)
                        {
                            return false;
                        }
                    }
                }
                // A squad that can be fought in melee blocks any squad of a different type.
                if (tempSquad.CanMeleeWithHis)
                {
                    if (tempSquad.SquadType != Squad.SquadType)
                    {
                        return false;
                    }
                }
                // When oversize squads are not allowed, a same-player, same-type squad that is not
                // melee-able and already holds the people cap, counting active and inactive HP,
                // blocks the tile; e.g. with a cap of 50, 40 plus 10 blocks.
                if(!ELVONEXMainConfig.Get().InputSettings.CanSendOversizePeopleCount)
                {
                    if(!tempSquad.CanMeleeWithHis&&
                        tempSquad.Player==Squad.Player&&
                        tempSquad.SquadType==Squad.SquadType&&
                        tempSquad.PeopleHPSumValue+tempSquad.InactivePeopleHPSumValue >= ELVONEXMainConfig.Get().GameplaySettings.PeopleCapPerSquad)
                    {
                        return false;
                    }
                }
            }
        }

        return true;
    }

    public override float CalculateEdgeCost(ELVONEXWalkingEdge edge, ELVONEXWalkingVertex from, ELVONEXWalkingVertex to)
    {
		float result = 1f;
		// Small tie-breaker from tile position, vertex index and 2D step length, so equal-cost
		// paths resolve the same way each time; e.g. a diagonal step of length about 1.41 adds
		// about 0.141.
		float hashValue = (edge.ConnectTo.Tile.transform.position.x + edge.ConnectTo.Tile.transform.position.y * 1.12345f ) * 0.001f;
		hashValue += edge.ConnectTo.Index * 0.0001f;
        hashValue += (edge.ConnectFrom.Index2D - edge.ConnectTo.Index2D).magnitude * 0.1f;
		result += hashValue;
		bool hasSquad = Squad;
		
		// Moving between two tiles both held by other non-neutral players costs extra in
		// proportion to the time left to convert the source tile: (1 - MorphProgress) divided by
		// the morph speed, times 0.018. E.g. progress 0.5 at speed 0.25 adds 2 * 0.018 = 0.036; at
		// speed 0 there is no division.
		if(hasSquad && ELVONEXMainConfig.Get().GameplaySettings.CanMoveFromEnemyToEnemyTile==false)
		{
			if(Squad.AlwaysCanMoveOnAllTiles==false)
			if(edge.ConnectFrom.Tile.Player!=ELVONEX_PLAYER.NEUTRAL&&
               edge.ConnectFrom.Tile.Player!=Squad.Player &&
               edge.ConnectTo.Tile.Player!=ELVONEX_PLAYER.NEUTRAL&&
               edge.ConnectTo.Tile.Player!=Squad.Player)
			{
                float leftMorphValueToConvert = 1f - edge.ConnectFrom.Tile.MorphProgress;
                float morphSpeedFromTile = edge.ConnectFrom.Tile.MorphingSpeedPerPerson * Squad.RealTileMorphingSpeed;
                if (morphSpeedFromTile > 0f)
                    leftMorphValueToConvert /= morphSpeedFromTile;
                result += leftMorphValueToConvert * 0.018f;
			}
		}
		
		if(hasSquad)
		{
            // Any tile not owned by the squad adds 0.1.
            if (edge.ConnectTo.Tile.Player != Squad.Player)
                result += 0.1f;

			if(Squad.AlwaysCanMoveOnAllTiles==false)
			{
				// Leaving a tile the squad does not own for an owned or neutral tile subtracts
				// 0.5, neutral to neutral included; otherwise entering a tile it does not own from
				// an owned or neutral tile adds 0.5, e.g. own to neutral costs 0.5 more.
				if(edge.ConnectFrom.Tile.Player!=Squad.Player &&
					(edge.ConnectTo.Tile.Player==Squad.Player || edge.ConnectTo.Tile.Player==ELVONEX_PLAYER.NEUTRAL))
				{
					result -= 0.5f;
				}
				else
				if(edge.ConnectTo.Tile.Player!=Squad.Player)
				{
					if(edge.ConnectFrom.Tile.Player==Squad.Player || edge.ConnectFrom.Tile.Player==ELVONEX_PLAYER.NEUTRAL)
					{
						result += 0.5f;
					}
				}
				
				// Slow tiles cost up to 21 each for source and target: a multiplier of 1 or more
				// adds nothing, 0.5 adds 10.5, 0 adds 21.
				result+=21f * (1f-Mathf.Clamp(edge.ConnectFrom.Tile.MovementSpeedMultiplier,0f,1f));
				result+=21f * (1f-Mathf.Clamp(edge.ConnectTo.Tile.MovementSpeedMultiplier,0f,1f));
                
                // Each non-empty same-type squad on the target tile that stands on a tile the
                // moving squad does not own and is within 3 units of it adds 1.
                if (edge.ConnectTo.Tile.SquadsList.Count > 0)
                {
                    foreach (ELVONEXSquadController tempSquad in edge.ConnectTo.Tile.SquadsList)
                    {
						if(tempSquad.People.Count<=0) continue;

                        if(tempSquad.SquadType!=Squad.SquadType) continue;
                        if(tempSquad.SquadTile.Player==Squad.Player) continue;
                        if((tempSquad.transform.position-Squad.transform.position).magnitude<=3f)
                        {
                            result+=1f;
                        }
                    }
                }
			}
			
			// Each movement-blocking distant attacker listed on the target tile adds 4, unless it
			// belongs to the moving squad's player or stands on the destination tile.
			foreach(ELVONEXSquadController tempSquad in edge.ConnectTo.Tile.SquadsWithDistantAttackList)
			{
				if(tempSquad.Player==Squad.Player) continue;
				if(tempSquad.SquadTile==to.Tile) continue;
				if(tempSquad.HelperDistantAttacks.BlockDistantAttackTarget)
				{
					result+=4f;
				}
			}
		}

		// A negative total falls back to the tie-breaker value alone instead of returning a
		// negative cost.
		if(result<0f) return hashValue;
		return result;
    }
}
