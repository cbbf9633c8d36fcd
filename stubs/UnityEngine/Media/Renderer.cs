// Stands in for UnityEngine's renderers (Renderer, SpriteRenderer, MeshRenderer) and TextMesh: they keep their values; nothing is drawn.
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public int sortingOrder;
		public string sortingLayerName = "Default";
		public int sortingLayerID;
		public Material sharedMaterial;

		/// <summary>
		/// Hands out the shared material itself; Unity's getter gives the renderer its own copy on
		/// first access.
		/// </summary>
		public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public bool flipX;
		public bool flipY;

		public override Bounds bounds
		{
			get
			{
				if (sprite == null)
					return base.bounds;
				Vector3 scale = transform.lossyScale;
				Bounds b = sprite.bounds;
				return new Bounds(transform.position + Vector3.Scale(b.center, scale), Vector3.Scale(b.size, new Vector3(Mathf.Abs(scale.x), Mathf.Abs(scale.y), Mathf.Abs(scale.z))));
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	[RequireComponent(typeof(MeshRenderer))]
	public class TextMesh : Component
	{
		public string text = string.Empty;
		public Font font;
		public int fontSize;
		public FontStyle fontStyle;
		public float characterSize = 1f;
		public TextAnchor anchor;
		public Color color = Color.white;
	}
}
