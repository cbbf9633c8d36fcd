// Stands in for UnityEngine's art assets (Texture, Texture2D, Sprite, Material, Shader, Font) and the text enums: plain values,
// no pixels are drawn. A host makes placeholder art with new Texture2D(w, h) and Sprite.Create.
namespace UnityEngine
{
	public enum FontStyle
	{
		Normal,
		Bold,
		Italic,
		BoldAndItalic
	}

	public enum TextAnchor
	{
		UpperLeft,
		UpperCenter,
		UpperRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		LowerLeft,
		LowerCenter,
		LowerRight
	}

	public class Texture : Object
	{
		public int width;
		public int height;
	}

	public class Texture2D : Texture
	{
		Color[] pixels;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
		}

		public void SetPixel(int x, int y, Color color) { pixels[y * width + x] = color; }
		public Color GetPixel(int x, int y) { return pixels[y * width + x]; }
		public void SetPixels(Color[] colors) { colors.CopyTo(pixels, 0); }
		public Color[] GetPixels() { return (Color[])pixels.Clone(); }
		/// <summary>
		/// Apply does nothing here; Unity uploads the pixel changes to the GPU.
		/// </summary>
		public void Apply() { }
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }

		public Bounds bounds
		{
			get { return new Bounds((new Vector3(rect.width * 0.5f, rect.height * 0.5f) - (Vector3)pivot) / pixelsPerUnit, new Vector3(rect.width, rect.height) / pixelsPerUnit); }
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			Sprite s = new Sprite();
			s.texture = texture;
			s.rect = rect;
			s.pivot = Vector2.Scale(rect.size, pivot);
			s.pixelsPerUnit = pixelsPerUnit;
			return s;
		}
	}

	public class Shader : Object
	{
		/// <summary>
		/// Always makes a shader with the given name; Unity returns null for a name it cannot find.
		/// </summary>
		public static Shader Find(string name)
		{
			Shader s = new Shader();
			s.name = name;
			return s;
		}
	}

	public class Material : Object
	{
		public Shader shader;
		public Color color = Color.white;

		public Material(Shader shader) { this.shader = shader; }

		public Material(Material source)
		{
			shader = source.shader;
			color = source.color;
			name = source.name;
		}
	}

	public class Font : Object
	{
	}
}
