/*
 * Builds Resources paths under "Sprites/" for icons from game enums, names and achievement data,
 * and loads them as sprites. Most lookups put an enum value's name or a fixed string into the
 * path. Types without an icon give null, and so does Resources.Load when no sprite exists at the
 * path.
 */
using UnityEngine;
using NowhereProphet.Travel;
using NowhereProphet.Conflict.Views;
using NowhereProphet.Conflict;
using static NowhereProphet.Travel.Building;
using NowhereProphet.Progress;

namespace NowhereProphet {
	public static class SpriteDirectory {
		public static Sprite Get(string path) {
			return Resources.Load<Sprite>("Sprites/"+path);
		}

		public const string followerResponderGeneric = "FollowerIcons/icon_responder_generic";
		public const string followerResponderIncite = "FollowerIcons/icon_responder_incite";
		public const string followerResponderRevenge = "FollowerIcons/icon_responder_revenge";
		public const string followerMultipleEffects = "FollowerIcons/icon_keyword_multiple";

		/// <summary>
		/// Keywords is used as flags: the flags listed here are cleared first, then a single
		/// remaining keyword from the case list gets its own icon, named after the enum value.
		/// Example: Poison|Dying becomes Poison and loads FollowerIcons/icon_keyword_Poison, while
		/// Poison|Rage matches no case and gets the multiple-effects icon, as does any single
		/// keyword that isn't listed.
		/// </summary>
		public static Sprite GetFollowerKeyword(Keywords keyword) {
			keyword &= ~Keywords.AbilityDelayed;
			keyword &= ~Keywords.Note;
			keyword &= ~Keywords.Dying;
			keyword &= ~Keywords.Preview;
			keyword &= ~Keywords.NoTrauma;
			keyword &= ~Keywords.Unobtainable;
			// no keyword found
			if(keyword == Keywords.None) return null;
			// single keyword item found
			switch (keyword) {
				case Keywords.Sniper:
				case Keywords.Overwhelming:
				case Keywords.Blast:
				case Keywords.FirstStrike:
				case Keywords.Poison:
				case Keywords.Robust:
				case Keywords.Rage:
				case Keywords.Cover: 
					return Get("FollowerIcons/icon_keyword_" + keyword);
				default: return Get(followerMultipleEffects);
			}
		}

		public static Sprite GetSlotAction(SlotView.MarkerType type) {
			// None has no icon; every other value puts its enum name into the path.
			if(type == SlotView.MarkerType.None) return null;
			return Get("SlotActionIcons/slot_action_"+type);
		}

		public static Sprite GetLocationIcon(string name) {
			return Get("LocationIcons/icon_node_" + name);
		}

		public static Sprite GetSpriteForHealType (bool isMajor) {
			// Major healing uses the heal icon and minor healing the camp icon.
			if(isMajor) return GetLocationIcon("heal");
			else return GetLocationIcon("camp");
		}

		public static Sprite GetSpriteForNodeType (RouteNodeType nodeType) {
			switch (nodeType) {
				case RouteNodeType.Camp: return GetLocationIcon("camp");
				case RouteNodeType.Fortification: return GetLocationIcon("fortification");
				case RouteNodeType.Quest: return GetLocationIcon("quest");
				// Node types not listed here have no icon.
				default: return null;
			}
		}

		public static Sprite GetSpriteForLocationType (LocationType locationType) {
			switch (locationType) {
				case LocationType.Event: return GetLocationIcon("event");
				case LocationType.Shop: return GetLocationIcon("shop");
				case LocationType.Heal: return GetLocationIcon("heal");
				case LocationType.Teacher: return GetLocationIcon("teacher");
				case LocationType.Recruiting: return GetLocationIcon("recruiting");
				default: return null;
			}
		}

		public static Sprite GetSpriteForBuildingType(Building.BuildingType buildingType) {
			switch (buildingType) {
				case Building.BuildingType.Event: return GetLocationIcon("event");
				case Building.BuildingType.Shop: return GetLocationIcon("shop");
				case Building.BuildingType.Teacher: return GetLocationIcon("teacher");
				case Building.BuildingType.Recruiting: return GetLocationIcon("recruiting");
				default: return null;
			}
		}

		public static Sprite GetSpriteForBuildingIconType(Building.IconType iconType) {
			switch (iconType) {
				// None still gets the event icon rather than null.
				case Building.IconType.None: return GetLocationIcon("event");
				case Building.IconType.Houses: return GetLocationIcon("houses");
				case Building.IconType.House: return GetLocationIcon("house");
				case Building.IconType.Tower: return GetLocationIcon("tower");
				case Building.IconType.Ruin: return GetLocationIcon("ruin");
				case Building.IconType.Pit: return GetLocationIcon("pit");
				case Building.IconType.Stairs: return GetLocationIcon("stairs");
				case Building.IconType.Gate: return GetLocationIcon("gate");
				// CryptGate's file name is hyphenated.
				case Building.IconType.CryptGate: return GetLocationIcon("gate-crypt");
				case Building.IconType.Path: return GetLocationIcon("path");
				default: return null;
			}
		}

		public static Sprite GetSpriteForMutator(Mutator mut) {
			// The file name comes from the mutator's enum name.
			return Get("MutatorIcons/mutator_"+mut);
		}

		public static Sprite GetAchievementIcon(Achievement achievement) {
			// The file name is the achievement's internalId.
			return Get("Achievements/"+achievement.internalId);
		}
	}
}
