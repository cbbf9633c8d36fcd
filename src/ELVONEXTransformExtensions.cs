/*
 * Casts a Transform to RectTransform; a plain Transform gives null.
 */
using UnityEngine;

public static class ELVONEXTransformExtensions
{
	public static RectTransform AsRectTransform(this Transform transform)
	{
		return transform as RectTransform;
	}
}
