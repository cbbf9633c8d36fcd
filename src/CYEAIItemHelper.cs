using UnityEngine;

/// <summary>
/// Marks an item the computer side may use; ELVONEXItem picks it up in Awake.
/// </summary>
public class CYEAIItemHelper : MonoBehaviour
{
}
