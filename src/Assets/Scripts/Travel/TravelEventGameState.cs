/*
 * Event state used while travelling. It keeps EventGameState's behaviour, shows events over the
 * travel controller's current screen, and tags them with the Travel context. The constructor fills
 * the inherited controller and screenManager fields itself.
 */
using NowhereProphet.GameEvents;
using NowhereProphet.Travel;
using UnityEngine;

namespace NowhereProphet.StateMachine
{
    public class TravelEventGameState : EventGameState
    {
        protected readonly TravelController travelController;

        public TravelEventGameState(GameEventController controller, TravelController travelController)
        {
            this.controller = controller;
            this.travelController = travelController;
            this.screenManager = ScreenManager.Instance;
        }

        protected override AbstractScreenController GetBaseScreen()
        {
            return travelController.GetCurrentScreen();
        }
        protected override GameEventContext GetContext()
        {
            return GameEventContext.Travel;
        }
    }
}
