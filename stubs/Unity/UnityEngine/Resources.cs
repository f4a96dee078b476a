// Stand-in for UnityEngine: Resources, loads the assets the host registered with EngineLoop.RegisterResource.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path) { return EngineLoop.LoadResource(path, null); }
		public static Object Load(string path, Type systemTypeInstance) { return EngineLoop.LoadResource(path, systemTypeInstance); }
		public static T Load<T>(string path) where T : Object { return (T)EngineLoop.LoadResource(path, typeof(T)); }

		public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }

		public static ResourceRequest LoadAsync(string path, Type type)
		{
			// The asset is loaded right here on the calling thread, and the request is already
			// done when returned, unlike Unity, which loads over later frames.
			ResourceRequest request = new ResourceRequest(EngineLoop.LoadResource(path, type));
			request.SetDone();
			return request;
		}

		public static Object[] LoadAll(string path) { return EngineLoop.LoadResources(path, null).ToArray(); }

		public static T[] LoadAll<T>(string path) where T : Object
		{
			List<T> list = new List<T>();
			foreach (Object o in EngineLoop.LoadResources(path, typeof(T))) list.Add((T)o);
			return list.ToArray();
		}
	}
}
