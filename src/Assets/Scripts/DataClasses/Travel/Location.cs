/*
 * Runtime state of a location the convoy visits: level, an optional custom name, leave flags, its
 * buildings and a link to its LocationData asset. SetLocationData must be called before the
 * getters, because they all read through linkedData.Asset. It also replaces the building list with
 * an empty one and copies canLeave from the asset. GetDisplayName uses the custom name when it is
 * non-empty and otherwise localizes the asset's display name.
 */
using System.Collections.Generic;

using NowhereProphet.AssetPrototypes;
using NowhereProphet.GameEvents;
using Nortevik.Localization;

namespace NowhereProphet.Travel
{
    public class Location
    {
        public int level;
        public string name;
        public bool canLeave;
        public bool hasLeft;
        public AssetLink<LocationData> linkedData;
        public List<Building> buildings;

        /// <summary>
        /// Returns the raw displayType key unlocalized, unlike GetDisplayType, which passes the
        /// same field through Localizer.
        /// </summary>
        public string LocationDataName
        {
            get
            {
                return linkedData.Asset.displayType;
            }
        }

        public string LocationDataHint
        {
            get
            {
                return linkedData.Asset.locationHint;
            }
        }

        public LocationType LocationType { get { return linkedData.Asset.locationType; } }

        public void SetLocationData(LocationData data)
        {
            this.linkedData = new AssetLink<LocationData>(data);
            this.buildings = new List<Building>();
            this.canLeave = data.canLeave;
        }

        public GameEvent GetEnterEvent()
        {
            return linkedData.Asset.GetEnterEvent();
        }

        public string GetDisplayName()
        {
            if (name != null && name != string.Empty)
            {
                return name;
            }
            return Localizer.Get(linkedData.Asset.displayName);
        }

        public string GetDisplayType()
        {
            return Localizer.Get(linkedData.Asset.displayType);
        }
    }
}
