// Stands in for UnityEngine.UI graphics (Graphic, MaskableGraphic, Image, Text): they keep their values; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform), typeof(CanvasRenderer))]
	public abstract class Graphic : UIBehaviour
	{
		public Color color = Color.white;
		public bool raycastTarget = true;
		public Material material;

		public RectTransform rectTransform { get { return transform as RectTransform; } }
		public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }

		public CanvasRenderer canvasRenderer { get { return GetComponent<CanvasRenderer>(); } }

		/// <summary>
		/// Both cross-fades set the target at once and ignore duration and ignoreTimeScale; Unity
		/// tweens toward it over duration.
		/// </summary>
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { canvasRenderer.SetAlpha(alpha); }

		public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
		{
			CanvasRenderer r = canvasRenderer;
			r.SetColor(useAlpha ? targetColor : new Color(targetColor.r, targetColor.g, targetColor.b, r.GetColor().a));
		}

		public virtual void SetAllDirty() { }
		public virtual void SetNativeSize() { }
	}

	public abstract class MaskableGraphic : Graphic
	{
		public bool maskable = true;
	}

	public class Image : MaskableGraphic
	{
		public enum Type
		{
			Simple,
			Sliced,
			Tiled,
			Filled
		}

		public Sprite sprite;
		public Type type;
		public bool preserveAspect;
		[SerializeField] float m_FillAmount = 1f;
		Sprite m_OverrideSprite;

		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
		public Sprite overrideSprite { get { return m_OverrideSprite != null ? m_OverrideSprite : sprite; } set { m_OverrideSprite = value; } }

		public override void SetNativeSize()
		{
			Sprite s = overrideSprite;
			RectTransform rt = rectTransform;
			if (s == null || rt == null)
				return;
			rt.anchorMax = rt.anchorMin;
			// Divides by a fixed 100 where Unity uses the canvas's referencePixelsPerUnit.
			rt.sizeDelta = new Vector2(s.rect.width, s.rect.height) / (s.pixelsPerUnit / 100f);
		}
	}

	public class Text : MaskableGraphic
	{
		[SerializeField] string m_Text = string.Empty;
		public Font font;
		public int fontSize = 14;
		public FontStyle fontStyle;
		public TextAnchor alignment;

		public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
	}
}
