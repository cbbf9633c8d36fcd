using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A tile in the world's walking graph, with the edges leaving it.
/// </summary>
public class ELVONEXWalkingVertex
{
	public ELVONEXTileController Tile;
	public int Index;
	public Vector2 Index2D;
	public Vector3 Position;
	public List<ELVONEXWalkingEdge> Edges = new List<ELVONEXWalkingEdge>();
}
