/*
 * Loadout database for convoy loadouts; its lookups come from LoadoutDatabase.
 */
namespace NowhereProphet.AssetPrototypes
{
	public class LoadoutConvoyDatabase : LoadoutDatabase<LoadoutConvoyData>
	{
	}
}
