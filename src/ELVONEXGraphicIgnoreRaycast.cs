using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// While enabled, the graphics of this object let pointer clicks through.
/// </summary>
public class ELVONEXGraphicIgnoreRaycast : MonoBehaviour
{
	private Graphic[] Graphics;
	private bool[] WasRaycastTarget;

	void OnEnable()
	{
		Graphics = GetComponents<Graphic>();
		WasRaycastTarget = new bool[Graphics.Length];
		for (int i = 0; i < Graphics.Length; i++)
		{
			WasRaycastTarget[i] = Graphics[i].raycastTarget;
			Graphics[i].raycastTarget = false;
		}
	}

	void OnDisable()
	{
		for (int i = 0; i < Graphics.Length; i++)
		{
			if (Graphics[i])
				Graphics[i].raycastTarget = WasRaycastTarget[i];
		}
	}
}
