// Stands in for the UnityEngine.UI layout helpers and CanvasScaler: they keep their values; no layout is computed.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class LayoutGroup : UIBehaviour
	{
		public TextAnchor childAlignment;
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing;
		public bool childForceExpandWidth = true;
		public bool childForceExpandHeight = true;
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
	}

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
	}

	public class GridLayoutGroup : LayoutGroup
	{
		public enum Constraint
		{
			Flexible,
			FixedColumnCount,
			FixedRowCount
		}

		public Vector2 cellSize = new Vector2(100f, 100f);
		public Vector2 spacing;
		public Constraint constraint;
		public int constraintCount = 2;
	}

	public class LayoutElement : UIBehaviour
	{
		public bool ignoreLayout;
		public float minWidth = -1f;
		public float minHeight = -1f;
		public float preferredWidth = -1f;
		public float preferredHeight = -1f;
		public float flexibleWidth = -1f;
		public float flexibleHeight = -1f;
	}

	public class ContentSizeFitter : UIBehaviour
	{
		public enum FitMode
		{
			Unconstrained,
			MinSize,
			PreferredSize
		}

		public FitMode horizontalFit;
		public FitMode verticalFit;
	}

	public static class LayoutRebuilder
	{
		/// <summary>
		/// Does nothing here; Unity recomputes the layout of the root and its children at once.
		/// </summary>
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
		public static void MarkLayoutForRebuild(RectTransform rect) { }
	}

	public class CanvasScaler : UIBehaviour
	{
		public enum ScaleMode
		{
			ConstantPixelSize,
			ScaleWithScreenSize,
			ConstantPhysicalSize
		}

		public ScaleMode uiScaleMode;
		public float scaleFactor = 1f;
		public Vector2 referenceResolution = new Vector2(800f, 600f);
		public float matchWidthOrHeight;
	}
}
