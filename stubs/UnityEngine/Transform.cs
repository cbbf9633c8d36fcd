// Stands in for UnityEngine.Transform and RectTransform: the hierarchy and a simple (2D-minded) world transform.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space
	{
		World,
		Self
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform parentT;
		internal List<Transform> children = new List<Transform>();
		internal Vector3 lpos;
		internal Quaternion lrot = Quaternion.identity;
		internal Vector3 lscale = Vector3.one;

		internal virtual Vector3 LocalPos
		{
			get { return lpos; }
			set { lpos = value; }
		}

		public Vector3 localPosition
		{
			get { return LocalPos; }
			set { LocalPos = value; }
		}

		public Quaternion localRotation
		{
			get { return lrot; }
			set { lrot = value; }
		}

		public Vector3 localScale
		{
			get { return lscale; }
			set { lscale = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return lrot.eulerAngles; }
			set { lrot = Quaternion.Euler(value); }
		}

		public Vector3 position
		{
			get { return parentT == null ? LocalPos : parentT.TransformPoint(LocalPos); }
			set { LocalPos = parentT == null ? value : parentT.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentT == null ? lrot : parentT.rotation * lrot; }
			set { lrot = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale { get { return parentT == null ? lscale : Vector3.Scale(parentT.lossyScale, lscale); } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p) { return Divide(Quaternion.Inverse(rotation) * (p - position), lossyScale); }
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

		static Vector3 Divide(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x != 0f ? a.x / b.x : 0f, b.y != 0f ? a.y / b.y : 0f, b.z != 0f ? a.z / b.z : 0f);
		}

		public void Translate(Vector3 t, Space relativeTo = Space.Self) { position += relativeTo == Space.Self ? TransformDirection(t) : t; }
		public void Translate(float x, float y, float z, Space relativeTo = Space.Self) { Translate(new Vector3(x, y, z), relativeTo); }

		public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
		{
			Quaternion q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self)
				lrot = lrot * q;
			else
				rotation = q * rotation;
		}

		public void Rotate(float x, float y, float z, Space relativeTo = Space.Self) { Rotate(new Vector3(x, y, z), relativeTo); }

		public void LookAt(Vector3 target)
		{
			Vector3 d = target - position;
			rotation = Quaternion.Euler(-Mathf.Atan2(d.y, new Vector2(d.x, d.z).magnitude) * Mathf.Rad2Deg, Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg, 0f);
		}

		public Transform parent
		{
			get { return parentT; }
			set { SetParent(value, true); }
		}

		public Transform root { get { return parentT == null ? this : parentT.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }

		public void SetParent(Transform p) { SetParent(p, true); }

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == parentT)
				return;
			if (p != null && p.IsChildOf(this))
			{
				Debug.LogError("SetParent: the new parent is a child of " + name);
				return;
			}
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			bool wasActive = go.activeInHierarchy;
			if (parentT != null)
				parentT.children.Remove(this);
			parentT = p;
			if (p != null)
				p.children.Add(this);
			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				lscale = p == null ? ws : Divide(ws, p.lossyScale);
			}
			if (p != null && p.go.asset)
				MarkAsset();
			if (go.activeInHierarchy != wasActive)
				EngineHost.ActiveChanged(go, !wasActive);
		}

		void MarkAsset()
		{
			go.asset = true;
			foreach (Transform c in children)
				c.MarkAsset();
		}

		public bool IsChildOf(Transform p)
		{
			for (Transform t = this; t != null; t = t.parentT)
				if (t == p)
					return true;
			return false;
		}

		public Transform Find(string path)
		{
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			foreach (Transform c in children)
			{
				if (c.name != first)
					continue;
				Transform r = slash < 0 ? c : c.Find(path.Substring(slash + 1));
				if (r != null)
					return r;
			}
			return null;
		}

		public Transform FindChild(string path) { return Find(path); }

		public int GetSiblingIndex()
		{
			if (parentT != null)
				return parentT.children.IndexOf(this);
			int i = 0;
			foreach (GameObject r in EngineHost.RootObjects())
			{
				if (r == go)
					return i;
				i++;
			}
			return 0;
		}

		public void SetSiblingIndex(int index)
		{
			// Root transforms keep their place here; Unity also reorders root objects in the
			// scene.
			if (parentT == null)
				return;
			parentT.children.Remove(this);
			parentT.children.Insert(Mathf.Clamp(index, 0, parentT.children.Count), this);
		}

		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		public void DetachChildren()
		{
			foreach (Transform c in children.ToArray())
				c.SetParent(null);
		}

		public IEnumerator GetEnumerator()
		{
			for (int i = 0; i < children.Count; i++)
				yield return children[i];
		}

		internal RectTransform BecomeRect()
		{
			RectTransform r = new RectTransform();
			r.go = go;
			r.awoken = awoken;
			r.parentT = parentT;
			r.children = children;
			r.lpos = lpos;
			r.lrot = lrot;
			r.lscale = lscale;
			if (parentT != null)
				parentT.children[parentT.children.IndexOf(this)] = r;
			foreach (Transform c in children)
				c.parentT = r;
			go.components[go.components.IndexOf(this)] = r;
			go.tr = r;
			destroyed = true;
			return r;
		}
	}

	public sealed class RectTransform : Transform
	{
		public enum Axis
		{
			Horizontal,
			Vertical
		}

		internal Vector2 amin = new Vector2(0.5f, 0.5f);
		internal Vector2 amax = new Vector2(0.5f, 0.5f);
		internal Vector2 piv = new Vector2(0.5f, 0.5f);
		internal Vector2 size = new Vector2(100f, 100f);
		internal Vector2 apos;

		public Vector2 anchorMin { get { return amin; } set { amin = value; } }
		public Vector2 anchorMax { get { return amax; } set { amax = value; } }
		public Vector2 pivot { get { return piv; } set { piv = value; } }
		public Vector2 sizeDelta { get { return size; } set { size = value; } }
		public Vector2 anchoredPosition { get { return apos; } set { apos = value; } }

		Rect ParentRect { get { RectTransform p = parentT as RectTransform; return p != null ? p.rect : new Rect(); } }

		Vector2 AnchorReference
		{
			get
			{
				Rect pr = ParentRect;
				return new Vector2(pr.x + Mathf.LerpUnclamped(amin.x, amax.x, piv.x) * pr.width, pr.y + Mathf.LerpUnclamped(amin.y, amax.y, piv.y) * pr.height);
			}
		}

		internal override Vector3 LocalPos
		{
			get { Vector2 a = AnchorReference; return new Vector3(a.x + apos.x, a.y + apos.y, lpos.z); }
			set { Vector2 a = AnchorReference; apos = new Vector2(value.x - a.x, value.y - a.y); lpos.z = value.z; }
		}

		public Rect rect
		{
			get
			{
				Rect pr = ParentRect;
				float w = size.x + (amax.x - amin.x) * pr.width, h = size.y + (amax.y - amin.y) * pr.height;
				return new Rect(-piv.x * w, -piv.y * h, w, h);
			}
		}

		public Vector2 offsetMin
		{
			get { return apos - Vector2.Scale(size, piv); }
			set
			{
				Vector2 d = value - offsetMin;
				size -= d;
				apos += Vector2.Scale(d, Vector2.one - piv);
			}
		}

		public Vector2 offsetMax
		{
			get { return apos + Vector2.Scale(size, Vector2.one - piv); }
			set
			{
				Vector2 d = value - offsetMax;
				size += d;
				apos += Vector2.Scale(d, piv);
			}
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float value)
		{
			Rect pr = ParentRect;
			if (axis == Axis.Horizontal)
				size.x = value - (amax.x - amin.x) * pr.width;
			else
				size.y = value - (amax.y - amin.y) * pr.height;
		}

		public void GetWorldCorners(Vector3[] corners)
		{
			Rect r = rect;
			corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
			corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
			corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
			corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
		}
	}
}
