using NowhereProphet.Travel;
using NowhereProphet.Conflict;
using NowhereProphet.Convoy;

namespace NowhereProphet.GameEvents
{
    /// <summary>
    /// Contexts in which a game event can be triggered.
    /// </summary>
    public enum GameEventContext
    {
        Travel = 0,
        Conflict = 1
    }

    /// <summary>
    /// Types of game events.
    /// </summary>
    public enum GameEventType
    {
        Fortification = 0,
        Mixed = 1,
        Negative = 2,
        Fluff = 3,
        Encounter = 4,
        Reward = 5,
        Scripted = 6,
        /// <summary>
        /// Numbered implicitly as 7, one past Scripted.
        /// </summary>
        RegularEvent
    }
}
