// Stands in for UnityEngine.Canvas, CanvasGroup, CanvasRenderer and ICanvasRaycastFilter: they keep their values; nothing is drawn.
namespace UnityEngine
{
	public enum RenderMode
	{
		ScreenSpaceOverlay,
		ScreenSpaceCamera,
		WorldSpace
	}

	public interface ICanvasRaycastFilter
	{
		bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
	}

	[RequireComponent(typeof(RectTransform))]
	public class Canvas : Behaviour
	{
		public RenderMode renderMode;
		public Camera worldCamera;
		public float planeDistance = 100f;
		public bool overrideSorting;
		public int sortingOrder;
		public string sortingLayerName = "Default";
		public float scaleFactor = 1f;
		public bool pixelPerfect;

		/// <summary>
		/// Does nothing here; Unity brings the layout and graphics of all canvases up to date at
		/// once.
		/// </summary>
		public static void ForceUpdateCanvases() { }
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
		public bool interactable = true;
		public bool blocksRaycasts = true;
		public bool ignoreParentGroups;
	}

	public class CanvasRenderer : Component
	{
		Color color = Color.white;

		public void SetAlpha(float alpha) { color.a = alpha; }
		public float GetAlpha() { return color.a; }
		public void SetColor(Color color) { this.color = color; }
		public Color GetColor() { return color; }
	}
}
