/*
 * Database entry for a journey: its route generation config, map image, map size (1500 by default)
 * and music track index.
 */
using UnityEngine;
using Nortevik.ScriptableObjectDatabase;
using NowhereProphet.Travel.RouteGeneration;

namespace NowhereProphet.AssetPrototypes
{
	public class JourneyData : BaseModel
	{
		public RouteMapConfig routeConfig;
		public Sprite mapImage;
		public float mapSize = 1500f;
		public int musicTrack;
	}
}
