// Stands in for UnityEngine.Object.Instantiate: copies a GameObject tree the way Unity's serializer does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public partial class Object
	{
		public static Object Instantiate(Object original) { return Clone(original, null, false, null, null); }
		public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, false, null, null); }
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Clone(original, parent, instantiateInWorldSpace, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, true, position, rotation); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Clone(original, parent, true, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false, null, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, false, null, null); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Clone(original, parent, worldPositionStays, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, true, position, rotation); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Clone(original, parent, true, position, rotation); }

		static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
		{
			if (!original)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original is Component ? ((Component)original).go : null);
			if (source == null)
			{
				// This is only a shallow copy, so reference fields such as lists stay shared with
				// the original; Unity copies the object's serialized fields into new values.
				Object copy = (Object)original.MemberwiseClone();
				copy.instanceId = --nextId;
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<Component> outer = EngineHost.BeginDefer();
			GameObject root;
			try
			{
				root = CloneTree(source, map);
				foreach (KeyValuePair<object, object> p in new List<KeyValuePair<object, object>>(map))
					if (p.Key is Component && !(p.Key is Transform))
						CopyFields(p.Key, p.Value, map);
				root.name = source.name + "(Clone)";
				Transform t = root.tr;
				if (parent != null)
					t.SetParent(parent, false);
				if (position.HasValue)
				{
					t.position = position.Value;
					t.rotation = rotation.Value;
				}
				else if (parent == null || worldSpace)
				{
					t.position = source.tr.position;
					t.rotation = source.tr.rotation;
				}
			}
			finally
			{
				EngineHost.EndDefer(outer);
			}
			return original is GameObject ? root : (Object)map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
		{
			GameObject go = source.tr is RectTransform ? new GameObject(source.name, typeof(RectTransform)) : new GameObject(source.name);
			go.selfActive = source.selfActive;
			go.tag = source.tag;
			go.layer = source.layer;
			map[source] = go;
			Transform from = source.tr, to = go.tr;
			map[from] = to;
			to.lpos = from.lpos;
			to.lrot = from.lrot;
			to.lscale = from.lscale;
			RectTransform rf = from as RectTransform, rt = to as RectTransform;
			if (rf != null)
			{
				rt.amin = rf.amin;
				rt.amax = rf.amax;
				rt.piv = rf.piv;
				rt.size = rf.size;
				rt.apos = rf.apos;
			}
			foreach (Component c in source.components)
			{
				if (c is Transform)
					continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.go = go;
				go.components.Add(copy);
				if (c is Behaviour)
					((Behaviour)copy).isEnabled = ((Behaviour)c).isEnabled;
				map[c] = copy;
				EngineHost.Added(copy);
			}
			foreach (Transform child in from.children)
			{
				Transform ct = CloneTree(child.go, map).tr;
				ct.parentT = to;
				to.children.Add(ct);
			}
			return go;
		}

		static readonly Assembly engine = typeof(Object).Assembly;

		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (Serialized(f))
						f.SetValue(to, CopyValue(f.GetValue(from), map));
		}

		static bool Serialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false))
				return false;
			if (f.DeclaringType.Assembly == engine)
				return true;
			return (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && SerializableType(f.FieldType);
		}

		static bool SerializableType(Type t)
		{
			if (t.IsArray)
				return t.GetArrayRank() == 1 && SerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return SerializableType(t.GetGenericArguments()[0]);
			// The .NET Dictionary type carries SerializableAttribute, so a public Dictionary field
			// is copied into the clone here; Unity does not serialize dictionaries.
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.Assembly == engine
				|| !t.IsAbstract && !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false);
		}

		static object CopyValue(object v, Dictionary<object, object> map)
		{
			// A null value stays null here; Unity's serializer replaces a null field of a plain
			// Serializable class with a new instance.
			if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum)
				return v;
			object mapped;
			if (map.TryGetValue(v, out mapped))
				return mapped;
			if (v is Object)
				return v;
			Type t = v.GetType();
			if (v is Delegate)
			{
				Delegate r = null;
				foreach (Delegate d in ((Delegate)v).GetInvocationList())
				{
					object target;
					r = Delegate.Combine(r, d.Target != null && map.TryGetValue(d.Target, out target) ? Delegate.CreateDelegate(t, target, d.Method) : d);
				}
				return r;
			}
			if (t.IsArray)
			{
				Array a = (Array)v, copy = Array.CreateInstance(t.GetElementType(), a.Length);
				map[v] = copy;
				for (int i = 0; i < a.Length; i++)
					copy.SetValue(CopyValue(a.GetValue(i), map), i);
				return copy;
			}
			if (v is IList && t.IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(t);
				map[v] = copy;
				foreach (object e in (IList)v)
					copy.Add(CopyValue(e, map));
				return copy;
			}
			if (v is IDictionary && t.IsGenericType)
			{
				IDictionary copy = (IDictionary)Activator.CreateInstance(t);
				map[v] = copy;
				foreach (DictionaryEntry e in (IDictionary)v)
					copy[CopyValue(e.Key, map)] = CopyValue(e.Value, map);
				return copy;
			}
			if (t.Assembly == engine || t.IsDefined(typeof(SerializableAttribute), false))
			{
				object copy = v;
				if (!t.IsValueType)
				{
					copy = RuntimeHelpers.GetUninitializedObject(t);
					ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
					if (ctor != null)
						ctor.Invoke(copy, null);
					// Recording the copy lets two fields that held the same object share one copy;
					// Unity, outside SerializeReference, gives each field its own copy.
					map[v] = copy;
				}
				CopyFields(v, copy, map);
				return copy;
			}
			return v;
		}
	}
}
