using System.Collections.Generic;
using System.Linq;
using Nortevik.ScriptableObjectDatabase;
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Convoy;
using NowhereProphet.GameEvents;
using NowhereProphet.StateMachine;
using NowhereProphet.Travel;
using NowhereProphet.Travel.RouteGeneration;
using UnityEngine;
using Xunit;

namespace NowhereProphet.Tests
{
    public class TravelTests : EngineTestBase
    {
        TravelController travel;
        ConvoyHolder convoy;
        readonly List<GameStateCommand> commands = new List<GameStateCommand>();
        readonly List<GameStateParams> commandParams = new List<GameStateParams>();

        // The game scene as the host starts it: GameController makes a new game and enters the travel state.
        void NewGame()
        {
            Program.RegisterScenes();
            PlayerPrefs.SetInt("helpDisabled", 1);
            DataTransfer.Set("loadGame", false);
            UnityEngine.SceneManagement.SceneManager.LoadScene(2);
            EngineHost.RunFrames(120);
            convoy = ConvoyHolder.Instance;
            travel = Object.FindObjectOfType<TravelController>();
            travel.onSentStateCommand += (c, p) => { commands.Add(c); commandParams.Add(p); };
        }

        static void SetField(object target, string name, object value) =>
            target.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(target, value);

        // What the generator makes from a seed, without the ids (Guid) and road display points (UnityEngine.Random).
        static string Shape(Journey journey)
        {
            var sb = new System.Text.StringBuilder();
            foreach (Route route in journey.routes)
            {
                if (route == null) continue;
                sb.Append($"R{route.routeRegions.Count} S{route.routeNodes.IndexOf(route.StartNode)} E{route.routeNodes.IndexOf(route.EndNode)};");
                foreach (RouteNode n in route.routeNodes)
                    sb.Append($"{n.nodeType}/{n.terrainType}/{n.eventType}/{n.hasCamp}/{n.location?.linkedData?.Asset?.name}/{n.positionX:F2},{n.positionY:F2};");
                foreach (RouteRoad r in route.routeRoads)
                    sb.Append($"{route.routeNodes.FindIndex(n => n.guid == r.startNodeUID)}-{route.routeNodes.FindIndex(n => n.guid == r.endNodeUID)}/{r.numSteps}/{r.terrainType};");
            }
            return sb.ToString();
        }

        [Fact]
        public void SameSeedGivesTheSameMapWithRegionsNodesRoadsLocationsStartAndEnd()
        {
            NewGame();
            Journey a = new JourneyGenerator().GenerateJourney(GameMode.Campaign, 1234);
            Journey b = new JourneyGenerator().GenerateJourney(GameMode.Campaign, 1234);
            Journey c = new JourneyGenerator().GenerateJourney(GameMode.Campaign, 99);

            Assert.Equal(Shape(a), Shape(b));
            Assert.NotEqual(Shape(a), Shape(c));
            Route route = a.routes[0];
            Assert.NotEmpty(route.routeRegions);
            Assert.True(route.routeNodes.Count > 3);
            Assert.NotEmpty(route.routeRoads);
            Assert.NotNull(route.StartNode);
            Assert.NotNull(route.EndNode);
            Assert.NotSame(route.StartNode, route.EndNode);
            Assert.Contains(route.routeNodes, n => n.HasLocation());
        }

        [Fact]
        public void TravellingARoadPaysFoodAndHopePerStepAndTriggersTheNodesEvent()
        {
            NewGame();
            TravelData data = travel.GetData();
            travel.Activate();
            travel.ShowTravelScreen(TravelData.TravelScreen.Road);
            EngineHost.RunFrames(30);
            RouteNode start = data.CurrentRoute.CurrentNode;
            RouteNode target = start.GetOutgoingNodes()[0];
            RouteRoad road = start.GetRoadTo(target);
            int food = convoy.Food.Value, hope = convoy.Hope.Value;

            // as RoadView.HandleOnNodeTravelStarted
            data.CurrentRoute.EnterRoadTo(target);
            travel.StartTravel();
            EngineHost.RunFrames(60 * (road.numSteps + 2));

            Assert.Same(target, data.CurrentRoute.CurrentNode);
            Assert.True(target.isVisited);
            Assert.Equal(food - Config.GetFoodTravelCost(road.numSteps + 1), convoy.Food.Value);
            Assert.Equal(hope - Config.GetHopeTravelCost(road.numSteps + 1), convoy.Hope.Value);
            Assert.Equal(GameStateCommand.StartEvent, commands[commands.Count - 1]);
            Assert.Equal("SCRIPTED_FIRSTCOMBAT", ((GameStateParamsGameEvent)commandParams[commandParams.Count - 1]).gameEvent.name);
            Assert.All(target.GetOutgoingNodes(), n => Assert.True(n.isKnown));
        }
    }
}
