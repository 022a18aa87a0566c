/*
 * Database entry tying a Faction value to its artwork, its event encounter image and its combat
 * music, which defaults to PRIMITIVE.
 */
using UnityEngine;
using Nortevik.ScriptableObjectDatabase;

namespace NowhereProphet.AssetPrototypes
{
	public class FactionData : BaseModel
	{
		public Faction faction;
		public Sprite image;
		public Sprite eventEncounterImage;
		public Config.MusicType combatMusic = Config.MusicType.PRIMITIVE;
	}
}
