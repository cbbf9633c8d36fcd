// Stands in for UnityEngine.Resources: Load returns what the start registered with EngineHost.RegisterResource.
using System;

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type type)
		{
			Object asset;
			if (!EngineHost.resources.TryGetValue(path, out asset) || !asset)
				return null;
			if (typeof(Component).IsAssignableFrom(type) && asset is GameObject)
				return ((GameObject)asset).GetComponent(type);
			return type.IsInstanceOfType(asset) ? asset : null;
		}
	}
}
