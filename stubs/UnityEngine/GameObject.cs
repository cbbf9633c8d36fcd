// Stands in for UnityEngine.GameObject: active state, components, tags, Find and SendMessage.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver
	}

	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal Transform tr;
		internal bool selfActive = true;
		internal bool asset;
		internal bool keepOnLoad;
		internal bool dying;
		string tagName = "Untagged";

		/// <summary>
		/// Any int is kept here; Unity's layer takes only 0 to 31 and logs an error for other
		/// values.
		/// </summary>
		public int layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			tr = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
			tr.go = this;
			this.components.Add(tr);
			EngineHost.objects.Add(this);
			foreach (Type t in components)
				if (t != typeof(RectTransform) && t != typeof(Transform))
					AddComponent(t);
		}

		public Transform transform { get { return tr; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return selfActive; } }

		public bool activeInHierarchy
		{
			get { return selfActive && !destroyed && (tr.parentT == null || tr.parentT.go.activeInHierarchy); }
		}

		public string tag
		{
			get { return tagName; }
			// Any string is taken as a tag here; Unity throws a UnityException when the tag is not
			// defined in the project.
			set { tagName = value; }
		}

		public bool CompareTag(string tag) { return tagName == tag; }

		public void SetActive(bool value)
		{
			if (selfActive == value)
				return;
			bool was = activeInHierarchy;
			selfActive = value;
			if (activeInHierarchy != was)
				EngineHost.ActiveChanged(this, !was);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			if (type == typeof(RectTransform))
				return tr is RectTransform ? tr : tr.BecomeRect();
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type t in new[] { r.m_Type0, r.m_Type1 })
					if (t != null && GetComponent(t) == null)
						AddComponent(t);
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			EngineHost.Added(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in components)
				if (c.GetType().Name == type)
					return c;
			return null;
		}

		public T[] GetComponents<T>() { return GetComponentsInChildren<T>(true, false); }
		public Component[] GetComponents(Type type) { return Collect<Component>(type, true, false, false).ToArray(); }
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			List<T> all = Collect<T>(typeof(T), includeInactive, true, false);
			return all.Count > 0 ? all[0] : default(T);
		}

		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			List<Component> all = Collect<Component>(type, includeInactive, true, false);
			return all.Count > 0 ? all[0] : null;
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive, true); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return Collect<Component>(type, includeInactive, true, false).ToArray(); }

		T[] GetComponentsInChildren<T>(bool includeInactive, bool children)
		{
			return Collect<T>(typeof(T), includeInactive, children, false).ToArray();
		}

		public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }

		public T GetComponentInParent<T>(bool includeInactive)
		{
			List<T> all = Collect<T>(typeof(T), includeInactive, false, true);
			return all.Count > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInParent<T>(bool includeInactive = false) { return Collect<T>(typeof(T), includeInactive, false, true).ToArray(); }

		List<T> Collect<T>(Type type, bool includeInactive, bool children, bool parents)
		{
			List<T> r = new List<T>();
			Collect(r, type, includeInactive, children, parents);
			return r;
		}

		void Collect<T>(List<T> r, Type type, bool includeInactive, bool children, bool parents)
		{
			if (includeInactive || activeInHierarchy || !(children || parents))
				foreach (Component c in components)
					if (type.IsInstanceOfType(c))
						r.Add((T)(object)c);
			if (children)
				foreach (Transform t in tr.children.ToArray())
					t.go.Collect(r, type, includeInactive, true, false);
			if (parents && tr.parentT != null)
				tr.parentT.go.Collect(r, type, includeInactive, false, true);
		}

		public static GameObject Find(string name)
		{
			string[] path = name.Split('/');
			bool rootOnly = name.StartsWith("/");
			int first = rootOnly ? 1 : 0;
			foreach (GameObject go in EngineHost.objects.ToArray())
			{
				if (go.destroyed || go.asset || go.name != path[first] || (rootOnly && go.tr.parentT != null))
					continue;
				Transform t = go.tr;
				for (int i = first + 1; i < path.Length && t != null; i++)
					t = t.Find(path[i]);
				if (t != null && t.go.activeInHierarchy)
					return t.go;
			}
			return null;
		}

		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject[] all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// An undefined tag gives an empty array here, and null from FindGameObjectWithTag;
			// Unity throws a UnityException for it.
			return EngineHost.objects.FindAll(go => !go.destroyed && !go.asset && go.activeInHierarchy && go.tagName == tag).ToArray();
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!Send(methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!Broadcast(methodName, parameter) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

		bool Broadcast(string methodName, object parameter)
		{
			if (!activeInHierarchy)
				return false;
			bool found = Send(methodName, parameter);
			foreach (Transform t in tr.children.ToArray())
				found |= t.go.Broadcast(methodName, parameter);
			return found;
		}

		bool Send(string methodName, object value)
		{
			bool found = false;
			foreach (Component c in components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.IsDead)
					continue;
				MethodInfo m = EngineHost.FindMethod(c.GetType(), methodName, true);
				if (m == null)
					continue;
				found = true;
				EngineHost.Call(c, m, m.GetParameters().Length == 1 ? new object[] { value } : null);
			}
			return found;
		}
	}
}
