/*
 * Runs the travel phase of the game. It owns the TravelData and Journey objects, builds or loads
 * them, and moves the convoy along the current route one step at a time in a coroutine, paying
 * supplies for each step. On the road it looks for convoy-state, random or delayed events; on
 * arriving at a node it resolves the node's event, uncovers nearby nodes, saves, and either opens
 * the rest screen or marks which nodes can be travelled to next. Events and conflicts are not run
 * here but sent out as state commands, and their outcome comes back through HandleGameStateParams.
 * Init must run before InitView, because the views are given references to the data and journey
 * objects.
 */
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Convoy.Views;
using NowhereProphet.GameEvents;
using NowhereProphet.Menu;
using NowhereProphet.Progress;
using NowhereProphet.Save;
using NowhereProphet.StateMachine;
using NowhereProphet.Travel.RouteGeneration;
using NowhereProphet.Views;
using Nortevik;
using Nortevik.Stats;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace NowhereProphet.Travel
{
    /// <summary>
    /// Acts as a sub-controller of a wider game state machine: Activate and Deactivate switch it on
    /// and off, and it talks back only through its three events.
    /// </summary>
    public class TravelController : MonoBehaviour, IGameSubController
    {
        #region Unity Interface

        [SerializeField] NowhereProphet.Views.TopBarView topBarView;

        [SerializeField] Travel.Views.RoadView roadView;
        [SerializeField] Travel.Views.RestView restView;

        [SerializeField] Travel.Views.BuildingScreenShop shopView;
        [SerializeField] Travel.Views.BuildingScreenRecruiting recrutingView;
        [SerializeField] Travel.Views.BuildingScreenTeacher teacherView;

        [SerializeField] OperatorDetailsOverview operatorView;
        [SerializeField] OperatorDetailsLevelling operatorDetailsLevelling;
        [SerializeField] OperatorDetailsDeck operatorDeckView;

        [SerializeField] FollowerView followerView;
        [SerializeField] CargoView cargoView;

        [SerializeField] Travel.Views.RouteDecisionView routeDecisionView;
        #endregion

        /// <summary>
        /// Raised by SendEndGame with the reason the run ended.
        /// </summary>
        public event Action<GameOverReason> onEndGame;
        /// <summary>
        /// Carries every state change requested here, such as StartEvent or StartConflict, together
        /// with its parameters.
        /// </summary>
        public event Action<GameStateCommand, GameStateParams> onSentStateCommand;
        /// <summary>
        /// The flag is passed straight through from SaveFullGame and is false for every save
        /// requested in this class.
        /// </summary>
        public event Action<bool> onSaveFullGame;

        /// <summary>
        /// Set by Activate and cleared by Deactivate.
        /// </summary>
        private bool isActivated;
        private TravelData data;

        /// <summary>
        /// The graph of routes for the whole run; data.CurrentRoute points at one of
        /// journey.routes, selected by data.currentRouteId.
        /// </summary>
        private Journey journey;

        /// <summary>
        /// Creates empty containers. TriggerLoad fills them in place, while CreateNewGameData
        /// replaces the journey with a freshly generated one.
        /// </summary>
        public void Init()
        {
            data = new TravelData();
            journey = new Journey();
        }

        /// <summary>
        /// Hands the current data and journey objects to the views, so it has to follow Init.
        /// </summary>
        public void InitView()
        {
            topBarView.Init(this, data);

            roadView.Init(this, data, journey);
            restView.Init(this, data);

            routeDecisionView.Init(this, data, journey);

            operatorView.Init(this);
            operatorDetailsLevelling.Init(this);
            operatorDeckView.Init(this);

            followerView.Init();
            cargoView.Init();

            shopView.Init();
            recrutingView.Init();
            teacherView.Init();
        }

        protected void SendStartConflict(NowhereProphet.Conflict.ConflictData data)
        {
            GameStateParamsConflict conflictParams = new GameStateParamsConflict(data);
            SendStateCommand(GameStateCommand.StartConflict, conflictParams);
        }

        /// <summary>
        /// Does nothing when no listener is attached, so a command sent then is lost.
        /// </summary>
        protected void SendStateCommand(GameStateCommand command, GameStateParams parameters = null)
        {
            if (onSentStateCommand != null)
            {
                onSentStateCommand(command, parameters);
            }
        }

        protected void SendEndGame(GameOverReason reason = GameOverReason.UNKNOWN)
        {
            if (onEndGame != null)
            {
                onEndGame(reason);
            }
        }

        /// <summary>
        /// Refreshes the music and the road view from whatever node the saved or new data currently
        /// points at.
        /// </summary>
        public void Activate()
        {
            isActivated = true;

            SetCurrentMusic();
            roadView.UpdateCurrentNode();
        }

        /// <summary>
        /// The rest view is chosen only when all three hold: the convoy stands on a node, that node
        /// auto-enters, and the location has been entered. For example, standing on an
        /// auto-entering node before entering it still returns the road view.
        /// </summary>
        public AbstractScreenController GetCurrentScreen()
        {
            if (data.CurrentRoute.CurrentNode!=null && data.CurrentRoute.CurrentNode.DoAutoEnter() && data.hasEnteredLocation ) {
                return restView;
            } else
            {
                return roadView;
            }
        }

        /// <summary>
        /// Stopping the coroutines halts a DoTravel that is under way; ContinueTravel restarts it.
        /// </summary>
        public void Deactivate()
        {
            isActivated = false;

            StopAllCoroutines();
        }

        public bool IsActivated()
        {
            return isActivated;
        }

        public void ShowTravelScreen(TravelData.TravelScreen targetScreen)
        {
            ScreenManager.TriggerShowScreen(GetTargetScreen(targetScreen));
        }

        /// <summary>
        /// Any unmapped screen value falls back to the rest view.
        /// </summary>
        private AbstractScreenController GetTargetScreen(TravelData.TravelScreen targetScreen)
        {
            switch (targetScreen)
            {
                case TravelData.TravelScreen.Road: return roadView;
                case TravelData.TravelScreen.Rest: return restView;
                case TravelData.TravelScreen.OperatorDetails: return operatorView;
                case TravelData.TravelScreen.OperatorTalents: return operatorDetailsLevelling;
                case TravelData.TravelScreen.OperatorDeck: return operatorDeckView;
                case TravelData.TravelScreen.Followers: return followerView;
                case TravelData.TravelScreen.Cargo: return cargoView;
                case TravelData.TravelScreen.Shop: return shopView;
                case TravelData.TravelScreen.Recruiting: return recrutingView;
                case TravelData.TravelScreen.Teacher: return teacherView;
                case TravelData.TravelScreen.RouteDecision: return routeDecisionView;
                default: return restView;
            }
        }

        /// <summary>
        /// Chooses the track from the current position. On a road (no current node) it plays the
        /// map music; at a location it plays the location asset's music layer; at a camp node it
        /// plays the PRIMITIVE node music; any other node gets the map music.
        /// </summary>
        public void SetCurrentMusic()
        {
            if (data.CurrentRoute.CurrentNode==null)
            {
                MusicManager.PlayMusic(Config.GetTravelMapMusicName());
            } else if (data.CurrentRoute.CurrentNode.HasLocation())
            {
                MusicManager.PlayMusic(Config.GetTravelNodeMusicName(data.CurrentRoute.CurrentLocation.linkedData.Asset.musicLayer));
            } else if (data.CurrentRoute.CurrentNode.nodeType == RouteNodeType.Camp)
            {
                MusicManager.PlayMusic(Config.GetTravelNodeMusicName(Config.MusicType.PRIMITIVE));
            } else
            {
                MusicManager.PlayMusic(Config.GetTravelMapMusicName());
            }
        }

        /// <summary>
        /// Returns true only when it actually hid open node details, so the caller can tell whether
        /// anything was closed.
        /// </summary>
        public bool TryToCloseNodeDetails()
        {
            if (roadView.gameObject.activeInHierarchy && roadView.IsShowingNodeDetails())
            {
                roadView.HideNodeDetails();
                return true;
            }
            return false;
        }

        #region State machine reactions

        /// <summary>
        /// Applies the outcome handed back to the travel state after an event or other state has
        /// finished.
        /// </summary>
        public void HandleGameStateParams(GameStateParamsTravel @params)
        {
            if (@params == null)
            {
                // no params, can't do anything
                return;
            }

             // When a location node still holds an override event, only that override is cleared
             // and the node is not exhausted, so its regular location content stays available. Any
             // other node, including one with an override but no location, is exhausted.
             if (data.CurrentRoute.CurrentNode != null && data.CurrentRoute.CurrentLocation!=null && data.CurrentRoute.CurrentNode.HasOverrideEvent())
            {
                data.CurrentRoute.CurrentNode.overrideGameEventID = null;
            }
            else
            {
                ExhaustNode();
            }
            

            bool changedAssetView = false;
            // Location changes are applied only while the convoy is at a location.
            if (data.CurrentRoute.CurrentLocation != null && @params.changeSet != null)
            {
                changedAssetView = ChangeLocation(@params);
            }

            if (@params.delayedTravelEvents != null && @params.delayedTravelEvents.Length > 0)
            {
                data.delayedTravelEvents.AddRange(@params.delayedTravelEvents);
            }

            // Each quest that cannot be placed on the current route is queued in
            // data.questNodeEvents; UpdateQuestNodes retries it whenever a new route is entered.
            if (@params.questNodeEvents != null && @params.questNodeEvents.Length > 0)
            {
                bool wasAssigned;
                for (int i = 0; i < @params.questNodeEvents.Length; i++)
                {
                    wasAssigned = AssignQuestToNode(@params.questNodeEvents[i]);

                    if (!wasAssigned)
                    {
                        data.questNodeEvents.Add(@params.questNodeEvents[i]);
                    }
                }
            }

            // The rest view is rebuilt only when ChangeLocation reported a change.
            if (changedAssetView)
            {
                restView.UpdateBuildings();
                restView.UpdateConvoyButtons();
            }
        }

        /// <summary>
        /// Returns true if any part of the change set altered the location. The camp count is
        /// adjusted by a delta and hasCamp follows it: for example, numCampUses 1 with changeCamps
        /// -1 gives 0, so hasCamp becomes false.
        /// </summary>
        private bool ChangeLocation(GameStateParamsTravel @params)
        {
            bool changed = false;
            if (@params.changeSet.changeCamps != 0)
            {
                data.CurrentRoute.CurrentNode.numCampUses+=@params.changeSet.changeCamps;
                data.CurrentRoute.CurrentNode.hasCamp = data.CurrentRoute.CurrentNode.numCampUses>0;
                changed = true;
            }

            // Disables each building whose type the change set names; null entries in the building
            // list are skipped.
            if (@params.changeSet.DoChangeBuilding())
            {
                Building building;
                for (int i = 0; i < data.CurrentRoute.CurrentLocation.buildings.Count; i++)
                {
                    building = data.CurrentRoute.CurrentLocation.buildings[i];
                    if (building!=null && @params.changeSet.ShouldDisableBuilding(building.buildingType))
                    {
                        building.Disable(true);
                        changed = true;
                    }
                }
            }
            // The building in use is always passed the consumeBuilding flag and counted as a
            // change, whatever the flag's value.
            if (data.CurrentBuilding != null)
            {
                data.CurrentBuilding.Disable(@params.changeSet.consumeBuilding);
                changed = true;
            }

            // A change is reported even if there is no current location to update.
            if (@params.changeSet.enableLeave)
            {
                if (data.CurrentRoute.CurrentLocation!=null)
                {
                    data.CurrentRoute.CurrentLocation.canLeave = true;
                }
                changed = true;
            }

            return changed;
        }

        private void SaveFullGame(bool onlyConflict = false)
        {
            if (onSaveFullGame != null)
            {
                onSaveFullGame(onlyConflict);
            }
        }
        #endregion
        #region Save and Load

        /// <summary>
        /// Loads the journey first; because of short-circuiting, the travel data is not loaded at
        /// all if the journey load fails.
        /// </summary>
        public bool TriggerLoad(bool loadBackup = false)
        {
            return SaveManager.Load<JourneySaveGame, Journey>(journey, loadBackup) && SaveManager.Load<TravelSaveGame, TravelData>(data, loadBackup);
        }

        /// <summary>
        /// Saves only TravelData. The journey is written separately by TriggerSaveJourney, which
        /// this class calls only from CreateNewGameData.
        /// </summary>
        public bool TriggerSave()
        {
            return SaveManager.Save<TravelSaveGame, TravelData>(data);
        }

        private bool TriggerSaveJourney()
        {
            return SaveManager.Save<JourneySaveGame, Journey>(journey);
        }

        public bool TriggerDeleteSave()
        {
            // If deleting the travel save fails, deletion of the journey save is not attempted.
            return SaveManager.Delete<TravelSaveGame, TravelData>()&&SaveManager.Delete<JourneySaveGame,Journey>();
        }

        public TravelData GetData()
        {
            return data;
        }
        #endregion

        #region Map generation and follow and map stuff
        /// <summary>
        /// The order matters here. The game mode is stored before the journey is generated.
        /// EnterRoute(0) then sets the current route, so that the first-run adjustment and the
        /// loadout events have a start node to work on. The flags are set to true last, so the
        /// start node is treated as already arrived at and entered.
        /// </summary>
        public void CreateNewGameData(LoadoutClassData classLoadout, LoadoutConvoyData convoyLoadout, GameMode gameMode)
        {
            ConvoyHolder.Instance.SetGameMode(gameMode);

            journey = GenerateJourney(gameMode);

            EnterRoute(0);

            // A total NodesVisited count of zero marks the player's first ever run, which gets the
            // scripted first combat.
            if(GameStats.GetInt(GameStatsScope.Total,"NodesVisited")==0)
            {
                AdjustFirstRunMap();
            }

            SetLoadoutEvents(convoyLoadout);
            SetLoadoutEvents(classLoadout);

            data.hasTriggeredNodeEvent = true;
            data.hasEnteredLocation = true;
            TriggerSaveJourney();
        }

        /// <summary>
        /// Called for the convoy loadout first and the class loadout second. If both have a
        /// starting event, the class one overwrites the convoy one and a warning is logged.
        /// </summary>
        private void SetLoadoutEvents(LoadoutBaseData loadout)
        {
            if (loadout.startingEvent != null)
            {
                if (data.CurrentRoute.StartNode.HasOverrideEvent())
                {
                    Debug.LogWarning("Starting Node already has an override event from another loadout!");
                }
                data.CurrentRoute.StartNode.overrideGameEventID = loadout.startingEvent.name;
            }

            if (loadout.presetDelayedEvents != null && loadout.presetDelayedEvents.Length > 0)
            {
                DelayedTravelGameEvent delayedEvent;
                for (int i = 0; i < loadout.presetDelayedEvents.Length; i++)
                {
                    delayedEvent = loadout.presetDelayedEvents[i];
                    // Null entries and events whose CanBeAdded check fails are skipped.
                    if (delayedEvent != null && delayedEvent.CanBeAdded())
                    {
                        data.delayedTravelEvents.Add(delayedEvent);
                    }
                }
            }
        }

        /// <summary>
        /// Turns every node reachable from the start into a plain encounter node with no location
        /// or camp, forced to SCRIPTED_FIRSTCOMBAT. It also clears the event steps of the outgoing
        /// roads, so no random step events are drawn from them.
        /// </summary>
        private void AdjustFirstRunMap()
        {
            List<RouteNode> outGoingNodes = data.CurrentRoute.CurrentNode.GetOutgoingNodes();
            for (int i = 0; i<outGoingNodes.Count;i++)
            {
                outGoingNodes[i].nodeType = RouteNodeType.None;
                outGoingNodes[i].eventType = GameEventType.Encounter;
                outGoingNodes[i].location = null;
                outGoingNodes[i].hasCamp = false;
                outGoingNodes[i].overrideGameEventID = "SCRIPTED_FIRSTCOMBAT";
            }

            List<RouteRoad> outGoingRoads = data.CurrentRoute.CurrentNode.GetOutgoingRoads();
            for (int i = 0; i < outGoingRoads.Count; i++)
            {
                outGoingRoads[i].eventSteps.Clear();
            }
        }

        /// <summary>
        /// A seed is passed only when ConvoyHolder has one; a null seed leaves generation random,
        /// and the log prints "Random" in that case.
        /// </summary>
        private Journey GenerateJourney(GameMode gameMode)
        {
            int? seed = null;
            if (ConvoyHolder.Instance.HasRandomSeed())
            {
                seed = ConvoyHolder.Instance.GetRandomSeed();
            }
            Debug.LogFormat("Generating Journey for {0} (seed: {1})",gameMode, seed.HasValue? seed.Value.ToString() :"Random");
            
            Journey journey = new JourneyGenerator().GenerateJourney(gameMode, seed);

            return journey;
        }

        /// <summary>
        /// childNum selects which outgoing edge of the current route to follow. It returns false
        /// when there are no outgoing edges or the index is past the end; for example, with 2
        /// edges, childNum 2 fails.
        /// </summary>
        private bool EnterNextRoute(int childNum = 0)
        {
            Journey.Edge[] outgoingEdges = journey.GetOutgoingEdges(data.currentRouteId);
            if (outgoingEdges == null || childNum >= outgoingEdges.Length)
            {
                return false;
            }
            int edgeId = outgoingEdges[childNum].id;
            return EnterRoute(edgeId);
        }

        /// <summary>
        /// The id indexes both journey.edges and journey.routes, so those two arrays must line up
        /// by index.
        /// </summary>
        public bool EnterRoute(int id)
        {
            if (journey == null || journey.edges == null || journey.edges[id] == null)
            {
                Debug.LogWarningFormat("Can not enter journey route with id {0} ({1})", id, journey);
                ErrorScreenController.DisplayError("ROUTEGENERATOR_CANTGENERATE");
                return false;
            } 
            
            // The visited array is rebuilt, and therefore cleared, whenever its length no longer
            // matches the journey's edge count, as happens with a newly generated journey.
            if (data.visitedEdges == null || data.visitedEdges.Length != journey.edges.Length)
            {
                data.visitedEdges = new bool[journey.edges.Length];
            }

            RouteNode lastNode;
            if (data.CurrentRoute != null)
            {
                lastNode = data.CurrentRoute.CurrentNode;
            } else
            {
                lastNode = null;
            }

            data.currentRouteId = id;
            data.CurrentRoute = journey.routes[id];
            data.visitedEdges[id] = true;

            // The node the convoy stands on replaces the new route's start node, so the convoy
            // continues from where it already is.
            if (lastNode != null)
            {
                data.CurrentRoute.ReplaceStartNode(lastNode);
            }
            data.CurrentRoute.EnterNode(data.CurrentRoute.StartNode);

            UncoverNodeConnections(data.CurrentRoute.StartNode);

            // Retried here because a new route may offer places for quests that could not be
            // assigned before.
            UpdateQuestNodes();

            Config.SetBaseTravelMusicTrack(data.CurrentRoute.JourneyData.Asset.musicTrack);
            // Tells the road view that the new route still has to be drawn.
            roadView.routeDrawn = false;

            return true;
        }

        /// <summary>
        /// Successful quests are collected first and removed after the loop, so the list is not
        /// changed while it is being iterated.
        /// </summary>
        private void UpdateQuestNodes()
        {
            bool success;
            List<QuestNodeGameEvent> clearEvents = new List<QuestNodeGameEvent>();

            for (int i = 0; i < data.questNodeEvents.Count; i++)
            {
                success = AssignQuestToNode(data.questNodeEvents[i]);
                if (success)
                {
                    clearEvents.Add(data.questNodeEvents[i]);
                }
            }

            for (int i = 0; i < clearEvents.Count; i++)
            {
                data.questNodeEvents.Remove(clearEvents[i]);
            }
        }
        #endregion

        #region Travel and road Screen

        /// <summary>
        /// Clears the per-node progress flags and the current building before leaving a node; it
        /// does nothing without a route or a possible step.
        /// </summary>
        public void StartTravel()
        {
            if (data.CurrentRoute==null || !data.CurrentRoute.CanStep())
            {
                return;
            }
            data.hasTriggeredNodeEvent = false;
            data.hasEnteredLocation = false;
            data.hasTriggeredLocationEvent = false;
            data.isTravelling = true;
            data.CurrentBuilding = null;
            
            ContinueTravel();
        }

        /// <summary>
        /// Stopping all coroutines first ensures that only one DoTravel runs at a time.
        /// </summary>
        public void ContinueTravel()
        {
            if (data.CurrentRoute.CanStep())
            {
                roadView.StartMovement();
            }
            SetCurrentMusic();

            StopAllCoroutines();
            StartCoroutine(DoTravel());
        }

        /// <summary>
        /// Example: a route with 4 steps and no events takes at least 4 × 0.5 + 0.25 = 2.25
        /// seconds.
        /// </summary>
        const float travelTimePerStep = 0.5f;
        const float eventDelay = 0.25f;

        /// <summary>
        /// Each iteration waits, advances one step, moves the convoy view and pays that step's
        /// cost. Events are drawn only while the convoy is between nodes, and the first one found
        /// ends the loop. After the loop, a found event takes priority over resolving the node the
        /// convoy has reached.
        /// </summary>
        IEnumerator DoTravel()
        {
            GameEvent currentEvent = null;
            RouteStep currentStep = null;

            while (data.CurrentRoute.CanStep())
            {
                yield return new WaitForSeconds(travelTimePerStep);
                data.CurrentRoute.DoTravelStep();
                roadView.UpdateConvoyPosition();
                ApplyStepCost(data.CurrentRoute.CurrentRoad, data.CurrentRoute.CurrentNode);
                currentStep = data.CurrentRoute.GetCurrentStep();

                if (data.CurrentRoute.CurrentNode == null)
                {
                    currentEvent = GetStepEvent(currentStep);
                }

                if (currentEvent!=null)
                {
                    break;
                }
            }

            yield return new WaitForSeconds(eventDelay);
            roadView.StopMovement();

            if (currentEvent != null)
            {
                TriggerEvent(currentEvent);

            } else if (data.CurrentRoute.CurrentNode != null)
            {
                ResolveNode(data.CurrentRoute.CurrentNode);
            }
        }

        /// <summary>
        /// Tries three sources in order: a legal convoy-state event, then a random event of the
        /// step's type, then a due delayed event.
        /// </summary>
        private GameEvent GetStepEvent(RouteStep currentStep)
        {
            GameEvent eventData = GetConvoyStateEventIfLegal();

            if (eventData == null)
            {
                if (currentStep != null)
                {
                    eventData = GetRandomEvent(currentStep.eventType);
                }

                if (eventData==null)
                {
                    // try overriding Step only event with delayed travel events
                    eventData = GetDelayedTravelEvent();
                }
            }

            return eventData;
        }

        /// <summary>
        /// The road's terrain decides the cost when there is a road, and the node's terrain
        /// otherwise. Crypt terrain costs one unit of crypt travel; any other terrain consumes one
        /// day of supplies.
        /// </summary>
        private void ApplyStepCost(RouteRoad road, RouteNode node)
        {
            bool isInCrypt;
            if (road!=null)
            {
                isInCrypt = road.terrainType == TerrainType.Crypt;
            } else if (node != null)
            {
                isInCrypt = node.terrainType == TerrainType.Crypt;
            } else
            {
                isInCrypt = false;
            }

            if (!isInCrypt)
            {
                ConvoyHolder.Instance.ConsumeForDays(1);
            } else
            {
                ConvoyHolder.Instance.ConsumeCryptTravel(1);
            }
        }

        /// <summary>
        /// A convoy-state event is used only if its start node is legal for the current trigger
        /// data.
        /// </summary>
        private GameEvent GetConvoyStateEventIfLegal()
        {
            GameEvent convoyEvent = GetConvoyStateEvent();
            if (convoyEvent != null && convoyEvent.StartNode.IsLegal(GetCurrentTriggerData()))
            {
                return convoyEvent;
            }
            return null;
        }

        /// <summary>
        /// The priority is starved, then deserted, then a hunger drain, then a despair drain. For
        /// the two drains, the matching hunger or despair reset is called before the event is
        /// returned.
        /// </summary>
        private GameEvent GetConvoyStateEvent()
        {
            if (ConvoyHolder.Instance.IsStarved())
            {
                return Factory<GameEventFactory>.Instance.GetEventByUID("SCRIPTED_STARVED");
            } else if (ConvoyHolder.Instance.IsDeserted())
            {
                return Factory<GameEventFactory>.Instance.GetEventByUID("SCRIPTED_DESPAIRED");
            }

            ConvoyHolder.FollowerDraining draining = ConvoyHolder.Instance.GetDrainingEvent();

            if (draining == ConvoyHolder.FollowerDraining.Hunger)
            {
                ConvoyHolder.Instance.ResetHunger();
                return Factory<GameEventFactory>.Instance.GetEventByUID("SCRIPTED_STARVING");
            } else if (draining == ConvoyHolder.FollowerDraining.Despair)
            {
                ConvoyHolder.Instance.ResetDespair();
                return Factory<GameEventFactory>.Instance.GetEventByUID("SCRIPTED_DESPAIRING");
            }

            return null;
        }

        /// <summary>
        /// Returns the first due event that is also legal, and removes it from the queue. A due
        /// event that is illegal is discarded if its removeIfIllegalAtTriggerDay flag is set, and
        /// kept for later otherwise. For example, with [A due but illegal and flagged, B due and
        /// legal], A is dropped and B is returned and removed. Events after the chosen one are not
        /// examined on this step.
        /// </summary>
        private GameEvent GetDelayedTravelEvent()
        {
            if (data.delayedTravelEvents.Count == 0)
            {
                return null;
            }

            GameEvent delayedGameEvent = null;
            DelayedTravelGameEvent delayedEvent;

            List<DelayedTravelGameEvent> toRemove = new List<DelayedTravelGameEvent>();
            for (int i = 0; i < data.delayedTravelEvents.Count; i++)
            {
                delayedEvent = data.delayedTravelEvents[i];
                if (delayedEvent.CanBeTriggered(ConvoyHolder.Instance))
                {
                    delayedGameEvent = Factory<GameEventFactory>.Instance.GetEventByUID(delayedEvent.gameEventID);

                    if (delayedGameEvent.StartNode.IsLegal(GetCurrentTriggerData()))
                    {
                        // Removing inside the loop is harmless only because the loop breaks
                        // immediately afterwards.
                        data.delayedTravelEvents.Remove(delayedEvent);
                        break;
                    }
                    else
                    {
                        delayedGameEvent = null;
                        if (delayedEvent.removeIfIllegalAtTriggerDay)
                        {
                            toRemove.Add(delayedEvent);
                        }
                    }
                }
            }

            for (int i = 0; i < toRemove.Count; i++)
            {
                data.delayedTravelEvents.Remove(toRemove[i]);
            }

            return delayedGameEvent;
        }

        #region Trigger Nodes in Route

        /// <summary>
        /// Handles arrival at a node: statistics, uncovering nearby nodes, the node's event, the
        /// save, and moving on.
        /// </summary>
        private void ResolveNode(RouteNode node)
        {
            // The journey statistics count a node only on its first visit and only before its
            // event has been handled.
            if (!data.hasTriggeredNodeEvent && !node.isVisited)
            {
                GameStats.Increment(GameStatsScope.Journey, "NodesVisited", 1);

                if (node.nodeType == RouteNodeType.Milestone)
                {
                    GameStats.Increment(GameStatsScope.Journey, "milestonesReached", 1);
                }
            }

            node.isVisited = true;
            SetCurrentMusic();
            UncoverNodeConnections(node);
            roadView.UpdateCampBackground();

            // An event is sent only if none has been handled here yet and the node is not
            // exhausted. The node must also either not auto-enter or carry an override. The
            // override is tried first, and the node's event type is the fallback.
            if (!data.hasTriggeredNodeEvent && !data.CurrentRoute.CurrentNode.isExhausted)
            {
                if (!node.DoAutoEnter() || node.HasOverrideEvent())
                {
                    bool foundEvent = false;

                    // The flag is set before the event is sent, so a later call for this node
                    // skips straight to the arrival handling below.
                    data.hasTriggeredNodeEvent = true;

                    if (node.HasOverrideEvent())
                    {
                        foundEvent = TriggerEvent(node.overrideGameEventID);
                    } 

                    if (!foundEvent)
                    {
                        foundEvent = TriggerEvent(node.eventType);
                    }

                    // When an event was sent, the save and screen change below are left out of
                    // this call.
                    if (foundEvent)
                    {
                        return;
                    }
                }
            }

            data.hasTriggeredNodeEvent = true;
            SaveFullGame();
            data.isTravelling = false;
            if (node.DoAutoEnter())
            {
                data.hasEnteredLocation = true;
                ShowTravelScreen(TravelData.TravelScreen.Rest);
            }
            else
            {
                roadView.MarkTravellableNodeViews(node, true);
            }

            // At the end of a route without a choice of routes, the first outgoing edge is entered
            // automatically. Either way, the milestone is reported and the journey-scope
            // statistics are cleared.
            if (data.CurrentRoute.HasReachedEndOfRoute())
            {
                if (!CurrentRouteHasOptions())
                {
                    EnterNextRoute();
                    
                }
                GameAnalytics.SendMilestoneReached(ConvoyHolder.Instance, node);
                GameStats.ClearScope(GameStatsScope.Journey);
            }
        }

        private Journey.Edge GetCurrentJourneyEdge()
        {
            return journey.edges[data.currentRouteId];
        }

        public bool CurrentRouteHasOptions()
        {
            return journey.HasEdgeEndOptions(GetCurrentJourneyEdge());
        }

        /// <summary>
        /// Returns true only when Config.conferenceVersion is set and the node's location asset has
        /// that particular name.
        /// </summary>
        private bool EndGameOnNode(RouteNode node)
        {
            if (node.location == null || node.location.linkedData == null)
            {
                return false;
            }

            if (Config.conferenceVersion)
            {
                return node.location.linkedData.Asset.name == "_milestone1_mine";
            }

            return false;
        }

        private void ExhaustNode()
        {
            if (data.CurrentRoute.CurrentNode != null)
            {
                data.CurrentRoute.CurrentNode.isExhausted = true;
            }
        }

        private void UncoverNodeConnections(RouteNode sourceNode)
        {
            if (sourceNode == null)
            {
                return;
            }

            RouteUncoverer uncoverer = new RouteUncoverer();

            // The range is 1 plus the perk bonus, but never below 1: a bonus of 2 gives 3, and a
            // bonus of -3 gives 1.
            int range = Mathf.Max(1, 1 + ConvoyHolder.Instance.GetPerkValue("PERK_TRAVEL_UNCOVER_BONUS"));

            uncoverer.UncoverNodes(sourceNode, range);
        }

        /// <summary>
        /// The last node of the path found for the quest becomes the quest node, and the whole path
        /// is unlocked. A null or empty path, or a null final node, returns false so that the
        /// caller can queue the quest.
        /// </summary>
        private bool AssignQuestToNode(QuestNodeGameEvent nodeEvent)
        {
            if (nodeEvent == null)
            {
                return false;
            }

            List<RouteNode> assignmentPath = data.CurrentRoute.GetQuestNodePath(nodeEvent);

            if (assignmentPath != null && assignmentPath.Count > 0)
            {
                RouteNode assignmentNode = assignmentPath[assignmentPath.Count - 1];
                if (assignmentNode == null)
                {
                    return false;
                }
                data.CurrentRoute.SetAsQuestNode(assignmentNode, nodeEvent);
                data.CurrentRoute.UnlockNodePath(assignmentPath);
                return true;
            }
            return false;
        }
        #endregion

        #region Events managing
        private GameEvent GetRandomEvent(GameEventType eventType, RouteTriggerData triggerData = null)
        {
            if (triggerData == null)
            {
                triggerData = GetCurrentTriggerData();
            }
            GameEvent eventData = Factory<GameEventFactory>.Instance.GetRandomGameEvent(eventType, triggerData);

            return eventData;
        }

        /// <summary>
        /// Fires at most once per stay, because the flag is reset only by StartTravel. The node is
        /// exhausted before the event is sent so the event cannot fire again. An override is
        /// preferred, and if the override cannot be found there is no fallback to the location's
        /// enter event.
        /// </summary>
        public bool TriggerEnterLocationEvent(RouteNode node)
        {
            if (data.hasTriggeredLocationEvent || node.isExhausted || !node.HasLocation())
            {
                return false;
            }

            data.hasTriggeredLocationEvent = true;
            ExhaustNode();

            if (node.HasOverrideEvent())
            {
                return TriggerEvent(node.overrideGameEventID);
            }

            return TriggerEvent(node.location.GetEnterEvent());

        }

        /// <summary>
        /// Looks up the event by its UID; a lookup that yields no event makes this return false.
        /// </summary>
        private bool TriggerEvent(string eventUID)
        {
            return TriggerEvent(Factory<GameEventFactory>.Instance.GetEventByUID(eventUID), GetCurrentTriggerData());
        }

        public bool TriggerEvent(GameEvent eventData)
        {
            return TriggerEvent(eventData, GetCurrentTriggerData());
        }

        /// <summary>
        /// Scripted events are never drawn at random, so this type always returns false.
        /// </summary>
        private bool TriggerEvent(GameEventType eventType)
        {
            if (eventType == GameEventType.Scripted)
            {
                return false;
            }

            RouteTriggerData triggerData = GetCurrentTriggerData();

            return TriggerEvent(GetRandomEvent(eventType, triggerData), triggerData);
        }

        /// <summary>
        /// Returns true once a StartEvent command has been sent, even if no listener received it.
        /// </summary>
        private bool TriggerEvent(GameEvent eventData, RouteTriggerData triggerData)
        {
            if (eventData == null)
            {
                return false;
            }

            GameStateParamsGameEvent @params = new GameStateParamsGameEvent(eventData, triggerData);
            SendStateCommand(GameStateCommand.StartEvent, @params);
            return true;
        }
        #endregion

        #region Helper

        /// <summary>
        /// Takes trigger data from the current node, else from the current road, else builds a
        /// fresh one, then stamps it with the map number of the current journey edge.
        /// </summary>
        private RouteTriggerData GetCurrentTriggerData()
        {
            RouteTriggerData triggerData;

            if (data.CurrentRoute.CurrentNode != null)
            {
                triggerData = data.CurrentRoute.CurrentNode.GetTriggerData();

            }
            else if (data.CurrentRoute.CurrentRoad != null)
            {
                triggerData = data.CurrentRoute.CurrentRoad.GetRouteTriggerData();
            }
            else
            {
                triggerData = new RouteTriggerData();
            }

            triggerData.routeNum = GetCurrentJourneyEdge().routeOption.mapNum;
            return triggerData;
        }
        #endregion
        #endregion
    }
}
