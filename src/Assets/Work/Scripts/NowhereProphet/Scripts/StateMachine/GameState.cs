/*
 * State machine vocabulary: the state names, the commands that move between states, and
 * IGameState. OnEnter and OnExit in IGameState are coroutine enumerators that receive the
 * triggering command and its parameters.
 */
using System.Collections;

namespace NowhereProphet.StateMachine
{
    /// <summary>
    /// Possible states in the state machine.
    /// </summary>
    public enum GameStateName
    {
        Init = 0,
        Travel = 1,
        TravelEvent = 2,
        Conflict = 3,
        ConflictEvent = 4
    }

    /// <summary>
    /// State machine commands.
    /// </summary>
    public enum GameStateCommand
    {
        /// <summary>
        /// Only InitTravel is numbered explicitly, and the remaining commands follow as 1 to 5.
        /// </summary>
        InitTravel = 0,
        InitConflictEvent,
        StartEvent,
        EndEvent,
        StartConflict,
        EndConflict
    }

    public interface IGameState
    {
        IEnumerator OnExit(GameStateCommand command, GameStateParams parameters);

        IEnumerator OnEnter(GameStateCommand command, GameStateParams parameters);
    }
}
