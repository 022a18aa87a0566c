/*
 * Defines the convoy vocabulary shared across the game: tracked stats, follower kinds, genders,
 * follower states and mindsets, and reputation tiers. FollowerState and FollowerMindset carry the
 * Flags attribute, so one field can hold several of their values at once.
 */
using UnityEngine;
using Nortevik;

namespace NowhereProphet.Convoy
{
    /// <summary>
    /// Members take implicit values 0 to 13 in declaration order, so inserting a member shifts the
    /// number of every member after it.
    /// </summary>
    public enum ConvoyStat
    {
        Food,
        Batteries,
        Followers,
        Hope,
        FollowerBlessed,
        OperatorHealth,
        Focus,
        Valuables,
        Experience,
        Days,
        Altruist,
        Believer,
        Scholar,
        FollowerWounds
    }

    public enum FollowerType
    {
        Cat = 0,
        Human = (1 << 0), // 1
        Beast = (1 << 1), // 2
        Drone = (1 << 2), // 4
        Construct = (1 << 3), // 8
        Obstacle = (1 << 4) // 16
    }

    public enum Gender
    {
        Undefined = 0,
        Male = 1,
        Female = 2,
        Shared = 3
    }

    [System.Flags]
    public enum FollowerState
    {
        /// <summary>
        /// No member is zero, so a default-initialised FollowerState matches no named state.
        /// </summary>
        Normal = (1 << 0), // 1
        Wounded = (1 << 1), // 2
        Blessed = (1 << 2), // 4
        Dead = (1 << 3) // 8
    }

    [System.Flags]
    public enum FollowerMindset
    {
        None = 0,
        Null = None,
        Believer = (1 << 0), // 1
        Scholar = (1 << 1), // 2
        Altruist = (1 << 2) // 4
    }

    public enum Reputation
    {
        None = 0,
        Hated = 1,
        Despised = 2,
        Unfavorable = 3,
        Okay = 4,
        Respected = 5,
        Beloved = 6,
        Venerated = 7
    }
}
