// Stands in for Unity Standard Assets' image effects: PostEffectsBase is a plain MonoBehaviour (no rendering).
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class PostEffectsBase : MonoBehaviour
	{
	}
}
