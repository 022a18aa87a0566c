/*
 * Describes what a finished event should consume or change at the current location: a consume flag
 * per building type, a change to the camp count, and whether leaving becomes allowed.
 * ShouldDisableBuilding maps a building type to its flag; Camp and any other unlisted type give
 * false.
 */
namespace NowhereProphet.Travel
{
    public class LocationChangeSet
    {
        public bool consumeBuilding = true;
        public bool consumeShop = false;
        public bool consumeRecruiting = false;
        public bool consumeTeacher = false;
        public bool consumeAllEvents = false;
        public int changeCamps = 0;
        public bool enableLeave = false;
        /// <summary>
        /// Looks only at the four per-type flags; consumeBuilding, changeCamps and enableLeave do
        /// not affect the result.
        /// </summary>
        public bool DoChangeBuilding()
        {
            return consumeShop || consumeRecruiting || consumeTeacher || consumeAllEvents;
        }
        public bool ShouldDisableBuilding(Building.BuildingType type)
        {
            switch (type)
            {
                case Building.BuildingType.Shop:
                    return consumeShop;
                case Building.BuildingType.Teacher:
                    return consumeTeacher;
                case Building.BuildingType.Recruiting:
                    return consumeRecruiting;
                case Building.BuildingType.Event:
                    return consumeAllEvents;
            }
            return false;
        }
    }
}
