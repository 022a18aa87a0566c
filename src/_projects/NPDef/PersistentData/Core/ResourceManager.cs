/*
 * A process-wide cache that maps asset paths to loaded LinkableAssets. Link setters fill it, and
 * so do GetObject's loads from Resources.
 */
using System.Collections.Generic;
using UnityEngine;
using NowhereProphet.AssetPrototypes;

namespace NowhereProphet
{
	public static class ResourceManager
	{
        private static Dictionary<string, LinkableAsset> dict = new Dictionary<string, LinkableAsset>(100);
		
		public static void Clear()
		{
			dict.Clear();
		}
		
		public static void AddObject<T>(T obj) where T : LinkableAsset
		{
			// The first object stored for a path wins, and later objects with the same path are
			// ignored instead of replacing it.
			if(dict.ContainsKey(obj.path))
			{
				return;
			}
			dict.Add(obj.path, obj);
		}

		public static T GetObject<T>(string path, bool loadFromResources) where T : LinkableAsset
		{
			LinkableAsset asset;
			bool result = dict.TryGetValue(path, out asset);
			if(result || !loadFromResources)
			{
				return asset as T;
			}

			asset = Resources.Load<T>(path);
			dict.Add(path, asset);
			return asset as T;
		}
	}
}
