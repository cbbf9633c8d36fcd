using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A path drawn with a finger: the tiles drawn so far, in order, the first being the start tile.
/// </summary>
public class ELVONEXFingerDrawPath : MonoBehaviour
{
	public List<ELVONEXTileController> TilesList = new List<ELVONEXTileController>();
}
