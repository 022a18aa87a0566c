/*
 * Tests drive the loaded game scene through the rest screen, market buildings, travel along roads
 * and the journey generator, and check convoy stats, followers, cargo, camp uses and scene
 * changes. Each test begins with NewGame, which stores the controller and convoy in fields;
 * EnterMarket, OpenBuilding and OpenShop build on it in that order. The UI is worked by invoking
 * button listeners and pointer handlers, often on private fields read by reflection, with
 * EngineHost.RunFrames between steps so screens and travel can advance. State commands the travel
 * controller sends are recorded so tests can check the last one.
 */
using System.Collections.Generic;
using System.Linq;
using Nortevik.ScriptableObjectDatabase;
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Convoy;
using NowhereProphet.Convoy.Views;
using NowhereProphet.GameEvents;
using NowhereProphet.StateMachine;
using NowhereProphet.Travel;
using NowhereProphet.Travel.RouteGeneration;
using NowhereProphet.Travel.Views;
using NowhereProphet.Cards;
using UnityEngine.UI;
using UnityEngine;
using Xunit;

namespace NowhereProphet.Tests
{
    public class TravelTests : EngineTestBase
    {
        TravelController travel;
        ConvoyHolder convoy;
        /// <summary>
        /// Parallel lists filled only by the handler in NewGame: index i of each comes from the
        /// same callback, so the last entries of both belong together.
        /// </summary>
        readonly List<GameStateCommand> commands = new List<GameStateCommand>();
        readonly List<GameStateParams> commandParams = new List<GameStateParams>();

        // The game scene as the host starts it: GameController makes a new game and enters the travel state.
        void NewGame()
        {
            LoadGameScene();
            convoy = ConvoyHolder.Instance;
            travel = Object.FindObjectOfType<TravelController>();
            // The handler is added after the scene loads, so commands sent during loading are not
            // recorded; the lists only hold what the test's own actions cause.
            travel.onSentStateCommand += (c, p) => { commands.Add(c); commandParams.Add(p); };
        }

        // What the generator makes from a seed, without the ids (Guid) and road display points (UnityEngine.Random).
        static string Shape(Journey journey)
        {
            var sb = new System.Text.StringBuilder();
            foreach (Route route in journey.routes)
            {
                // Null routes are skipped so Shape does not throw; the event-step query in the
                // seed test skips them the same way.
                if (route == null) continue;
                // Start and end are written as indexes into routeNodes rather than guids, which
                // stay the same across runs; a route of 3 regions starting at the first node and
                // ending at the eighth appends "R3 S0 E7;".
                sb.Append($"R{route.routeRegions.Count} S{route.routeNodes.IndexOf(route.StartNode)} E{route.routeNodes.IndexOf(route.EndNode)};");
                // A node with no linked asset gives an empty name through the ?. chain, and F2
                // rounding means positions that differ only past the second decimal compare equal.
                foreach (RouteNode n in route.routeNodes)
                    sb.Append($"{n.nodeType}/{n.terrainType}/{n.eventType}/{n.hasCamp}/{n.location?.linkedData?.Asset?.name}/{n.positionX:F2},{n.positionY:F2};");
                // Road ends are matched to node indexes by guid; an end not found in routeNodes
                // shows as -1.
                foreach (RouteRoad r in route.routeRoads)
                    sb.Append($"{route.routeNodes.FindIndex(n => n.guid == r.startNodeUID)}-{route.routeNodes.FindIndex(n => n.guid == r.endNodeUID)}/{r.numSteps}/{r.terrainType};");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Looks the field up on the instance's runtime type, so a private field declared only on a
        /// base class is not found; GetValue then throws NullReferenceException, and a wrong T
        /// throws InvalidCastException.
        /// </summary>
        static T GetField<T>(object target, string name) =>
            (T)target.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(target);

        [Fact]
        public void RestAtACampHealsTheProphetForFoodAndUsesACampUse()
        {
            NewGame();
            TravelData data = travel.GetData();
            // The test relies on a new game starting at a camp node with the rest screen already
            // active, as the next lines assert.
            RouteNode camp = data.CurrentRoute.CurrentNode;
            var rest = Object.FindObjectOfType<RestView>();
            Assert.True(rest.gameObject.activeSelf);
            // Damage must be above zero for healing to be allowed, and UpdateConvoyButtons is
            // called so the buttons reflect the new damage before they are clicked.
            convoy.prophet.Damage.Value = 8;
            rest.UpdateConvoyButtons();
            int food = convoy.Food.Value, uses = camp.numCampUses;

            GetField<Button>(rest, "healLeaderButton").onClick.Invoke();

            // Healing the leader takes GetRestHealAmount(true) off the damage and charges the
            // leader variant of the rest cost, which depends on whether the camp is major.
            Assert.Equal(8 - Config.GetRestHealAmount(true), convoy.prophet.Damage.Value);
            Assert.Equal(food - Config.GetRestCost(camp.isMajorCamp, true).change, convoy.Food.Value);
            Assert.Equal(uses - 1, camp.numCampUses);

            // The second heal targets the convoy: one wound is cleared, the cost uses the false
            // variant, and a second camp use is spent, so uses end two below the start.
            Follower follower = convoy.GetFollowers()[0];
            follower.wounds = 1;
            food = convoy.Food.Value;
            GetField<Button>(rest, "healConvoyButton").onClick.Invoke();
            Assert.Equal(0, follower.wounds);
            Assert.Equal(food - Config.GetRestCost(camp.isMajorCamp, false).change, convoy.Food.Value);
            Assert.Equal(uses - 2, camp.numCampUses);
        }

        [Fact]
        public void RestIsRefusedWhenUnhurtOrWithoutFoodOrCampUses()
        {
            NewGame();
            RouteNode camp = travel.GetData().CurrentRoute.CurrentNode;
            var rest = Object.FindObjectOfType<RestView>();
            var heal = GetField<Button>(rest, "healLeaderButton");
            int uses = camp.numCampUses;

            // The prophet is unhurt here, so the click must leave the camp uses untouched.
            heal.onClick.Invoke();
            Assert.Equal(uses, camp.numCampUses);

            convoy.prophet.Damage.Value = 8;
            // Food is one below the leader heal cost, so the heal must be refused and damage stay
            // at 8.
            convoy.Food.Value = Config.GetRestCost(camp.isMajorCamp, true).change - 1;
            heal.onClick.Invoke();
            Assert.Equal(8, convoy.prophet.Damage.Value);

            convoy.Food.Value = 50;
            camp.numCampUses = 0;
            // With food restored, zero camp uses alone must disable the button. onClick.Invoke
            // calls listeners even on a non-interactable button, so the next asserts check the
            // handler itself refuses.
            rest.UpdateConvoyButtons();
            Assert.False(heal.interactable);
            heal.onClick.Invoke();
            Assert.Equal(8, convoy.prophet.Damage.Value);
            Assert.Equal(50, convoy.Food.Value);
        }

        /// <summary>
        /// Reads the field through typeof(CargoDetailsView) rather than GetType(), so it also works
        /// on a derived instance such as the RewardCardDetailsView passed in the shop tests.
        /// </summary>
        static Button ActionButton(CargoDetailsView details) =>
            (Button)typeof(CargoDetailsView).GetField("actionButton", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(details);

        // The convoy stands at a plain node of the map that the generator made a market, with the rest screen shown.
        void EnterMarket()
        {
            TravelData data = travel.GetData();
            // The road screen is shown and given 30 frames before the current node is changed.
            travel.ShowTravelScreen(TravelData.TravelScreen.Road);
            EngineHost.RunFrames(30);
            // Uses the first node with no type; First throws if the route has none.
            RouteNode node = data.CurrentRoute.routeNodes.First(n => n.nodeType == RouteNodeType.None);
            // A fixed seed makes the market location chosen the same on every run.
            var locations = new RouteGeneratorContentLocations(new System.Random(1));
            locations.Init();
            node.nodeType = RouteNodeType.Shop;
            node.location = locations.GetMilestone(node, "Market");
            // The node is entered before the rest screen is shown so that screen is built for the
            // market node.
            data.CurrentRoute.EnterNode(node);
            travel.ShowTravelScreen(TravelData.TravelScreen.Rest);
            EngineHost.RunFrames(30);
        }

        // A building of the market clicked on the rest screen.
        Building OpenBuilding(Building.BuildingType type)
        {
            NewGame();
            EnterMarket();
            // Buttons with no linked building are passed over by the ?. check; the pointer event
            // data passed is null.
            var button = Object.FindObjectsOfType<BuildingButton>().First(b => b.LinkedObject?.buildingType == type);
            button.OnPointerClick(null);
            EngineHost.RunFrames(30);
            return button.LinkedObject;
        }

        // The market's shop: its cards for sale.
        List<RewardCardView> OpenShop()
        {
            OpenBuilding(Building.BuildingType.Shop);
            // Card views with no linked card are dropped, leaving only cards on sale.
            return Object.FindObjectsOfType<RewardCardView>().Where(c => c.LinkedObject != null).ToList();
        }

        [Fact]
        public void RecruitingAddsTheChosenFollowerForBatteries()
        {
            Building building = OpenBuilding(Building.BuildingType.Recruiting);
            var card = Object.FindObjectsOfType<CardViewButtonBuyable>().First(c => c.isActiveAndEnabled && c.GetCard() != null);
            convoy.Batteries.Value = 100;
            int followers = convoy.FollowerCount, offered = building.followerCards.Count, cost = card.GetCost();

            // The card is clicked twice; the asserts check that after the second click the
            // follower is bought for its cost and leaves the building's offer.
            card.OnPointerClick(null);
            card.OnPointerClick(null);

            Assert.Equal(followers + 1, convoy.FollowerCount);
            Assert.Equal(100 - cost, convoy.Batteries.Value);
            Assert.Equal(offered - 1, building.followerCards.Count);
        }

        [Fact]
        public void ShopRefusesToSellWithoutEnoughBatteries()
        {
            // Only a card with a cost above zero is picked, so cost - 1 is never negative.
            var card = OpenShop().First(c => c.LinkedObject.GetCost() > 0);
            convoy.Batteries.Value = card.LinkedObject.GetCost() - 1;
            int n = convoy.cargo.Count;
            card.OnPointerClick(null);
            // Clicking the card opens its details view, whose action button attempts the purchase.
            ActionButton(Object.FindObjectOfType<RewardCardDetailsView>()).onClick.Invoke();
            Assert.Equal(n, convoy.cargo.Count);
            Assert.Equal(card.LinkedObject.GetCost() - 1, convoy.Batteries.Value);
        }

        [Fact]
        public void ShopBuysAndSellsCargoForBatteries()
        {
            var cards = OpenShop();
            convoy.Batteries.Value = 100;
            int n = convoy.cargo.Count;
            cards[0].OnPointerClick(null);
            ActionButton(Object.FindObjectOfType<RewardCardDetailsView>()).onClick.Invoke();
            Assert.Equal(n + 1, convoy.cargo.Count);
            Assert.Equal(100 - cards[0].LinkedObject.GetCost(), convoy.Batteries.Value);
            EngineHost.RunFrames(60);

            var shop = Object.FindObjectOfType<BuildingScreenShop>();
            // Moves the shop to its next context, after which the test looks for the convoy's
            // cargo cards with a sale value above zero.
            shop.ButtonEvent(InputHelper.Button.NextContext);
            var cargo = Object.FindObjectsOfType<CargoCard>().First(c => c.isActiveAndEnabled && c.LinkedObject != null && c.LinkedObject.GetSellValue() > 0);
            int batteries = convoy.Batteries.Value, value = cargo.LinkedObject.GetSellValue();
            cargo.OnPointerClick(null);
            // The sell button is reached through the shop's private cargoGrid and that grid's
            // private cargoDetails view.
            ActionButton(GetField<CargoDetailsView>(GetField<object>(shop, "cargoGrid"), "cargoDetails")).onClick.Invoke();
            Assert.Equal(batteries + value, convoy.Batteries.Value);
            // One card was bought and one sold, so the cargo count is back to its starting value.
            Assert.Equal(n, convoy.cargo.Count);
        }

        [Fact]
        public void ReachingTheLastJourneysEndEndsTheGame()
        {
            NewGame();
            TravelData data = travel.GetData();
            Route route = data.CurrentRoute;
            // Picks a node with a direct road to the route's end.
            RouteNode before = route.routeNodes.First(n => n.GetOutgoingNodes().Contains(route.EndNode));
            travel.ShowTravelScreen(TravelData.TravelScreen.Road);
            EngineHost.RunFrames(30);
            route.EnterNode(before);
            // Clearing the road's events keeps any road event from stopping travel before the end
            // node.
            before.GetRoadTo(route.EndNode).eventSteps.Clear();
            route.EnterRoadTo(route.EndNode);
            travel.StartTravel();
            // Runs 60 frames per step plus 4 spare; a 5-step road runs 540 frames.
            EngineHost.RunFrames(60 * (before.GetRoadTo(route.EndNode).numSteps + 4));
            var view = Object.FindObjectOfType<NowhereProphet.GameEvents.Views.GameEventView>();
            Assert.Equal(Nortevik.Localization.Localizer.Get("EVENT_JOURNEYEND_INTRO", true), ((TMPro.TextMeshProUGUI)typeof(NowhereProphet.GameEvents.Views.GameEventView)
                .GetField("descriptionText", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(view)).text);
            // Choosing the first option of the journey-end event is expected to change scene and
            // mark the game as completed in the stored score.
            view.SelectOption(0);
            EngineHost.RunFrames(120);

            Assert.Equal(3, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
            Assert.True(((GameScore)DataTransfer.GetObject("gameScoreDetails")).completedGame);
        }

        [Fact]
        public void RecruitingRefusesAFollowerTheConvoyCannotPayFor()
        {
            Building building = OpenBuilding(Building.BuildingType.Recruiting);
            var card = Object.FindObjectsOfType<CardViewButtonBuyable>().First(c => c.isActiveAndEnabled && c.GetCard() != null);
            // One battery short of the follower's cost, so nothing may change.
            convoy.Batteries.Value = card.GetCost() - 1;
            int followers = convoy.FollowerCount, offered = building.followerCards.Count;

            card.OnPointerClick(null);
            card.OnPointerClick(null);

            Assert.Equal(followers, convoy.FollowerCount);
            Assert.Equal(card.GetCost() - 1, convoy.Batteries.Value);
            Assert.Equal(offered, building.followerCards.Count);
        }

        [Fact]
        public void TeacherTeachesTheProphetAChosenTalentForItsCost()
        {
            Building building = OpenBuilding(Building.BuildingType.Teacher);
            var teacher = Object.FindObjectOfType<BuildingScreenTeacher>();
            convoy.Food.Value = 50;
            convoy.Batteries.Value = 50;
            int cards = convoy.prophet.GetLeaderCards(0).Count;

            // Levelling up pays the building's use cost first, before a talent is shown.
            GetField<Button>(teacher, "btnLevelUp").onClick.Invoke();
            Assert.Equal(50 - building.useCost.change, convoy.GetStat(building.useCost.stat));
            var talent = GetField<TalentOptionButton[]>(GetField<TalentOptionLayout>(teacher, "talentLayout"), "talentButtons").First(t => t.gameObject.activeSelf);
            var card = GetField<CardViewButton>(talent, "cardButton");
            card.OnPointerClick(null); // turn over
            card.OnPointerClick(null); // select
            card.OnPointerClick(null); // accept

            Assert.Equal(cards + 1, convoy.prophet.GetLeaderCards(0).Count);
            // After one talent is learned the building cannot be used again.
            Assert.False(building.CanBeUsed());
        }

        [Fact]
        public void TeacherForgetsACardForItsCostAndOpensTheDeck()
        {
            Building building = OpenBuilding(Building.BuildingType.Teacher);
            var teacher = Object.FindObjectOfType<BuildingScreenTeacher>();
            // The forget cost is read from Config with the building's level and major flag before
            // the click spends it.
            ConvoyStatChange cost = Config.GetTeacherForgetCost(building.level, building.isMajor);
            convoy.Food.Value = 50;
            convoy.Batteries.Value = 50;
            int focus = convoy.GetStat(ConvoyStat.Focus);

            GetField<Button>(teacher, "btnForgetCard").onClick.Invoke();
            EngineHost.RunFrames(30);

            Assert.Equal(50 - cost.change, convoy.GetStat(cost.stat));
            // Forgetting a card adds one focus, spends the building, and opens the deck view.
            Assert.Equal(focus + 1, convoy.GetStat(ConvoyStat.Focus));
            Assert.False(building.CanBeUsed());
            Assert.True(Object.FindObjectOfType<OperatorDetailsDeck>().gameObject.activeSelf);
        }

        [Fact]
        public void SameSeedGivesTheSameMapWithRegionsNodesRoadsLocationsStartAndEnd()
        {
            NewGame();
            // Two journeys from seed 1234 must give the same shape, and seed 99 must give a
            // different one.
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

            // Road events are weighted to negative ones; a mixed event is rare and comes at most once a road.
            var steps = a.routes.Where(r => r != null).SelectMany(r => r.routeRoads).SelectMany(r => r.eventSteps).ToList();
            Assert.True(steps.Count(s => s.eventType == GameEventType.Negative) > steps.Count(s => s.eventType == GameEventType.Mixed));
        }

        [Fact]
        public void TravellingARoadPaysFoodAndHopePerStepAndTriggersTheNodesEvent()
        {
            NewGame();
            TravelData data = travel.GetData();
            // The controller is activated and the road screen shown and settled before travel
            // starts.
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
            // Allows 60 frames per step plus 2 spare for the convoy to reach the node.
            EngineHost.RunFrames(60 * (road.numSteps + 2));

            Assert.Same(target, data.CurrentRoute.CurrentNode);
            Assert.True(target.isVisited);
            // The expected charge uses numSteps + 1, so a 4-step road is checked against
            // GetFoodTravelCost(5); hope is checked the same way.
            Assert.Equal(food - Config.GetFoodTravelCost(road.numSteps + 1), convoy.Food.Value);
            Assert.Equal(hope - Config.GetHopeTravelCost(road.numSteps + 1), convoy.Hope.Value);
            // The last recorded command must start the target node's event, and its parameters
            // name the scripted first combat.
            Assert.Equal(GameStateCommand.StartEvent, commands[commands.Count - 1]);
            Assert.Equal("SCRIPTED_FIRSTCOMBAT", ((GameStateParamsGameEvent)commandParams[commandParams.Count - 1]).gameEvent.name);
            // Arriving makes every node the target leads to known.
            Assert.All(target.GetOutgoingNodes(), n => Assert.True(n.isKnown));
        }
    }
}
