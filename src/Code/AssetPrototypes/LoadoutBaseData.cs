/*
 * Abstract base for selectable starting loadouts: a localized name, an unlock ID and whether it
 * starts unlocked, starting resources and cargo rewards, and the opening event plus preset delayed
 * travel events.
 */
using UnityEngine;
using Nortevik.Localization;
using Nortevik.ScriptableObjectDatabase;
using NowhereProphet.GameEvents;

namespace NowhereProphet.AssetPrototypes
{
	public abstract class LoadoutBaseData : BaseModel
	{
		[LocalizerKey(1)]
		public string displayName;
		public string unlockID;
		public bool startsUnlocked;

		[Header("Resources")]
		public int batteries;
		public int food;
		public int hope;
		[SerializeField]
		private GameEventReward[] definedCargo = new GameEventReward[0];

		[Header("Events")]
		public GameEvent startingEvent;
		public DelayedTravelGameEvent[] presetDelayedEvents;

		/// <summary>
		/// Read-only property over the cargo array, which is serialized as a private field.
		/// </summary>
		public GameEventReward[] DefinedCargo
		{
			get { return definedCargo; }
		}
	}
}
