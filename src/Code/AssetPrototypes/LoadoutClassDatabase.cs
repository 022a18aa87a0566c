/*
 * Loadout database for class loadouts; its lookups come from LoadoutDatabase.
 */
namespace NowhereProphet.AssetPrototypes
{
	public class LoadoutClassDatabase : LoadoutDatabase<LoadoutClassData>
	{
	}
}
