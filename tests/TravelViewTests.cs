using System.Linq;
using NowhereProphet.Travel;
using NowhereProphet.Travel.Views;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace NowhereProphet.Tests
{
    // The travel screen's input, as the player gives it in the game scene.
    public class TravelViewTests : EngineTestBase
    {
        [Fact]
        public void ANodeClickedTwiceOnTheMapTravelsTheRoadToIt()
        {
            LoadGameScene();
            TravelData data = Object.FindObjectOfType<TravelController>().GetData();
            Object.FindObjectOfType<RestView>().LeaveRest(); // the camp's road button
            // Lets leaving camp take effect before the start node is read.
            EngineHost.RunFrames(30);
            RouteNode start = data.CurrentRoute.CurrentNode;
            RouteNode target = start.GetOutgoingNodes()[0];
            RouteNodeView view = Object.FindObjectsOfType<RouteNodeView>().First(v => v.LinkedObject == target);

            // The same click event is sent twice.
            var click = new PointerEventData(EventSystem.current);
            view.OnPointerClick(click); // shows the node's details
            Assert.False(data.isTravelling);
            view.OnPointerClick(click); // a second click travels
            Assert.True(data.isTravelling);
            // Frame budget is 60 frames per road step plus two steps of slack; a 3-step road runs
            // 300 frames.
            EngineHost.RunFrames(60 * (start.GetRoadTo(target).numSteps + 2));

            Assert.Same(target, data.CurrentRoute.CurrentNode);
        }
    }
}
