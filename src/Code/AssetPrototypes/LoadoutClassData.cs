/*
 * Class loadout that adds a leader operator definition and preset event flags.
 */
namespace NowhereProphet.AssetPrototypes
{
	public class LoadoutClassData : LoadoutBaseData
	{
		public OperatorDefinition leader;
		public string[] presetEventFlags;
	}
}
