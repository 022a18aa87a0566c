/*
 * Pairs a current state with a command and gives the pair value equality, so two transitions built
 * from the same state and command compare equal and hash alike.
 */
namespace NowhereProphet.StateMachine
{
    public class GameStateTransition
    {
        readonly GameStateName currentState;
        readonly GameStateCommand command;

        public GameStateTransition(GameStateName currState, GameStateCommand com)
        {
            currentState = currState;
            command = com;
        }

        public override int GetHashCode()
        {
            // Derived from the same two fields Equals compares, so equal transitions always
            // produce equal hashes.
            return 17 + 31 * currentState.GetHashCode() + 31 * command.GetHashCode();
        }
        public override bool Equals(object obj)
        {
            var other = obj as GameStateTransition;
            return other != null && currentState.Equals(other.currentState) && command.Equals(other.command);
        }
    }
}
