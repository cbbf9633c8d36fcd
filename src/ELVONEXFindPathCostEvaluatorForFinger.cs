/*
 * Path rules for a path drawn with a finger: costs and basic passability come from an input
 * evaluator, and edges back into any tile the finger path already covers are refused, except its
 * first tile.
 */
using UnityEngine;

public class ELVONEXFindPathCostEvaluatorForFinger : ELVONEXFindPathCostEvaluator {

    public ELVONEXSquadController Squad = null;
    public ELVONEXFingerDrawPath Finger = null;
	public ELVONEXFindPathCostEvaluatorForInput CostEvaluatorForInput = null;

    /// <summary>
    /// Needs CostEvaluatorForInput set whenever Finger is set; without a Finger no edge is
    /// possible.
    /// </summary>
    public override bool IsEdgePossible(ELVONEXWalkingEdge edge, ELVONEXWalkingVertex from, ELVONEXWalkingVertex to)
    {
		if(!Finger)
			return false;
		bool isPossible = CostEvaluatorForInput.IsEdgePossible(edge,from,to);
		if(isPossible&&Finger)
		{
			foreach(ELVONEXTileController prevTile in Finger.TilesList)
			{
				if(edge.ConnectTo.Tile==prevTile)
				if(prevTile!=Finger.TilesList[0])
				{
					return false;
				}
			}
		}
        return isPossible;
    }
	
	public override float CalculateEdgeCost(ELVONEXWalkingEdge edge, ELVONEXWalkingVertex from, ELVONEXWalkingVertex to)
    {
		return CostEvaluatorForInput.CalculateEdgeCost(edge,from,to);
    }
}
