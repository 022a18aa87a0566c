/*
 * Generic loadout lookup by unlock ID or by the starts-unlocked flag, returning the first match in
 * list order, or null when none matches.
 */
using Nortevik.ScriptableObjectDatabase;

namespace NowhereProphet.AssetPrototypes
{
	public class LoadoutDatabase<T> : Database<T> where T : LoadoutBaseData
	{
		public T GetByUnlockID(string unlockID)
		{
			return data.Find(item => item.unlockID == unlockID);
		}

		public T GetDefault()
		{
			return data.Find(item => item.startsUnlocked);
		}
	}
}
