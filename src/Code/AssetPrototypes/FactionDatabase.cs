/*
 * Finds the first FactionData whose faction equals the given one; List.Find returns null when none
 * matches.
 */
using Nortevik.ScriptableObjectDatabase;

namespace NowhereProphet.AssetPrototypes
{
	public class FactionDatabase : Database<FactionData>
	{
		public FactionData GetFactionData(Faction faction)
		{
			return data.Find(item => item.faction == faction);
		}
	}
}
