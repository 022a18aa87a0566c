/*
 * Base class for scriptable assets that links find and cache by their path string.
 */
using UnityEngine;

namespace NowhereProphet.AssetPrototypes
{
	public abstract class LinkableAsset : ScriptableObject
	{
		public string path;
	}
}
