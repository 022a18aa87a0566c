/*
 * Drives the game scene end to end: each test loads it, steps the engine with fixed frame counts,
 * and acts through the same controller and view calls that the game's buttons and clicks make.
 * StartGame, TravelTheFirstRoad and LeaveAndContinue are meant to be chained: start a game,
 * optionally travel a road or enter a conflict, then leave through the pause menu and continue
 * from the main menu. The tests that use that chain compare node guids or a text snapshot of hands
 * and board taken before leaving against the state read back from the save. The frame counts after
 * each step give scene loads, animations and the conflict's command handler time to settle before
 * anything is read. Other tests cover the state machine's transition table, an accepted surrender,
 * the prophet's death ending the run, and service start-up falling back to the null service.
 */
using System.Collections.Generic;
using System.Linq;
using Nortevik.Stats;
using NowhereProphet.Conflict;
using NowhereProphet.Convoy;
using NowhereProphet.GameEvents;
using NowhereProphet.GameEvents.Views;
using NowhereProphet.Menu;
using NowhereProphet.Progress;
using NowhereProphet.Save;
using NowhereProphet.StateMachine;
using NowhereProphet.Travel;
using NowhereProphet.Travel.Views;
using NowhereProphet.Views;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

namespace NowhereProphet.Tests
{
    // The game scene's flow through GameController, as the host starts it.
    public class GameFlowTests : EngineTestBase
    {
        /// <summary>
        /// The load flag is passed on to LoadGameScene: false starts a new game, while true resumes
        /// from the save, which the autosave test relies on to get the same prophet back.
        /// </summary>
        static GameStateMachine StartGame(bool load)
        {
            LoadGameScene(load);
            // The state machine is looked up only after the scene has loaded, because it is
            // created by that scene.
            return Object.FindObjectOfType<GameStateMachine>();
        }

        // From the camp, the road to the first next node taken on the map (two clicks on the node) until the convoy is there.
        static RouteNode TravelTheFirstRoad()
        {
            // The arrival loop below reads CurrentNode from this data object on every frame to
            // tell when the convoy has reached the target.
            TravelData data = Object.FindObjectOfType<TravelController>().GetData();
            Object.FindObjectOfType<RestView>().LeaveRest();
            // Thirty frames let the road map come up, so the route node views exist when they are
            // searched for below.
            EngineHost.RunFrames(30);
            // Always the first outgoing node (index 0); the indexer throws if the camp has no
            // outgoing road.
            RouteNode target = data.CurrentRoute.CurrentNode.GetOutgoingNodes()[0];
            // First throws if no node view on screen is linked to the target.
            RouteNodeView view = Object.FindObjectsOfType<RouteNodeView>().First(v => v.LinkedObject == target);
            view.OnPointerClick(new PointerEventData(EventSystem.current));
            view.OnPointerClick(new PointerEventData(EventSystem.current));
            // Steps one frame at a time and stops as soon as the convoy stands on the target,
            // giving up after 3000 frames; on a timeout the method still returns, and the caller's
            // own asserts then fail.
            for (int i = 0; i < 3000 && data.CurrentRoute.CurrentNode != target; i++) EngineHost.RunFrames(1);
            // Sixty more frames let what happens on arrival, such as an event screen opening,
            // settle before the caller acts.
            EngineHost.RunFrames(60);
            return target;
        }

        // The pause menu's way back to the menu, then the main menu's Continue.
        static void LeaveAndContinue()
        {
            // The pause menu is shown first, so ReturnToMenu runs from the state its button runs
            // from.
            ScreenManager.Instance.pauseMenu.ShowPause();
            ScreenManager.Instance.pauseMenu.ReturnToMenu();
            // Sixty frames for the menu scene to load before MenuController is searched for.
            EngineHost.RunFrames(60);
            Object.FindObjectOfType<MenuController>().mainMenuScreen.ResumeGame();
            // Continue reloads the game scene from the save, which takes longer than the menu
            // load, hence 120 frames.
            EngineHost.RunFrames(120);
        }

        /// <summary>
        /// With the load flag off, the scene starts a new game: it must already be in Travel, with
        /// the wanderer class loadout and a generated current route.
        /// </summary>
        [Fact]
        public void TheGameSceneStartsANewGameWithTheDefaultLoadoutInTheTravelState()
        {
            GameStateMachine stateMachine = StartGame(false);

            Assert.Equal(GameStateName.Travel, stateMachine.GetCurrentGameStateName());
            Assert.Equal("CLASS_WANDERER", ConvoyHolder.Instance.GetClassLoadoutID());
            Assert.NotNull(Object.FindObjectOfType<NowhereProphet.Travel.TravelController>().GetData().CurrentRoute);
        }

        /// <summary>
        /// Switching to the menu scene (build index 1) while a game runs must leave both the convoy
        /// and travel save files on disk; loading from them must put the game back in Travel with
        /// the same prophet.
        /// </summary>
        [Fact]
        public void TheGameAutosavesAndAStartedGameContinuesFromItsSave()
        {
            StartGame(false);
            // The prophet's name serves as a fingerprint of the convoy, to compare after reloading
            // from the save.
            string prophet = ConvoyHolder.Instance.prophet.name;
            SceneManager.LoadScene(1);
            EngineHost.RunFrames(5);
            Assert.True(SaveFileWriter.SaveFileExists("convoyData"));
            Assert.True(SaveFileWriter.SaveFileExists("travelData"));

            GameStateMachine stateMachine = StartGame(true);

            Assert.Equal(GameStateName.Travel, stateMachine.GetCurrentGameStateName());
            Assert.Equal(prophet, ConvoyHolder.Instance.prophet.name);
        }

        // Job: Continue after a road puts the convoy at the node it reached, with the roads on from it.
        [Fact]
        public void ContinuingAfterARoadPutsTheConvoyAtTheNodeItReached()
        {
            StartGame(false);
            RouteNode reached = TravelTheFirstRoad();

            LeaveAndContinue();

            Route route = Object.FindObjectOfType<TravelController>().GetData().CurrentRoute;
            // Compared by guid, because nodes rebuilt from the save are new objects; the ?. lets a
            // missing current node fail the assert instead of throwing.
            Assert.Equal(reached.guid, route.CurrentNode?.guid);
            // The outgoing roads must match in the same order; n?.guid keeps a null entry in the
            // reloaded list from throwing.
            Assert.Equal(reached.GetOutgoingNodes().Select(n => n.guid), route.CurrentNode.GetOutgoingNodes().Select(n => n?.guid));
        }

        // Job: leaving the game during a conflict and continuing resumes that conflict with the same hands and board.
        [Fact]
        public void ContinuingResumesTheConflictInProgressWithTheSameHandsAndBoard()
        {
            StartGame(false);
            TravelTheFirstRoad(); // the first road leads to the first combat
            UnityEngine.Random.InitState(3); // the deal
            // Option 0 of the first combat's event leads into its conflict; 120 frames let the
            // conflict scene set up and deal.
            Object.FindObjectOfType<GameEventView>().SelectOption(0);
            EngineHost.RunFrames(120);
            ConflictController controller = Object.FindObjectOfType<ConflictController>();
            ConflictData conflict = controller.GetData();
            Leader me = conflict.GetLeader(0);
            // Plays the first Convoy-deck hand card whose cost fits the leader's current momentum
            // into side 0's first free slot; First throws if no card is affordable.
            controller.DoPlayCard(me, conflict.GetHandCards(DeckType.Convoy, 0).First(c => c.GetCost() <= me.Momentum), conflict.GetFreeSlots(0)[0]);
            // Waits, for at most 600 frames, until the command handler is idle, so the snapshot is
            // taken after the play has fully resolved.
            for (int i = 0; i < 600 && controller.IsCommandHandlerBusy(); i++) EngineHost.RunFrames(1);
            string before = HandsAndBoard(conflict);

            LeaveAndContinue();

            // Continuing must return to the Conflict state rather than to travel.
            Assert.Equal(GameStateName.Conflict, Object.FindObjectOfType<GameStateMachine>().GetCurrentGameStateName());
            Assert.True(SaveFileWriter.SaveFileExists(Config.conflictDataSaveName)); // the name the backups and the Options' delete-save use
            Assert.Equal(before, HandsAndBoard(Object.FindObjectOfType<ConflictController>().GetData()));
        }

        /// <summary>
        /// Snapshots both sides, 0 and 1, joined by ";". Each side has three "|"-separated parts:
        /// the names of its hand cards (Convoy deck, then Leader deck), its followers as name plus
        /// position plus health, and leader health/momentum. Example: side 0 holds cards A and B,
        /// has one follower A at position 2 with 3 health, and its leader has 30 health and 1
        /// momentum; that side's part reads "A,B|A23|30/1".
        /// </summary>
        static string HandsAndBoard(ConflictData conflict) => string.Join(";", new[] { 0, 1 }.Select(side =>
            string.Join(",", conflict.GetHandCards(DeckType.Convoy, side).Concat(conflict.GetHandCards(DeckType.Leader, side)).Select(c => c.GetCard().name))
            + "|" + string.Join(",", conflict.GetAllFollowersByOwner(side).Select(f => f.card.name + f.Pos + f.Health))
            + "|" + conflict.GetLeader(side).Health + "/" + conflict.GetLeader(side).Momentum));

        /// <summary>
        /// EndConflict is sent while in Travel and must leave the state unchanged; StartEvent must
        /// then move it to TravelEvent.
        /// </summary>
        [Fact]
        public void TheStateMachineTakesOnlyTheTransitionsOfItsTable()
        {
            GameStateMachine stateMachine = StartGame(false);

            stateMachine.ChangeState(GameStateCommand.EndConflict);
            EngineHost.RunFrames(5);
            Assert.Equal(GameStateName.Travel, stateMachine.GetCurrentGameStateName());

            stateMachine.ChangeState(GameStateCommand.StartEvent);
            EngineHost.RunFrames(30);
            Assert.Equal(GameStateName.TravelEvent, stateMachine.GetCurrentGameStateName());
        }

        [Fact]
        public void AnAcceptedSurrenderOfferEndsTheConflictAsASurrender()
        {
            GameStateMachine stateMachine = StartGame(false);
            // Enters the scripted first combat directly through the state machine, with an empty
            // trigger, instead of travelling to it.
            GameEvent firstCombat = GameEventFactory.Instance.GetEventByUID("SCRIPTED_FIRSTCOMBAT");
            stateMachine.ChangeState(GameStateCommand.StartEvent, new GameStateParamsGameEvent(firstCombat, new RouteTriggerData()));
            EngineHost.RunFrames(30);
            // The same GameEventView is used again below for the surrender offer, so its reference
            // stays valid across the change into the conflict.
            GameEventView view = Object.FindObjectOfType<GameEventView>();
            view.SelectOption(0); // the first combat's text leads into its conflict
            EngineHost.RunFrames(120);
            Assert.Equal(GameStateName.Conflict, stateMachine.GetCurrentGameStateName());

            ConflictController conflict = Object.FindObjectOfType<ConflictController>();
            conflict.EnemyOfferSurrender(); // what the AI does when Config's surrender chance says so
            EngineHost.RunFrames(60);
            // The offer is shown as an event in the ConflictEvent state, on top of the running
            // conflict.
            Assert.Equal(GameStateName.ConflictEvent, stateMachine.GetCurrentGameStateName());
            view.SelectOption(0); // accept
            EngineHost.RunFrames(60);

            // Accepting returns the game to the Conflict state instead of leaving it; the result
            // is carried by the conflict data's outcome.
            Assert.Equal(GameStateName.Conflict, stateMachine.GetCurrentGameStateName());
            Assert.Equal(ConflictOutcome.WinSurrender, conflict.GetData().CurrentOutcome);
        }

        [Fact]
        public void TheProphetsDeathEndsTheGameWithItsScoreAndLoadsTheEndScene()
        {
            StartGame(false);
            // The total counter is read first, because other tests in the run may already have
            // ended games.
            int ended = GameStats.GetInt(GameStatsScope.Total, "GamesEnded");

            Operator prophet = ConvoyHolder.Instance.prophet;
            // Damage equal to the full hitpoints, with the second flag set, kills the prophet.
            prophet.TakeDamage(prophet.GetHitpoints(), true);
            EngineHost.RunFrames(120);

            // Build index 3 is the end scene; the score must have been handed over through
            // DataTransfer, a game counted as ended, and the convoy save deleted.
            Assert.Equal(3, SceneManager.GetActiveScene().buildIndex);
            Assert.IsType<GameScore>(DataTransfer.GetObject("gameScoreDetails"));
            Assert.Equal(ended + 1, GameStats.GetInt(GameStatsScope.Total, "GamesEnded"));
            Assert.False(SaveFileWriter.SaveFileExists("convoyData"));
        }

        [Fact]
        public void ServicesStartOnceAndFallBackToTheNullService()
        {
            // Both calls must report success, and the second must keep the manager created by the
            // first instead of replacing it.
            Assert.True(GameServiceHelper.InitServices());
            GameServiceManager manager = SbManagerProvider.Get<GameServiceManager>();

            Assert.True(GameServiceHelper.InitServices());
            Assert.Same(manager, SbManagerProvider.Get<GameServiceManager>());
            // With no game service available, the manager reports None and uses the null proxy,
            // which offers no leaderboard.
            Assert.Equal(GameServiceManager.GameService.None, manager.CurrentGameService);
            Assert.IsType<GameServiceProxyNull>(manager.Service);
            Assert.False(manager.Service.HasLeaderboard());
        }
    }
}
