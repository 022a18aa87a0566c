/*
 * Serializable holder of one gear Power; HasPower reports whether it is set.
 */
using System;

namespace NowhereProphet.AssetPrototypes
{
	[Serializable]
	public class GearPowerEffect
	{
		public Power power;

		public bool HasPower()
		{
			return power != null;
		}
	}
}
