/*
 * Game state for the travel map. OnEnter passes the incoming parameters to the TravelController,
 * then activates it, then waits for the screen manager to show the controller's current screen.
 * The cast means any non-travel parameters arrive as null. OnExit only deactivates the controller.
 */
using System.Collections;
using NowhereProphet.Travel;
using UnityEngine;
using NowhereProphet.GameEvents;

namespace NowhereProphet.StateMachine
{
    public class TravelGameState : IGameState
    {
        readonly TravelController controller;
        readonly ScreenManager screenManager;

        public TravelGameState(TravelController controller)
        {
            this.controller = controller;
            this.screenManager = ScreenManager.Instance;
        }

        public IEnumerator OnEnter(GameStateCommand command, GameStateParams parameters)
        {
            controller.HandleGameStateParams(parameters as GameStateParamsTravel);
            controller.Activate();
            yield return screenManager.StartCoroutine(screenManager.ShowScreen(controller.GetCurrentScreen(), null, null));
            yield break;
        }

        public IEnumerator OnExit(GameStateCommand command, GameStateParams parameters)
        {
            controller.Deactivate();
            yield break;
        }
    }

}
