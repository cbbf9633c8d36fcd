using UnityEngine;

/// <summary>
/// Marker component: an ELVONEXCircularAnimation on the same object fades out and widens instead
/// of fading in.
/// </summary>
public class ELVONEXEmoKid : MonoBehaviour
{
}
