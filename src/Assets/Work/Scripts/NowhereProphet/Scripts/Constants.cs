/// <summary>
/// Game-wide enums for card sorting, card types and tags, difficulty, factions, game modes,
/// end-of-game reasons, mutators, rarity and rewards. Faction is the only flag set here, and the
/// other enums hold single values. Several of them use aliases or numbers that do not follow
/// declaration order.
/// </summary>
public enum CardSortType
{
    ByCost = 0,
    ByType = 1,
    ByName = 2,
    ByRarity = 3,
    ByFaction = 4,
    ByNewest = 5
}

namespace NowhereProphet
{
    public enum CardType
    {
        NONE = 0,
        LEADER = 1,
        CONVOY = 2,
        TRAP = 3
    }

    /// <summary>
    /// Values jump from 5 to 10, so the tags from OBSTACLE to TECHNOPATH sit at 10 to 15. None is
    /// an alias of NONE.
    /// </summary>
    public enum CardTag
    {
        NONE = 0,
        None = NONE,
        ATTACK = 1,
        ARMOR = 2,
        SHOCK = 3,
        TECH = 4,
        MORALE = 5,
        OBSTACLE = 10,
        CONSTRUCT = 11,
        BEAST = 12,
        DRONE = 13,
        LOOTABLE = 14,
        TECHNOPATH = 15
    }

    /// <summary>
    /// Medium is another name for Normal, and both are 1, so the enum has only three distinct
    /// values.
    /// </summary>
    public enum Difficulty
    {
        Easy = 0,
        Normal = 1,
        Medium = Normal,
        Hard = 2
    }

    [System.Flags]
    public enum Faction
    {
        None = 0,
        Beast = (1 << 0), // 1
        Bandit = (1 << 1), // 2
        Hilltribe = (1 << 2), // 4
        Drone = (1 << 3), // 8
        Leper = (1 << 4), // 16
        Workers = (1 << 5), // 32
        Machinist = (1 << 6), // 64
        RoyalGuard = (1 << 7), // 128
        Crusader = (1 << 8), // 256
        Cultist = (1 << 9), // 512
    };

    public enum GameMode
    {
        Campaign = 0,
        DailyChallenge = 1
    }

    /// <summary>
    /// The members after UNKNOWN are numbered implicitly: Starved is 1, Destroyed is 3,
    /// VictoryUnknown is 4 and FinalCorrupted is 11.
    /// </summary>
    public enum GameOverReason
    {
        UNKNOWN = 0,
        Starved,
        Depressed,
        Destroyed,

        VictoryUnknown,
        FinalIsolated,
        FinalConquer,
        FinalCivilize,
        FinalSymbiosisOrder,
        FinalSymbiosisCivilization,
        FinalSurrender,
        FinalCorrupted
    }

    /// <summary>
    /// Byte-backed, with explicit values from 0 to 13.
    /// </summary>
    public enum Mutator : byte
    {
        ProphetHealth_Refills = 0,
        ProphetHealth_FollowerPain = 1,
        Targeting_EmptyRowToLeader = 2,
        Scrapping_DrawOtherDeck = 3,
        Scrapping_GainEnergy = 4,
        Scrapping_RedrawHand = 5,
        Follower_RefillHealth = 6,
        Follower_ExhaustedNoRetaliate = 7,
        Follower_NoMove = 8,
        Follower_InstantCombatDeath = 9,
        Momentum_StartMax1 = 10,
        Momentum_HoldoverMomentum = 11,
        Momentum_GainMaxIfOutnumbered = 12,
        RouteGeneration_AllUnexplored = 13
    };

    /// <summary>
    /// Numeric order differs from declaration order. Mythic is 2, below Rare (3) and Legendary (4),
    /// so sorting by value gives Common, Mythic, Rare, Legendary, Impossible.
    /// </summary>
    public enum Rarity
    {
        None = 0,
        Null = None,
        Common = 1,
        Rare = 3,
        Legendary = 4,
        Mythic = 2,
        Impossible = 5
    }

    /// <summary>
    /// There is no zero member and Few starts at 1, so a default-initialised value matches no
    /// quantity.
    /// </summary>
    public enum RewardQuantity
    {
        Few = 1,
        Normal = 2,
        Many = 3,
        Massive = 4
    }

    public enum RewardSource
    {
        Nature = 1,
        Tech = 2
    }

    public enum RewardType
    {
        Food = 0,
        ValuableLuxury = 1,
        ValuableTrash = 2,
        Batteries = 3,
        Equipment = 4,
        Hope = 5,
        Followers = 6,
        FollowerBlessed = 7,
        Altruist = 8,
        Believer = 9,
        Scholar = 10,
        OperatorHealth = 11,
        FollowerWounds = 12,
        SpecialEquipment = 13
    }
}
