// Stands in for UnityEngine.Object: identity, name, the "destroyed equals null" rule, Destroy and the Find helpers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Object
	{
		static int nextId;
		internal int instanceId = --nextId;
		internal bool destroyed;
		string objectName = string.Empty;

		public string name
		{
			get { Component c = this as Component; return c != null ? (c.go != null ? c.go.name : string.Empty) : objectName; }
			set { Component c = this as Component; if (c != null) { if (c.go != null) c.go.name = value; } else objectName = value; }
		}

		public int GetInstanceID() { return instanceId; }

		internal bool IsDead
		{
			get { return destroyed || (this is Component && ((Component)this).go == null); }
		}

		public static implicit operator bool(Object o) { return (object)o != null && !o.IsDead; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = (object)a == null || a.IsDead, bn = (object)b == null || b.IsDead;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && IsDead; }
		public override int GetHashCode() { return instanceId; }
		public override string ToString() { return IsDead ? "null" : name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (obj && !IsAsset(obj))
				EngineHost.ScheduleDestroy(obj, t);
		}

		static bool IsAsset(Object obj)
		{
			GameObject go = obj as GameObject ?? (obj is Component ? ((Component)obj).go : null);
			if (go != null && go.asset)
				Debug.LogError("Destroying assets is not permitted to avoid data loss.");
			return go != null && go.asset;
		}

		public static void DestroyImmediate(Object obj)
		{
			if (obj && !IsAsset(obj))
				EngineHost.DestroyNow(obj);
		}

		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (obj && (allowDestroyingAssets || !IsAsset(obj)))
				EngineHost.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
			if (go)
			{
				if (go.transform.parent != null)
					Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
				else
					go.keepOnLoad = true;
			}
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			Object[] all = FindObjectsOfType(typeof(T));
			T[] r = new T[all.Length];
			Array.Copy(all, r, all.Length);
			return r;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> r = new List<Object>();
			foreach (GameObject go in EngineHost.objects)
			{
				if (go.destroyed || go.asset || !go.activeInHierarchy)
					continue;
				if (type.IsInstanceOfType(go))
					r.Add(go);
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c))
						r.Add(c);
			}
			return r.ToArray();
		}
	}
}
