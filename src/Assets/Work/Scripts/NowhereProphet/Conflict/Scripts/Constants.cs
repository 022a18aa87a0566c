/*
 * Shared conflict constants: status effects, outcomes, phase states, damage, deck and enemy types,
 * grid setup, keyword flags and side indices. A global TargetPattern enum sits between the two
 * namespace blocks. Keywords and UnitType are flag sets, and the other enums hold single values.
 */
namespace NowhereProphet.Conflict
{
    public enum ChampionStatus
    {
        None = 0,
        Energized = 1,
        Immune = 2,
        Poisoned = 3,
        Bleeding = 4,
        Burning = 5,
        Stunned = 6,
        MindRelayed = 7,
        ImmuneToPiercing = 8
    }

    public enum ConflictOutcome
    {
        None = 0,
        WinKill = 1,
        WinRecruit = 2,
        WinSurrender = 3,
        WinFlee = 4,
        Loss = 5
    }

    /// <summary>
    /// Values rise in declaration order, from ConflictSetup at 1 to ConflictOutcome at 6.
    /// </summary>
    public enum ConflictState
    {
        None = 0,
        ConflictSetup = 1,
        MulliganStart = 2,
        MulliganSelect = 3,
        ConflictStart = 4,
        ActionPhase = 5,
        ConflictOutcome = 6
    }

    public enum DamageType
    {
        None = 0,
        Projectile = 1,
        Beam = 2,
        Blast = 3,
        Blade = 4,
        Shock = 5,
        Basic = 6
    }

    /// <summary>
    /// Both is 3, which is the bitwise OR of Convoy (1) and Leader (2), although the enum has no
    /// Flags attribute. Explore is another name for Leader, so its value is 2.
    /// </summary>
    public enum DeckType
    {
        Convoy = 1,
        Leader = 2,
        Both = 3,
        Explore = Leader
    }

    public enum EnemyType
    {
        Normal = 0,
        Elite = 1,
        Boss = 2,
        Fortified = 3
    }

    /// <summary>
    /// Because this is a struct with an array field, copying a ConflictGridConfig copies only the
    /// slotTypes reference, so both copies share one grid array.
    /// </summary>
    public struct ConflictGridConfig
    {
        public int width;
        public int height;
        public int numObstacles;
        public int numLootables;
        public int numHazards;
        public int numAdvantages;
        public SlotObstacleType[,] slotTypes;

        public enum SlotObstacleType
        {
            Empty = 0,
            Obstacle = 1,
            Lootable = 2,
            Hazard = 3,
            Advantage = 4
        };
    }

    [System.Flags]
    public enum Keywords
    {
        None = 0,
        Taunt = (1 << 0), // 1
        Charge = (1 << 1), // 2
        Stealth = (1 << 2), // 4
        Sniper = (1 << 3), // 8
        /// <summary>
        /// Bit 16 is named Unused but keeps its position, so every later bit keeps its value.
        /// </summary>
        Unused = (1 << 4), // 16
        Overwhelming = (1 << 5), // 32
        Blast = (1 << 6), // 64
        Barrier = (1 << 7), // 128
        Shielded = (1 << 8), // 256
        FirstStrike = (1 << 9), // 512
        Poison = (1 << 10), // 1024
        Robust = (1 << 11), //2048
        Rage = (1 << 12), //4096
        Cover = (1 << 13),
        Strain = (1 << 14),
        AbilityDelayed = (1 << 15),
        Note = (1 << 16),
        Dying = (1 << 17),
        Preview = (1 << 18),
        NoTrauma = (1 << 19),
        Unobtainable = (1 << 20),
    };

    /// <summary>
    /// These are plain int constants rather than an enum. Neutral is -1, outside the 0 and 1 used
    /// by the two sides.
    /// </summary>
    public static class Side
    {
        public const int Player = 0;
        public const int Enemy = 1;
        public const int Neutral = -1;
    }
}

/// <summary>
/// This enum is byte-backed and outside any namespace. After None the members are numbered 1 to 18
/// implicitly, so FollowingTargetsAndLeader is 18.
/// </summary>
public enum TargetPattern : byte
{
    None = 0,
    GridNeighbors,
    GridColumn,
    GridRow,
    GridRowAndLeader,
    Grid,
    GridAndLeader,
    BothGrids,
    BothGridsAndLeaders,
    TargetLeader,
    TargetOpponentLeader,
    BothLeaders,
    OpposingGridRow,
    OpposingGrid,
    FirstOpposingTarget,
    FirstOpposingTargetOrLeader,
    BothGridRows,
    FollowingTargets,
    FollowingTargetsAndLeader,
    /// <summary>
    /// An alias that equals GridNeighbors (1) and adds no new value.
    /// </summary>
    NeighbourAnyDirection = GridNeighbors
}

namespace NowhereProphet.Conflict
{
    [System.Flags]
    public enum UnitType
    {
        Followers = (1 << 0), // 1
        Constructs = (1 << 1), // 2
        Obstacles = (1 << 2) // 4
    }
}
