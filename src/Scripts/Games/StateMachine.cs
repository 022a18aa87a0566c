/*
 * Defines game states as objects with OnEnter and OnExit coroutines, plus a MonoBehaviour that
 * switches between them. GameStateMachine looks up the next state by the pair of current state and
 * command in a transitions table, then runs the old state's OnExit and the new state's OnEnter in
 * turn, working through queued commands one after another. The conflict state shows the conflict
 * screen through ScreenManager. Event states show a base screen, put the event screen on top of it
 * as an overlay, and remove that overlay on exit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NowhereProphet;
using NowhereProphet.StateMachine;
using NowhereProphet.GameEvents;
using NowhereProphet.Conflict;
using System.Linq;

namespace NowhereProphet.StateMachine {
	public class ConflictEventGameState : EventGameState {
		protected readonly ConflictController conflictController;

		public ConflictEventGameState (GameEventController controller, ConflictController conflictController) {
			this.controller = controller;
			this.conflictController = conflictController;
			// EventGameState uses controller and screenManager, and this constructor fills both
			// in.
			this.screenManager = ScreenManager.Instance;
		}

		protected override AbstractScreenController GetBaseScreen () {
			// The event overlay is shown on top of whatever conflict screen is current.
			return conflictController.GetCurrentScreen();
		}

		protected override GameEventContext GetContext () {
			return GameEventContext.Conflict;
		}
	}

	public class ConflictGameState : IGameState {
		private readonly ConflictController controller;
		private readonly ScreenManager screenManager;

		public ConflictGameState (ConflictController controller) {
			this.controller = controller;
			this.screenManager = ScreenManager.Instance;
		}

		public IEnumerator OnEnter(GameStateCommand command, GameStateParams parameters) {
			// Parameters of any other type arrive as null through the as cast.
			controller.HandleStateParams(parameters as GameStateParamsConflict);
			controller.Activate();
			// Yields until the screen's show coroutine finishes, so the machine doesn't move to
			// the next queued command before then.
			yield return screenManager.StartCoroutine(screenManager.ShowScreen(controller.GetCurrentScreen()));
		}

		public IEnumerator OnExit(GameStateCommand command, GameStateParams parameters) {
			// Only deactivates the controller; the conflict screen stays until the next state
			// shows another screen.
			controller.Deactivate();
			yield break;
		}
	}

	public abstract class EventGameState : IGameState {
		protected GameEventController controller;
		protected ScreenManager screenManager;

		public virtual IEnumerator OnEnter(GameStateCommand command, GameStateParams parameters) {
			controller.SetContext(GetContext());
			controller.HandleStateParams(parameters as GameStateParamsGameEvent);
			controller.Activate();
			// Showing the base screen first clears any overlays; if that screen is already
			// current, only OnShown runs.
			yield return screenManager.StartCoroutine(screenManager.ShowScreen(GetBaseScreen()));
			yield return screenManager.StartCoroutine(
				screenManager.AddOverlay(controller.GetScreen())
			);
		}

		public IEnumerator OnExit(GameStateCommand command, GameStateParams parameters) {
			controller.Deactivate();
			// Removes whichever overlay is on top at exit, which after OnEnter is the event screen
			// unless another overlay was added since.
			yield return screenManager.StartCoroutine(screenManager.RemoveTopOverlay());
		}

		protected abstract AbstractScreenController GetBaseScreen();
		protected abstract GameEventContext GetContext();
	}

	public class GameStateMachine : MonoBehaviour {
		private    Dictionary<GameStateTransition, GameStateName>  transitions;	// transitions to states. Relevant for determining when you can go to a specific state
		private    Dictionary<GameStateName, IGameState>           stateActors;	// executors of the actual state code. Its important, that this is a separate object from the data structure of the states
		private    GameStateName                                   currentStateName;

		private bool isInTransition = false;
		/// <summary>
		/// Commands and their parameters sit in two parallel queues and are dequeued together, so
		/// each pair stays matched.
		/// </summary>
		private Queue<GameStateCommand> commandQueue = new Queue<GameStateCommand>();
		private Queue<GameStateParams> paramsQueue = new Queue<GameStateParams>();

		public void Init (Dictionary<GameStateTransition, GameStateName> _transitions, Dictionary<GameStateName, IGameState> _stateActors, GameStateName startState) {
			transitions = _transitions;
			stateActors = _stateActors;
			currentStateName = startState;
		}

		/// <summary>
		/// Calls made during a transition only enqueue; the running coroutine handles them in
		/// order, each checked against the state reached by the ones before it. Example:
		/// ChangeState(X) and then ChangeState(Y) while X's OnExit runs means Y is checked from X's
		/// target state.
		/// </summary>
		public void ChangeState(GameStateCommand command, GameStateParams parameters = null) {
			commandQueue.Enqueue(command);
			paramsQueue.Enqueue(parameters);

			if(!isInTransition) {
				StartCoroutine(DoStateTransition());
			}
		}

		/// Does the exiting/entering for the states.
		private IEnumerator DoStateTransition() {
			isInTransition = true;
			while(commandQueue.Count > 0) {
				GameStateCommand command = commandQueue.Dequeue();
				GameStateParams parameters = paramsQueue.Dequeue();

				// An illegal command is logged and skipped, and the rest of the queue still runs.
				if(!CanExecuteCommand(command)) {
					Debug.Log("StateMachine: Illegal change attempt (from "+currentStateName+" with Command "+command+"!");
				} else {
					GameStateName nextStateName = GetNameForCommand(command);

					// A state name without an actor gives null; its exit or enter step is skipped,
					// but the state name still changes.
					IGameState lastState = GetStateForName(currentStateName);
					IGameState nextState = GetStateForName(nextStateName);

					// execute exit actions
					if(lastState != null) yield return StartCoroutine(lastState.OnExit(command, parameters));

					// set new state
					SetCurrentGameStateName(nextStateName);

					// execute enter actions
					if(nextState != null) yield return StartCoroutine(nextState.OnEnter(command, parameters));
				}
			}
			isInTransition = false;
		}

		private bool CanExecuteCommand(GameStateCommand command) {
			// The command is legal only if the table has an entry for this pair of current state
			// and command.
			GameStateTransition transition = new GameStateTransition(currentStateName, command);	
			return transitions.ContainsKey(transition);
		}

		// Determining the next state
		private GameStateName GetNameForCommand(GameStateCommand command) {
			GameStateTransition transition = new GameStateTransition(currentStateName, command);
			// Called only after CanExecuteCommand, so the key exists.
			return transitions[transition];		
		}

		private IGameState GetStateForName(GameStateName stateEnum) {
			if(stateActors.ContainsKey(stateEnum)) {
				return stateActors[stateEnum];
			}
			return null;
		}

		/// <summary>
		/// Set between OnExit and OnEnter, so the old name is current during OnExit and the new one
		/// during OnEnter; the name is also mirrored to ConvoyHolder.
		/// </summary>
		private void SetCurrentGameStateName(GameStateName stateName) {
			currentStateName = stateName;
			ConvoyHolder.Instance.SetGameStateName(stateName);
		}

		public GameStateName GetCurrentGameStateName() {
			return currentStateName;
		}
	}
}
