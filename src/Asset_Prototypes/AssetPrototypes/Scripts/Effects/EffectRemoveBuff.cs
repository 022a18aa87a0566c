/*
 * Holds only a buff filter and an amount as asset data. It has no DoEffect override, so it runs
 * only the inherited impact FX.
 */
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;
using UnityEngine;

namespace NowhereProphet.AssetPrototypes.Effects {
	[CreateAssetMenu( menuName = "Pieces/Effect/Effect Remove Buff" )]
	public class EffectRemoveBuff : EffectShowImpactFX {
		public BuffFilter buffFilter;
		public int amount = 1;
	}
}
