// Stand-in for the engine's asset bundles (not the real engine): a bundle is a folder of the disc folder; its text files
// load as TextAssets, its images as blank textures, its sounds as blank clips, next to what the host registered for it.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public sealed class AssetBundleBuffer
	{
	}

	public sealed class AssetBundle : Object
	{
		string mKey;

		internal AssetBundle(string key)
		{
			mKey = key;
			name = Path.GetFileName(key);
		}

		public Object mainAsset { get { return Load(null, typeof(Object)); } }
		public Object Load(string name) { return Load(name, typeof(Object)); }
		public Object[] LoadAll() { return LoadAll(typeof(Object)); }

		public Object Load(string name, Type type)
		{
			Object[] found = Find(name, type);
			return found.Length > 0 ? found[0] : null;
		}

		public Object[] LoadAll(Type type) { return Find(null, type); }

		// the bundle's objects of that type (and that name, unless null)
		Object[] Find(string name, Type type)
		{
			List<Object> found = new List<Object>();
			List<Object> registered;
			if (EngineHost.mBundleAssets.TryGetValue(mKey, out registered))
				foreach (Object o in registered)
				{
					// a prefab loads as its GameObject or as one of its components, whichever is asked for
					Object asset = o;
					if (!type.IsInstanceOfType(o) && o is Component c)
						asset = c.gameObject;
					if (!type.IsInstanceOfType(asset) && asset is GameObject g && typeof(Component).IsAssignableFrom(type))
						asset = g.GetComponent(type);
					if (Named(o.name, name) && type.IsInstanceOfType(asset))
						found.Add(asset);
				}
			string folder = WiiDVDFile.DvdPath(mKey);
			if (Directory.Exists(folder))
				foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
				{
					string assetName = Path.GetFileNameWithoutExtension(file);
					Object asset = Named(assetName, name) ? Resources.FileAsset(file, assetName) : null;
					if (asset != null && type.IsInstanceOfType(asset))
						found.Add(asset);
				}
			return found.ToArray();
		}

		static bool Named(string assetName, string name) { return name == null || string.Equals(assetName, name, StringComparison.OrdinalIgnoreCase); }
	}
}
