/*
 * Default path-search rules: every edge is walkable and costs 1; subclasses override these to
 * block or weight edges.
 */
using UnityEngine;

public class ELVONEXFindPathCostEvaluator {

    public virtual bool IsEdgePossible(ELVONEXWalkingEdge edge, ELVONEXWalkingVertex from, ELVONEXWalkingVertex to)
    {
        return true;
    }
	
    public virtual float CalculateEdgeCost(ELVONEXWalkingEdge edge, ELVONEXWalkingVertex from, ELVONEXWalkingVertex to)
    {
		return 1f;
    }
}
