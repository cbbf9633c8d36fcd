/// <summary>
/// A one-way step between two neighbouring tiles of the walking graph.
/// </summary>
public class ELVONEXWalkingEdge
{
	public ELVONEXWalkingVertex ConnectFrom;
	public ELVONEXWalkingVertex ConnectTo;
}
