/// <summary>
/// One step of a path found by the walking graph.
/// </summary>
public class ELVONEXPathVertex
{
	public ELVONEXWalkingVertex Vertex;
}
