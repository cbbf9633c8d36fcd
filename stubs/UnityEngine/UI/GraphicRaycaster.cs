// Stands in for UnityEngine.UI.GraphicRaycaster: finds the raycast-target Graphic of its Canvas under a screen point, from the
// RectTransforms' world corners (through the canvas camera unless the canvas is screen-space overlay), honouring
// CanvasGroup.blocksRaycasts and ICanvasRaycastFilter. Used by EventSystem.IsPointerOverGameObject.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(Canvas))]
	public class GraphicRaycaster : UIBehaviour
	{
		/// <summary>
		/// Gives back only the first hit in GetComponentsInChildren order, a parent ahead of its
		/// children, while Unity's GraphicRaycaster gathers every hit and sorts them front-most
		/// first by depth.
		/// </summary>
		public GameObject Raycast(Vector2 screenPosition)
		{
			Canvas canvas = GetComponent<Canvas>();
			if (canvas == null || !canvas.isActiveAndEnabled)
				return null;
			Camera cam = canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera != null ? canvas.worldCamera : Camera.main;
			Vector3[] corners = new Vector3[4];
			foreach (Graphic g in GetComponentsInChildren<Graphic>())
			{
				RectTransform rt = g.rectTransform;
				if (!g.raycastTarget || !g.isActiveAndEnabled || rt == null)
					continue;
				rt.GetWorldCorners(corners);
				Vector3 lo = cam != null ? cam.WorldToScreenPoint(corners[0]) : corners[0], hi = cam != null ? cam.WorldToScreenPoint(corners[2]) : corners[2];
				if (screenPosition.x >= Mathf.Min(lo.x, hi.x) && screenPosition.x <= Mathf.Max(lo.x, hi.x) && screenPosition.y >= Mathf.Min(lo.y, hi.y)
					&& screenPosition.y <= Mathf.Max(lo.y, hi.y) && Accepts(g.transform, screenPosition, cam))
					return g.gameObject;
			}
			return null;
		}

		static bool Accepts(Transform t, Vector2 screenPosition, Camera cam)
		{
			bool groupsDone = false;
			for (; t != null; t = t.parent)
			{
				foreach (ICanvasRaycastFilter f in t.GetComponents<ICanvasRaycastFilter>())
					if (!(f is Behaviour) || ((Behaviour)f).enabled)
						if (!f.IsRaycastLocationValid(screenPosition, cam))
							return false;
				CanvasGroup g = t.GetComponent<CanvasGroup>();
				if (!groupsDone && g != null && g.enabled)
				{
					if (!g.blocksRaycasts)
						return false;
					groupsDone = g.ignoreParentGroups;
				}
			}
			return true;
		}
	}
}
