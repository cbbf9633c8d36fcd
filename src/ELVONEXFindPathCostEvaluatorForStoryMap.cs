/*
 * Path rules for the story map: the story map controller decides which tiles a squad may enter,
 * and cost grows with edge length, with a discount for tiles that have a story path controller.
 */
using UnityEngine;

public class ELVONEXFindPathCostEvaluatorForStoryMap : ELVONEXFindPathCostEvaluator
{
	public ELVONEXSquadController Squad = null;

	public override bool IsEdgePossible (ELVONEXWalkingEdge edge, ELVONEXWalkingVertex from, ELVONEXWalkingVertex to)
	{
        /// Check if this is our destiny.
        if (edge.ConnectTo.Tile==from.Tile ||
            (ELVONEXWorldController.IsStoryMap==false &&
            edge.ConnectTo.Tile==to.Tile  )
            )
        {
            return true;
        }


		// Without a squad, off the story map, or without a story map controller, every edge is
		// allowed.
		if(Squad&&ELVONEXWorldController.IsStoryMap)
		{
			if(ELVONEXWorldController.Get().StoryMapController)
			if(ELVONEXWorldController.Get().StoryMapController.CanEnterTile(edge.ConnectFrom.Tile,edge.ConnectTo.Tile,Squad)==false)
			{
				return false;
			}
		}

		return true;
	}

	public override float CalculateEdgeCost (ELVONEXWalkingEdge edge, ELVONEXWalkingVertex from, ELVONEXWalkingVertex to)
	{
        float result = 1f;

        // Edges into the destination tile cost a flat 1, whatever their length.
        if (edge.ConnectTo.Tile==to.Tile)
            return result;

        // The edge's own length.
        result += (edge.ConnectFrom.Position - edge.ConnectTo.Position).magnitude;

		if(Squad)
		{
			if(edge.ConnectTo.Tile.Player!=Squad.Player && ELVONEXWorldController.IsStoryMap==false)
			{
				result ++;
			}

			// Tiles with a story path controller are 0.25 cheaper, so paths follow them; e.g. a
			// step of length 2 costs 3, or 2.75 onto such a tile.
			if(edge.ConnectTo.Tile.StoryMapPathController)
			{
				result -= 0.25f;
			}
		}

		if (result < 0f)
		{
			result = 0f;
		}

		return result;
	}
}
