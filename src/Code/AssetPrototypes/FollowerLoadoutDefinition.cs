/*
 * Serializable entry pairing a follower flag with a count and a percentage; the flag defaults to
 * an empty string.
 */
using System;

namespace NowhereProphet.AssetPrototypes
{
	[Serializable]
	public class FollowerLoadoutDefinition
	{
		public string followerFlag = string.Empty;
		public int count;
		public float percentage;
	}
}
