/*
 * Base for buff assets: localized name, description and tooltip, an image, flags, and when the
 * buff depletes. It also declares two abstract hooks that subclasses implement to produce the
 * Commands for attaching the buff to a board token or removing it.
 */
using System.Collections.Generic;
using UnityEngine;

using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;
using NowhereProphet.AssetPrototypes.Effects;
using Nortevik.Localization;

namespace NowhereProphet.AssetPrototypes
{
	public abstract class Buff : LinkableAsset
	{
		[LocalizerKey(1)]
		public string buffName;
		[LocalizerKey(2)]
		public string description;
		[LocalizerKey(2)]
		public string tooltip;
		public Sprite image;

		[Header("Buff Basics")]
		public bool isPositive;
		public bool isCritical;
		public bool isDestructible = true;
		public DepleteCondition depleteOn;

		public enum DepleteCondition {
			OnTurnStart,
			OnTrigger,
			OnTurnEnd,
			None,
			InBattle,
		}

		public enum Source {
			Innate,
			Scenario,
			Temporary
		}

		/// <summary>
		/// Implementations here may return null instead of a list, so callers of either hook must
		/// accept null.
		/// </summary>
		public abstract List<Command> GetAddBuffCommands(ConflictData data, BoardToken owner, BoardBuff buff);
		public abstract List<Command> GetRemoveBuffCommands(ConflictData data, BoardToken owner, BoardBuff buff);
	}
}
