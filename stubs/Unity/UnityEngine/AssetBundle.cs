// Stand-in for UnityEngine: AssetBundle, a named set of assets that the host builds and registers with EngineLoop.RegisterAssetBundle.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		readonly List<Object> m_Assets = new List<Object>();

		public AssetBundle(string name, params Object[] assets)
		{
			m_Name = name;
			foreach (Object asset in assets)
			{
				EngineLoop.MakeAsset(asset);
				m_Assets.Add(asset);
			}
		}

		public Object mainAsset { get { return m_Assets.Count > 0 ? m_Assets[0] : null; } }

		public bool Contains(string name) { return Find(name, null) != null; }

		public Object LoadAsset(string name) { return Find(name, null); }
		public Object LoadAsset(string name, Type type) { return Find(name, type); }
		public T LoadAsset<T>(string name) where T : Object { return (T)Find(name, typeof(T)); }

		public AssetBundleRequest LoadAssetAsync(string name) { return LoadAssetAsync(name, typeof(Object)); }
		public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object { return LoadAssetAsync(name, typeof(T)); }

		public AssetBundleRequest LoadAssetAsync(string name, Type type)
		{
			AssetBundleRequest request = new AssetBundleRequest(Find(name, type));
			request.SetDone();
			return request;
		}

		/// <summary>
		/// Does nothing; Unity frees the bundle and, if asked, its loaded objects.
		/// </summary>
		public void Unload(bool unloadAllLoadedObjects)
		{
		}

		/// <summary>
		/// No file is read: the path only looks up a registered bundle, and the request completes
		/// at once, holding null when none matches.
		/// </summary>
		public static AssetBundleCreateRequest LoadFromFileAsync(string path)
		{
			AssetBundle bundle = EngineLoop.FindAssetBundle(path);
			if (bundle == null) Debug.LogError("Unable to open archive file: " + path);
			AssetBundleCreateRequest request = new AssetBundleCreateRequest(bundle);
			request.SetDone();
			return request;
		}

		Object Find(string name, Type type)
		{
			if (name == null) return null;
			string file = name.Replace('\\', '/');
			file = file.Substring(file.LastIndexOf('/') + 1);
			int dot = file.LastIndexOf('.');
			string bare = dot > 0 ? file.Substring(0, dot) : file;
			foreach (Object o in m_Assets)
			{
				if (o == null || !(string.Equals(o.name, name, StringComparison.OrdinalIgnoreCase) || string.Equals(o.name, bare, StringComparison.OrdinalIgnoreCase))) continue;
				if (type == null || type.IsInstanceOfType(o)) return o;
				if (o is GameObject && typeof(Component).IsAssignableFrom(type))
				{
					Component c = ((GameObject)o).GetComponent(type);
					if (c != null) return c;
				}
			}
			return null;
		}
	}
}
