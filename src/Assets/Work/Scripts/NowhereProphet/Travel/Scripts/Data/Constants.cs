/*
 * Travel map constants: terrain flags, route quality, route node types and location types.
 */
using System;

namespace NowhereProphet.Travel
{
    [Flags]
    public enum TerrainType
    {
        Savannah = (1 << 0), // 1
        Desert = (1 << 1), // 2
        Mountains = (1 << 2), // 4
        Swamp = (1 << 3), // 8
        Urban = (1 << 4), // 16
        Crypt = (1 << 5) // 32
    }

    /// <summary>
    /// The values 1, 2 and 4 are powers of two, but the enum has no Flags attribute.
    /// </summary>
    public enum RouteQuality
    {
        Poor = 1,
        Medium = 2,
        Great = 4
    }

    public enum RouteNodeType
    {
        None = 0,
        /// <summary>
        /// Basic is an alias of None, and both are 0.
        /// </summary>
        Basic = None,
        Fortification = 1,
        Loot = 2,
        Food = 3,
        Milestone = 4,
        Location = 5,
        Shop = 6,
        Heal = 7,
        Quest = 8,
        Recruiting = 9,
        Teacher = 10,
        Camp = 11
    }

    public enum LocationType
    {
        Event = 0,
        Milestone = 1,
        Shop = 2,
        Heal = 3,
        Teacher = 4,
        Recruiting = 5,
        Stronghold = 6,
        /// <summary>
        /// None follows Stronghold implicitly and takes the value 7.
        /// </summary>
        None
    }
}
