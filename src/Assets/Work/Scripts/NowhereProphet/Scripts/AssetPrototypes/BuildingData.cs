/*
 * Serializable building data. BuildingDataEffect holds a major flag, a building type and the
 * shop's reward types. BuildingDataEvent holds a localized name key, an icon, a danger flag and
 * the attached GameEvent.
 */
using System;
using Nortevik.Localization;
using NowhereProphet.GameEvents;
using static NowhereProphet.Travel.Building;

namespace NowhereProphet.AssetPrototypes
{
    [Serializable]
    public struct BuildingDataEffect
    {
        public bool isMajor;
        public BuildingType buildingType;
        public RewardType[] shopInventory;
    }

    [Serializable]
    public struct BuildingDataEvent
    {
        [LocalizerKey(1)]
        public string name;
        public IconType icon;
        public bool isDangerous;
        public GameEvent buildingEvent;
    }
}
