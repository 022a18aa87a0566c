/*
 * Holds the serializable state of one building at a travel location: its kind, level, remaining
 * uses, shop stock, teacher data, faction followers and an optional event. The uses counter
 * decides availability. -1 is never counted down by RemoveOneUse, so the building stays usable,
 * and 0 means spent. GetEvent returns the linked event only while uses is non-zero. GetName
 * prefers an explicit localization key and otherwise falls back to a name derived from the
 * building type.
 */
using System.Collections.Generic;

using NowhereProphet.AssetPrototypes;
using NowhereProphet.GameEvents;
using NowhereProphet.Convoy;
using Nortevik.Localization;

namespace NowhereProphet.Travel
{
    [System.Serializable]
    public class Building
    {
        public enum BuildingType
        {
            Event, Shop, Camp, Teacher, Recruiting
        }
        public enum IconType
        {
            None, Houses, House, Tower, Ruin, Pit, Gate, CryptGate, Stairs, Path
        }

        public BuildingType buildingType;
        public bool isMajor = false;
        public bool isDangerous = false;
        public int level = 0;
        /// <summary>
        /// Starts at -1, which CanBeUsed treats as usable and RemoveOneUse never changes; a
        /// positive value counts down to 0.
        /// </summary>
        public int uses = -1;
        public ConvoyStatChange useCost;
        public List<RewardCard> shopCards;

        public AssetLink<OperatorClass> operatorClass;
        public bool isLearning = false;
        public int? levellingTalentSeed = null;
        public int[] levellingTalentSequence;
        public bool[] uncoveredTalentSequence;

        public Faction faction;
        public List<CardAssetLinkBuyable> followerCards;

        public IconType iconType = IconType.None;

        public string nameKey;

        public AssetLink<GameEvent> buildingEvent;

        public string GetName()
        {
            if (this.nameKey != null)
            {
                return Localizer.Get(this.nameKey);
            }
            return LocaStrings.GetBuildingName(this.buildingType);
        }

        public void RemoveOneUse()
        {
            if (uses > 0)
            {
                uses--;
            }
        }

        /// <summary>
        /// With deplete the building is spent (uses 0). Otherwise it is left with exactly one use,
        /// so a building at -1 or 3 becomes usable once more and then stops.
        /// </summary>
        public void Disable(bool deplete)
        {
            if (deplete)
            {
                uses = 0;
            }
            else
            {
                uses = 1;
            }
        }

        public bool CanBeUsed()
        {
            return uses != 0;
        }

        /// <summary>
        /// A null list, an empty list or a list of only null entries all count as having no cards.
        /// </summary>
        bool HasCards()
        {
            if (shopCards != null)
            {
                for (int i=0; i < shopCards.Count; i++)
                {
                    if (shopCards[i] != null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public GameEvent GetEvent()
        {
            return CanBeUsed() && buildingEvent != null ? buildingEvent.Asset : null;
        }
    }
}
