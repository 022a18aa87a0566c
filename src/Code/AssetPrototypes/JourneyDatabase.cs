/*
 * Returns the journey at a list position, or null for any index outside 0 to Count-1.
 */
using Nortevik.ScriptableObjectDatabase;

namespace NowhereProphet.AssetPrototypes
{
	public class JourneyDatabase : Database<JourneyData>
	{
		public JourneyData GetByIndex(int index)
		{
			if (index < 0 || index >= data.Count)
				return null;
			return data[index];
		}
	}
}
