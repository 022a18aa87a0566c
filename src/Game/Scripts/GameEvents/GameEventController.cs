/*
 * Drives the narrative event screen. An event is a graph of typed nodes, walked from its start
 * node. Nodes that resolve on their own are handled at once by recursive ProcessEventNode calls.
 * The walk stops when a text node waits for an option click, when a conflict node asks the state
 * machine for a fight, or when a null node closes the event. Travel and conflict events keep
 * separate current-event and current-node slots, chosen by data.context, so the context has to be
 * set before SetEvent and Activate. Text-node rewards and losses are first cached in data, with
 * follower effects folded into one target state per follower, and only ApplyConvoyChanges writes
 * them to the convoy. All progress lives in one GameEventControllerData that the save methods
 * persist and reload in place.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using NowhereProphet.GameEvents.Data;
using NowhereProphet.GameEvents.Views;
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Conflict;
using NowhereProphet.Save;
using NowhereProphet.Progress;
using NowhereProphet.StateMachine;
using NowhereProphet.Convoy;
using NowhereProphet.Travel;

namespace NowhereProphet.GameEvents {
    /// <summary>
    /// Implements IGameSubController so the state machine can show its view as the active screen
    /// and activate it. State changes and game over leave this class only through the events
    /// declared below.
    /// </summary>
    public class GameEventController : MonoBehaviour, IGameSubController {
        /// <summary>
        /// Filled by Init. Header images and combat music both read from it, so Init has to run
        /// before any event starts.
        /// </summary>
        private FactionDatabase factionDatabase = null;

        public GameEventTextBuilder textBuilder;
        [SerializeField] private GameEventView view;

        /// <summary>
        /// Holds every piece of per-event state, including the cached outcomes. GetData exposes
        /// this instance, and TriggerLoad fills this same instance.
        /// </summary>
        private GameEventControllerData data = new GameEventControllerData();

        /// <summary>
        /// Raised by SendEndGame when a game-end node is reached.
        /// </summary>
        public event Action<GameOverReason> onEndGame;
        /// <summary>
        /// Raised by SendStateCommand and carries the EndEvent and StartConflict requests with
        /// their parameters.
        /// </summary>
        public event Action<GameStateCommand, GameStateParams> onSentStateCommand;
        public event Action<bool> onSaveFullGame;

        #region ACCESSORS
        /// <summary>
        /// Reads and writes the travel slot in Travel context and the conflict slot otherwise, so
        /// an event started during a conflict never overwrites the travel event.
        /// </summary>
        private GameEvent currentEvent {
            get {
                if (data.context == GameEventContext.Travel) {
                    return data.currentEvent;
                }
                return data.currentConflictEvent;
            }
            set {
                if (data.context == GameEventContext.Travel) {
                    data.currentEvent = value;
                }
                else {
                    data.currentConflictEvent = value;
                }
            }
        }
        /// <summary>
        /// Uses the same split as currentEvent, so a conflict can run its own node chain while the
        /// travel event's node stays stored in its own slot.
        /// </summary>
        private NodeData currentEventNode {
            get {
                if (data.context == GameEventContext.Travel) {
                    return data.currentEventNode;
                }
                return data.currentConflictEventNode;
            }
            set {
                if (data.context == GameEventContext.Travel) {
                    data.currentEventNode = value;
                }
                else {
                    data.currentConflictEventNode = value;
                }
            }
        }
        /// <summary>
        /// Shared by both contexts, unlike the event and node slots.
        /// </summary>
        private RouteTriggerData triggerData {
            get { return data.triggerData; }
            set { data.triggerData = value; }
        }
        /// <summary>
        /// Used by random nodes and skill checks; text variants draw from UnityEngine.Random
        /// instead.
        /// </summary>
        private System.Random rnd {
            get { return data.rnd; }
            set { data.rnd = value;  }
        }
        #endregion

        #region RUNTIME PROCESS
        /// <summary>
        /// Fetches the faction database and subscribes to the view's option and accept callbacks. A
        /// second call would subscribe both handlers a second time.
        /// </summary>
        public void Init() {
            factionDatabase = Nortevik.ScriptableObjectDatabase.DatabaseFactory.Instance.GetForGame<FactionDatabase>(string.Empty);

            view.onOptionButtonClicked += HandleonOptionButtonClicked;
            view.onOutcomeAcceptClicked += HandleOnOutcomeAcceptClicked;
        }

        public void InitView() {
            view.Init(data);
        }

        public GameEventControllerData GetData() {
            return data;
        }

        /// <summary>
        /// Sets each preset event flag of the loadout to true. A null array leaves flags untouched,
        /// and SetFlag drops blank names.
        /// </summary>
        public void CreateNewGameData(LoadoutClassData loadout) {
            if (loadout.presetEventFlags == null) {
                return;
            }

            for (int i = 0; i < loadout.presetEventFlags.Length; i++) {
                SetFlag(loadout.presetEventFlags[i], true);
            }
        }

        protected void SendStartConflict(ConflictData data) {
            GameStateParamsConflict stateParams = new GameStateParamsConflict(data);
            SendStateCommand(GameStateCommand.StartConflict, stateParams);
        }

        /// <summary>
        /// Both senders null-check their event, so a command with no subscriber is silently
        /// dropped.
        /// </summary>
        protected void SendStateCommand(GameStateCommand command, GameStateParams parameters = null) {
            if (onSentStateCommand != null) {
                onSentStateCommand(command, parameters);
            }
        }

        protected void SendEndGame(GameOverReason reason = GameOverReason.UNKNOWN) {
            if (onEndGame != null) {
                onEndGame(reason);
            }
        }

        /// <summary>
        /// Selects which event and node slot the accessors use, and also which close path
        /// CloseEvent takes.
        /// </summary>
        public void SetContext(GameEventContext context) {
            data.context = context;
        }

        /// <summary>
        /// SetEvent runs before the conflict outcome. A Loss replaces the event with the scripted
        /// death event, and that replacement must not be overwritten by the event carried in the
        /// same parameters. A null event or a None outcome is skipped.
        /// </summary>
        public void HandleStateParams(GameStateParamsGameEvent eventParams) {
            if (eventParams == null) {
                return;
            }

            if (eventParams.gameEvent != null) {
                SetEvent(eventParams.gameEvent, eventParams.triggerData);
            }

            if (eventParams.conflictOutcome != ConflictOutcome.None) {
                SetConflictOutcome(eventParams.conflictOutcome);
            }
        }
        
        #endregion

        #region IGameSubController
        public AbstractOverlayController GetScreen() {
            return view;
        }

        /// <summary>
        /// Starts or resumes the current event. The log line only appears when an event is set, and
        /// StartEvent warns when none is.
        /// </summary>
        public void Activate() {
            if (currentEvent != null) {
                Debug.Log("[GameEventController] Starting Event " + currentEvent.name);
            }

            StartEvent();
        }

        public void Deactivate() {
        }
        #endregion

        #region HANDLE EVENT STATE OPTION CHANGES
        public GameEvent GetEvent() {
            return currentEvent;
        }

        /// <summary>
        /// A null event closes whichever event is open instead of setting one.
        /// </summary>
        public void SetEvent(GameEvent gameEvent, RouteTriggerData triggerData) {
            if (gameEvent == null) {
                CloseEvent();
                return;
            }

            // Analytics fire only for non-scripted events, and not when the same event is set
            // again.
            if (gameEvent.StartNode.EventType != GameEventType.Scripted && currentEvent != gameEvent) {
                GameAnalytics.EventTriggered(gameEvent.name, gameEvent.StartNode.Rarity);
            }
            
            currentEvent = gameEvent;
            // Always null out event data (event process phase)
            currentEventNode = null;

            // Empties every temp follower slot, so nodes of the new event cannot see followers
            // picked by the previous one.
            for (int i = 0; i < data.GetTempFollowers().Length; i++) {
                data.SetTempFollower(i, null);
            }

            // Special case: if node triggered from a conflict, we need to make sure objective stuff
            // is getting set correctly;
            if (data.context == GameEventContext.Travel && triggerData != null) {
                // Only a travel event brings new trigger data. An event set in conflict context
                // keeps the existing trigger data. A new empty instance is made only when none
                // exists, so later reads of triggerData.faction find an object.
                this.triggerData = triggerData;
            }
            else if (this.triggerData == null) {
                this.triggerData = new RouteTriggerData();
            }
        }

        /// <summary>
        /// Runs on every Activate. A null node means a fresh start from the start node. Otherwise
        /// the event is resuming, for example after a conflict, and the stored node is handled
        /// again.
        /// </summary>
        private void StartEvent() {
            if (currentEvent == null) {
                Debug.LogWarning("Trying to Start Event but currentEvent == null.");
                return;
            }

            // The start node's own image is shown first. The faction image replaces it only when
            // that image is null and the event is a regular event, an encounter, or any event in
            // conflict context.
            view.DisplayHeaderImage(currentEvent.StartNode.headerImage);
            if (currentEvent.StartNode.headerImage == null) {
                // Show faction image regardless of whether event has image for encounters and all conflicts
                if (currentEvent.StartNode.EventType == GameEventType.RegularEvent ||
                    currentEvent.StartNode.EventType == GameEventType.Encounter ||
                    data.context == GameEventContext.Conflict) {

                    view.DisplayHeaderImage(GetSpriteForFaction(triggerData.faction));
                }
            }
            
            if (currentEventNode == null) {
                // no text found yet; this is the first time the event is progressed by the player

                currentEventNode = currentEvent.StartNode;
                ProcessEventNode(currentEventNode);
            }
            else if (currentEventNode != null) {
                // text has been found for this iteration of the event; now we trigger the next node set (if any)

                if (currentEventNode is ConflictNodeData && data.conflictOutcome != ConflictOutcome.None) {
                    // The event has come back from a fight with a known outcome, so the conflict
                    // node's outcome branch is followed instead of starting another conflict.
                    HandleConflictOutcome(data.conflictOutcome);
                }
                else {
                    // Re-entering a text node shows it again. Because nodeOutcomesBuilt is still
                    // true, its rewards are not rolled again.
                    ProcessEventNode(currentEventNode);
                }
            }
        }
        
        /// <summary>
        /// Returns null for Faction.None. Otherwise it returns the encounter image from the faction
        /// entry for the trigger data's faction.
        /// </summary>
        private Sprite GetSpriteForFaction(Faction faction) {
            if (faction == Faction.None) {
                return null;
            }
            FactionData factionData = factionDatabase.GetFactionData(triggerData.faction);
            return factionData.eventEncounterImage;
        }

        /// <summary>
        /// Hides the visuals and closes out the event. The context menu of the event and the associated data will be reset.
        /// </summary>
        private void CloseEvent() {
            // The close path depends only on the current context, not on the kind of node that
            // ended the event.
            if (data.context == GameEventContext.Travel) {
                CloseTravelEvent();
            }
            else { // == GameEventContext.Conflict
                CloseConflictEvent();
            }
        }

        /// <summary>
        /// The queued delayed events are sent as ToArray copies, so the Clear calls below do not
        /// empty what the state machine received.
        /// </summary>
        private void CloseTravelEvent() {
            // Flag state machine to leave route progression state
            SendStateCommand(GameStateCommand.EndEvent, new GameStateParamsTravel(
                data.locationChanges, 
                data.delayedTravelEvents != null ? data.delayedTravelEvents.ToArray() : null, 
                data.questNodeEvents != null ? data.questNodeEvents.ToArray() : null));
            // The sent location set is replaced by a new empty one rather than cleared.
            data.locationChanges = new LocationChangeSet();

            // Note: This method always clears outcomes relating to convoy
            ApplyConvoyChanges();
            // Both flags drop to false, so the next event's first text node builds and applies its
            // outcomes anew.
            ResetChangeBools();
            
            data.delayedTravelEvents.Clear();
            data.questNodeEvents.Clear();

            currentEvent = null;
            currentEventNode = null;
            // Trigger data and the conflict outcome are cleared only on this path; closing a
            // conflict event keeps both.
            data.triggerData = null;
            data.conflictOutcome = ConflictOutcome.None;
        }

        /// <summary>
        /// Reports data.conflictOutcome, which a conflict-end node sets just before closing. The
        /// travel slots, trigger data and cached outcomes are left as they are.
        /// </summary>
        private void CloseConflictEvent() {
            // Flag state machine to leave conflict state
            SendStateCommand(GameStateCommand.EndEvent, new GameStateParamsConflict(data.conflictOutcome));

            currentEvent = null;
            currentEventNode = null;
        }

        // View callbacks
        private void HandleOnOutcomeAcceptClicked() {
            // Applies the cached outcomes of the shown text node. Repeated clicks do nothing,
            // because ApplyConvoyChanges sets nodeOutcomesApplied.
            ApplyConvoyChanges();
        }

        /// <summary>
        /// Called by the view with the chosen option index, and by HandleConflictOutcome with 0. On
        /// a text node the option's cost must be payable, or the click is ignored and the node
        /// stays. Any other node type skips the cost check.
        /// </summary>
        private void HandleonOptionButtonClicked(int index) {
            TextNodeData textNode = currentEventNode as TextNodeData;
            if (textNode != null) {
                if (textNode.Options[index].CanPayCost()) {
                    textNode.Options[index].ResolveCost();
                }
                else return;
            }

            // Clearing both flags makes the next text node build fresh outcomes.
            ResetChangeBools();

            if (currentEvent == null || currentEventNode == null) {
                CloseEvent();
                return;
            }

            // Process next node based on this node's node action
            currentEventNode = GetNextNode(index);
            // The next node is processed at once, and a null result closes the event.
            ProcessEventNode(currentEventNode);
        }

        /// <summary>
        /// Get next event node, based on current event tree node's options and which option the player picked
        /// </summary>
        private NodeData GetNextNode(int index) {
            // Returns null when no event is set; otherwise it returns the node that the chosen
            // branch names.
            if (currentEvent == null) {
                return null;
            }

            string nextNodeId = GetNextNodeID(currentEventNode, index);
            NodeData nextNodeData = currentEvent.GetNodeDatabyId(nextNodeId);

            return nextNodeData;
        }

        /// <summary>
        /// A conflict node ignores the index and picks its branch from data.conflictOutcome. For
        /// other nodes, an index past the outgoing list yields an empty id, for example 2 with two
        /// outgoing ids. A null node also yields an empty id.
        /// </summary>
        private string GetNextNodeID(NodeData nodeData, int outgoingIndex) {
            if (nodeData == null) {
                return string.Empty;
            }

            if (currentEventNode is ConflictNodeData) {
                return ((ConflictNodeData)currentEventNode).GetOutgoingNodeId(data.conflictOutcome);
            }
            else if (outgoingIndex < nodeData.OutGoingNodes.Count) {
                return nodeData.OutGoingNodes[outgoingIndex];
            }

            return string.Empty;
        }

        /// <summary>
        /// Process the event node's actions
        /// E.g. there might be consequences this event node must still execute
        /// </summary>
        private void ProcessEventNode(NodeData nodeData) {
            // Start, random, condition, set-flag, change-follower, skill-check and trigger-event
            // nodes each pick a next node and call back in here, so a chain of them runs as nested
            // calls within one call. The chain stops at a text node (shown, waits for a click) or
            // a conflict node (fight requested). It also stops at a conflict-end node or null,
            // which close the event, or at a game-end node. A node that matches none of these
            // types does nothing.
            if (nodeData == null) {
                CloseEvent();
            }
            else if (nodeData is StartNodeData) {
                ProcessEventNode((StartNodeData)nodeData);
            }
            else if (nodeData is TextNodeData) {
                ProcessEventNode((TextNodeData)nodeData);
            }
            else if (nodeData is RandomNodeData) {
                ProcessEventNode((RandomNodeData)nodeData);
            }
            else if (nodeData is ConflictNodeData) {
                ProcessEventNode((ConflictNodeData)nodeData);
            }
            else if (nodeData is ConflictEndNodeData) {
                ProcessEventNode((ConflictEndNodeData)nodeData);
            }
            else if (nodeData is GameEndNodeData) {
                ProcessEventNode((GameEndNodeData)nodeData);
            }
            else if (nodeData is SetFlagNodeData) {
                ProcessEventNode((SetFlagNodeData)nodeData);
            }
            else if (nodeData is ConditionNodeData) {
                ProcessEventNode((ConditionNodeData)nodeData);
            }
            else if (nodeData is ChangeFollowerNodeData) {
                ProcessEventNode((ChangeFollowerNodeData)nodeData);
            }
            else if (nodeData is SkillCheckNodeData) {
                ProcessEventNode((SkillCheckNodeData)nodeData);
            }
            else if (nodeData is TriggerEventNodeData) {
                ProcessEventNode((TriggerEventNodeData)nodeData);
            }
        }

        /// <summary>
        /// Only the first outgoing id is used. A start node with no outgoing ids aborts and closes
        /// the event.
        /// </summary>
        private void ProcessEventNode(StartNodeData nodeData) {
            if (nodeData == null || nodeData.OutGoingNodes.Count == 0) {
                Debug.LogWarning("[GameEventController] Aborting Event! Not outgoing nodes for StartNode! Auto-Delete issue? (" + currentEvent + ")");
                CloseEvent();
                return;
            }

            currentEventNode = currentEvent.GetNodeDatabyId(nodeData.OutGoingNodes[0]);
            ProcessEventNode(currentEventNode);
        }

        private void ProcessEventNode(RandomNodeData nodeData) {
            // Draws from the shared rnd rather than UnityEngine.Random.
            string outgoingNodeId = nodeData.GetRandomOutgoingNodeId(rnd);
            currentEventNode = currentEvent.GetNodeDatabyId(outgoingNodeId);

            ProcessEventNode(currentEventNode);
        }

        private void ProcessEventNode(ConflictEndNodeData nodeData) {
            // The outcome is stored before CloseEvent so that CloseConflictEvent can report it.
            data.conflictOutcome = nodeData.FightOutcome;
            CloseEvent();
        }

        /// <summary>
        /// Neither closes the event nor clears its data; it only sends the game-over reason.
        /// </summary>
        private void ProcessEventNode(GameEndNodeData nodeData) {
            // Let the state machine know that the game has ended
            SendEndGame(nodeData.gameOverReason);
        }

        private void ProcessEventNode(ConditionNodeData nodeData) {
            // The branch depends on the trigger data and the current temp followers.
            currentEventNode = currentEvent.GetNodeDatabyId(nodeData.GetOutgoingNode(triggerData, data.GetTempFollowers()));
            ProcessEventNode(currentEventNode);
        }

        private void ProcessEventNode(TriggerEventNodeData nodeData) {
            // A missing event closes the current one. Otherwise the new event takes over the
            // active slot at its start node, without SetEvent's analytics, temp follower reset or
            // trigger data change.
            GameEvent newEvent = GameEventFactory.Instance.GetEventByUID(nodeData.eventName);
            if (newEvent == null) {
                CloseEvent();
                return;
            }

            currentEvent = newEvent;
            currentEventNode = currentEvent.StartNode;

            ProcessEventNode(currentEventNode);
        }

        private void ProcessEventNode(TextNodeData nodeData) {
            // Outcomes are built once per visit, so showing the node again, as StartEvent does on
            // resume, does not roll them again.
            if (!data.nodeOutcomesBuilt) {
                BuildOutcomes(nodeData);
            }

            view.DisplayGameEventNode(nodeData);
        }

        /// <summary>
        /// Sets the built flag first and picks a description variant. It then lets the reward
        /// factory fill the caches in data, and finally turns follower-affecting entries into
        /// target wound states.
        /// </summary>
        private void BuildOutcomes(TextNodeData nodeData) {
            // Precede to evaluate rewards and losses
            data.nodeOutcomesBuilt = true;

            // Select text option
            if (nodeData.DescriptionTexts.Length > 1) {
                // The int overload excludes the upper bound, so with three texts the index is 0, 1
                // or 2. Zero or one text gives index 0.
                data.currentTextIndex = UnityEngine.Random.Range(0, nodeData.DescriptionTexts.Length);
            }
            else {
                data.currentTextIndex = 0;
            }

            Factory<RewardFactory>.Instance.GetEventResults(data, nodeData);

            ProcessOutcomes(nodeData);
            // When data reports no saved node outcomes, the node is marked applied, so a later
            // accept or close does nothing.
            if (!data.HasSavedNodeOutcomes()) {
                data.nodeOutcomesApplied = true;
            }
        }

        private void ProcessOutcomes(TextNodeData nodeData) {
            // Maps each follower uid to a target state: -1 blessed, 0 healed, 1 wounded, 2 dead.
            // Defined losses and stat changes both write into it, so effects on the same follower
            // stack before anything is applied.
            Dictionary<int, int> followerWounds = new Dictionary<int, int>();
            
            // HANDLE REWARDS / LOSSES
            for (int i = 0; i < nodeData.DefinedLosses.Length; i++) {
                ProcessDefinedEventLoss(nodeData.DefinedLosses[i], followerWounds);
            }

            // process losses first
            for (int i = data.statChanges.Count - 1; i >= 0; i--) {
                // The list is walked backwards so that RemoveAt does not shift entries not yet
                // visited. Changes that touch neither followers nor operator health stay in the
                // list for ResolveChange.
                if (!NeedToProcessStatChange(data.statChanges[i])) {
                    continue;
                }

                // Follower changes are always removed, since they now live in the follower lists.
                // An operator health change is removed only when it was cut to zero.
                bool removeChange = ProcessStatChange(data.statChanges[i], followerWounds);
                if (removeChange) {
                    // remove stat change from cache (because followers would be wounded)
                    data.statChanges.RemoveAt(i);
                }
            }

            // pass to followers
            foreach (KeyValuePair<int, int> pair in followerWounds) {
                // The four target values match the wound levels that ApplyConvoyChanges passes to
                // ResolveWound.
                if (pair.Value == -1) {
                    data.followersToBless.Add(pair.Key);
                }
                else if (pair.Value == 0) {
                    data.followersToHeal.Add(pair.Key);
                }
                else if (pair.Value == 1) {
                    data.followersToWound.Add(pair.Key);
                }
                else if (pair.Value == 2) {
                    data.followersToKill.Add(pair.Key);
                }
            }
        }

        /// <summary>
        /// Selects the stats that ProcessStatChange handles: follower wounds, follower blessing,
        /// operator health and negative follower counts. A positive Followers change stays a plain
        /// stat change.
        /// </summary>
        private bool NeedToProcessStatChange(ConvoyStatChange statChange) {
            if (statChange.stat == ConvoyStat.FollowerWounds) {
                return true;
            }
            //HACK: If 'haunted' losses shouldn't be there, we might have to switch which function
            // is used for naturally removing followers from the party.
            if (statChange.stat == ConvoyStat.Followers && statChange.change < 0) {
                return true;
            }
            if (statChange.stat == ConvoyStat.FollowerBlessed) {
                return true;
            }
            if (statChange.stat == ConvoyStat.OperatorHealth) {
                return true;
            }
            return false;
        }

        private void ProcessDefinedEventLoss(GameEventLoss loss, Dictionary<int, int> followerWounds) {
            // Followers are matched by the trimmed tag, and no match means no effect.
            List<Follower> filteredFollowers = new List<Follower>(ConvoyHolder.Instance.GetFollowers(loss.followerTag.Trim()));
            if (filteredFollowers.Count == 0) {
                return;
            }

            // shuffle list and select followers to injure
            filteredFollowers.Shuffle();
            // A wound count of 0 means 2, a kill. Example: five tagged followers, followerAmount 2
            // and wounds 1 without affectAllFollowers give one wound each to the first two after
            // the shuffle. With affectAllFollowers, all five get it.
            int numToInjure;
            int numWounds = loss.wounds == 0 ? 2 : loss.wounds;
            if (loss.affectAllFollowers) {
                numToInjure = filteredFollowers.Count;
            }
            else {
                numToInjure = Mathf.Min(filteredFollowers.Count, loss.followerAmount);
            }
            for (int i = 0; i < numToInjure; i++) {
                AddWoundsToDict(filteredFollowers[i].uid, filteredFollowers[i].wounds, numWounds, followerWounds);
            }
        }

        private bool ProcessStatChange(ConvoyStatChange change, Dictionary<int, int> followerWounds) {
            // change blessed to wounds or death if negative
            if (change.stat == ConvoyStat.OperatorHealth) {
                // Example: 20 hitpoints and a Damage.Value of 12 give damageDone 8. A change of 15
                // is cut to 12. A change of -5 gives 8 - 5 = 3, which is at most 5, so the change
                // is raised by 2 to -3, leaving damageDone plus change at 5. A change of -1 gives
                // 7 and is not adjusted.
                int healthValue = ConvoyHolder.Instance.prophet.Damage.Value;
                int damageDone = ConvoyHolder.Instance.prophet.GetHitpoints() - healthValue;
                if (change.change > healthValue) {
                    change.change = healthValue;
                }
                // Prevent player from dying unless they want to
                else if (change.change < 0 && damageDone + change.change <= 5) {
                    change.change += 5 - (damageDone + change.change);
                }

                // Returning true removes the change from the list. A non-zero change stays and is
                // applied later by ResolveChange.
                return change.change == 0;
            }

            List<Follower> followers;
            int wound;
            bool canBless = false;
            // wound is added to each follower's current state. FollowerWounds moves followers one
            // step up or down. FollowerBlessed adds -2 and may only go below 0 when blessing. The
            // remaining case, a negative Followers change, adds 2, so each affected follower ends
            // dead.
            if (change.stat == ConvoyStat.FollowerWounds) {
                followers = ConvoyHolder.Instance.GetFollowersByWounds(change.change > 0);
                wound = change.change > 0 ? 1 : -1;
            }
            else if (change.stat == ConvoyStat.FollowerBlessed) {
                followers = ConvoyHolder.Instance.GetFollowersIsBlessed(change.change < 0);
                wound = -2;
                canBless = change.change > 0;
            }
            else {
                followers = ConvoyHolder.Instance.GetFollowersByWounds(false);
                wound = 2;
            }

            // The loop continues until as many followers as the absolute change have actually
            // changed, or the list ends. A follower already at the clamp limit does not count.
            // Example: a change of -3 with four candidates, the first already at the limit,
            // affects the next three. The method always returns true.
            for (int i = 0, num = Mathf.Abs(change.change); i < followers.Count && num > 0; i++) {
                if (AddWoundsToDict(followers[i].uid, followers[i].wounds, wound, followerWounds, canBless)) {
                    // if we added a wound to one follower, decrement count of wounds to add
                    num--;
                }
            }

            return true;
        }

        /// <summary>
        /// Add a wound to our list of follower wounds
        /// We wait until the end (and cache) to apply wounds, because then we can change how many wounds have accumulated throughout the node
        /// E.g.  Wardog Pup event wants to wound 2 followers. Accomplishment Wound gives 1 wound to 1 eligible follower. If the random follower
        /// affected by wardog pup event is affected by accomplishment wound, he'll end up getting wounded twice.
        /// </summary>
        private bool AddWoundsToDict(int uid, int currentWounds, int numWounds, Dictionary<int, int> followerWounds, bool canBless = false) {
            // The clamp range is -1 to 2 when blessing is allowed and 0 to 2 otherwise. A negative
            // current value counts as 0. Any pending entry for the uid is added to the current
            // wounds first. Example: a follower at 0 wounds given +1 twice is stored as 1, then 2.
            // Returns false and changes nothing when the clamp leaves the value as it was.
            if (currentWounds < 0) {
                currentWounds = 0;
            }

            if (followerWounds.ContainsKey(uid)) {
                currentWounds += followerWounds[uid];
            }

            int newWounds;
            if (canBless) {
                newWounds = Mathf.Clamp(currentWounds + numWounds, -1, 2);
            }
            else {
                newWounds = Mathf.Clamp(currentWounds + numWounds, 0, 2);
            }

            if (newWounds == currentWounds) {
                // Couldn't add another wound
                return false;
            }

            if (followerWounds.ContainsKey(uid)) {
                followerWounds[uid] = newWounds;
            }
            else {
                followerWounds.Add(uid, newWounds);
            }

            return true;
        }
        
        private void ApplyConvoyChanges() {
            // Runs at most once per text node: the flag is set before applying and reset only by
            // ResetChangeBools.
            if (data.nodeOutcomesApplied) {
                return;
            }

            // Precede to apply changes
            data.nodeOutcomesApplied = true;

            // Changes are applied in this order: reward cards, plain stat changes, then kills,
            // wounds, heals and blessings.
            for (int i = 0; i < data.rewardCards.Count; i++) {
                ConvoyHolder.Instance.ActivateRewardCard(data.rewardCards[i]);
            }
            for (int i = 0; i < data.statChanges.Count; i++) {
                data.statChanges[i].ResolveChange();
            }
            for (int i = 0; i < data.followersToKill.Count; i++) {
                ConvoyHolder.Instance.ResolveWound(data.followersToKill[i], 2);
            }
            for (int i = 0; i < data.followersToWound.Count; i++) {
                ConvoyHolder.Instance.ResolveWound(data.followersToWound[i], 1);
            }
            for (int i = 0; i < data.followersToHeal.Count; i++) {
                ConvoyHolder.Instance.ResolveWound(data.followersToHeal[i], 0);
            }
            for (int i = 0; i < data.followersToBless.Count; i++) {
                ConvoyHolder.Instance.ResolveWound(data.followersToBless[i], -1);
            }

            // Emptying the caches after applying keeps them from being applied again once the flag
            // is reset.
            ClearCachedChanges();
        }

        /// <summary>
        /// Leaves both flags as they are; only the cached lists are emptied.
        /// </summary>
        private void ClearCachedChanges() {
            data.rewardCards.Clear();
            data.statChanges.Clear();
            data.followersToKill.Clear();
            data.followersToWound.Clear();
            data.followersToHeal.Clear();
            data.followersToBless.Clear();
        }

        private void ResetChangeBools() {
            data.nodeOutcomesApplied = false;
            data.nodeOutcomesBuilt = false;
        }

        private void ProcessEventNode(ConflictNodeData nodeData) {
            // The conflict is built from the current trigger data. The node stays current, so on
            // resume StartEvent sees a ConflictNodeData and follows the outcome.
            ConflictData conflict = nodeData.BuildConflictData(triggerData);

            // Set Music Type.
            conflict.CurrentMusicType = GetFactionMusic(conflict.TriggerData.faction);

            // Resetting the outcome keeps StartEvent from treating an earlier fight's result as
            // this one's.
            data.conflictOutcome = ConflictOutcome.None;
            SendStartConflict(conflict);
        }

        /// <summary>
        /// The lookup uses the stored trigger data's faction. With no entry, PRIMITIVE music is
        /// used.
        /// </summary>
        private Config.MusicType GetFactionMusic(Faction faction) {
            FactionData factionData = factionDatabase.GetFactionData(data.triggerData.faction);
            if (factionData != null) {
                return factionData.combatMusic;
            }
            // Deafult
            return Config.MusicType.PRIMITIVE;
        }

        private void ProcessEventNode(SetFlagNodeData nodeData) {
            // Each type performs one side effect. A location change replaces the pending set
            // rather than merging with it.
            switch (nodeData.changeData) {
            case SetFlagNodeData.Type.SetFlag:
                SetFlagFromNode(nodeData);
                break;
            case SetFlagNodeData.Type.SetFollowerFlag:
                SetFollowerFlagFromNode(nodeData);
                break;
            case SetFlagNodeData.Type.ChangeLocation:
                data.locationChanges = nodeData.GetLocationChangeSet();
                break;
            case SetFlagNodeData.Type.SetTravelEvent:
                SetDelayedTravelEventFromNode(nodeData);
                break;
            case SetFlagNodeData.Type.SetNodeEvent:
                SetDelayedNodeEventFromNode(nodeData);
                break;
            case SetFlagNodeData.Type.UnlockLoadout:
                UnlockLoadoutFromNode(nodeData);
                break;
            case SetFlagNodeData.Type.UnlockConvoy:
                UnlockConvoyFromNode(nodeData);
                break;
            case SetFlagNodeData.Type.UnlockGameMode:
                UnlockGameMode(nodeData);
                break;
            }

            // Fixed connection for this type of node
            if (nodeData.OutGoingNodes.Count > 0) {
                // Set-flag nodes always continue through their first outgoing id. With none, the
                // node becomes null and the event closes.
                currentEventNode = currentEvent.GetNodeDatabyId(nodeData.OutGoingNodes[0]);
            }
            else {
                currentEventNode = null;
            }
            ProcessEventNode(currentEventNode);
        }

        private void SetFlagFromNode(SetFlagNodeData nodeData) {
            SetFlag(nodeData.flagName, nodeData.flagState);
        }

        /// <summary>
        /// Names are trimmed first, and a blank name is ignored. A false state removes the flag and
        /// a true state adds it.
        /// </summary>
        private void SetFlag(string flagName, bool flagState) {
            flagName = flagName.Trim();
            if (flagName.Length == 0) {
                return;
            }

            if (!flagState) {
                ConvoyHolder.Instance.RemoveEventFlag(flagName);
            }
            else {
                ConvoyHolder.Instance.AddEventFlag(flagName);
            }
        }

        /// <summary>
        /// Queries with the second argument true first, and falls back to false only when that
        /// finds nobody.
        /// </summary>
        private void SetFollowerFlagFromNode(SetFlagNodeData nodeData) {
            if (ConvoyHolder.Instance.FollowerCount == 0) {
                return;
            }

            List<Follower> fitsTags = ConvoyHolder.Instance.GetFollowers(nodeData.followerFilters, true);
            if (fitsTags.Count == 0) {
                fitsTags = ConvoyHolder.Instance.GetFollowers(nodeData.followerFilters, false);
            }
            if (fitsTags.Count == 0) {
                return;
            }

            // shuffle list and select followers to flag
            fitsTags.Shuffle();
            // A count of 0 or less flags every match. Example: four matches and numFollowersToSet
            // 2 flag two random followers. Any existing flag on those followers is overwritten.
            int numToSet;
            if (nodeData.numFollowersToSet <= 0) {
                numToSet = fitsTags.Count;
            }
            else {
                numToSet = Mathf.Min(nodeData.numFollowersToSet, fitsTags.Count);
            }
            for (int i = 0; i < numToSet; i++) {
                fitsTags[i].flag = nodeData.flagName;
            }
        }

        /// <summary>
        /// Entries the node reports as not addable are skipped. The node's settings are copied into
        /// a new object before InitTargetTime runs, so the node's own data stays unchanged. The
        /// result waits in data until CloseTravelEvent sends it.
        /// </summary>
        private void SetDelayedTravelEventFromNode(SetFlagNodeData nodeData) {
            if (!nodeData.travelEvent.CanBeAdded()) {
                return;
            }

            DelayedTravelGameEvent travelEvent = new DelayedTravelGameEvent();
            travelEvent.gameEventID = nodeData.travelEvent.gameEventID;
            travelEvent.minTargetDay = nodeData.travelEvent.minTargetDay;
            travelEvent.maxTargetDay = nodeData.travelEvent.maxTargetDay;
            travelEvent.removeIfIllegalAtTriggerDay = nodeData.travelEvent.removeIfIllegalAtTriggerDay;
            travelEvent.InitTargetTime();

            data.delayedTravelEvents.Add(travelEvent);
        }

        private void SetDelayedNodeEventFromNode(SetFlagNodeData nodeData) {
            // Only an id the event factory knows is queued. The node's own object is added, not a
            // copy.
            if (string.IsNullOrEmpty(nodeData.nodeEvent.gameEventID) ||
                !GameEventFactory.Instance.HasEventWithUID(nodeData.nodeEvent.gameEventID)) {

                return;
            }

            data.questNodeEvents.Add(nodeData.nodeEvent);
        }

        private void UnlockLoadoutFromNode(SetFlagNodeData nodeData) {
            GameProgress.UnlockClass(nodeData.loadoutToUnlock);
        }

        private void UnlockConvoyFromNode(SetFlagNodeData nodeData) {
            GameProgress.UnlockConvoy(nodeData.convoyToUnlock);
        }

        private void UnlockGameMode(SetFlagNodeData nodeData){
            // flagName serves as the name of the unlocked mode.
            GameProgress.UnlockMisc(nodeData.flagName);
        }

        private void ProcessEventNode(ChangeFollowerNodeData nodeData) {
            // showPreview starts true and becomes false only when SetTempFollower found no
            // follower. It selects the branch through GetNode.
            bool showPreview = true;

            if (nodeData.nodeAction == ChangeFollowerNodeData.NodeAction.ClearTempFollower) {
                data.SetTempFollower(nodeData.slotToSet, null);
            }
            else {
                // Update Preview
                if (nodeData.nodeAction == ChangeFollowerNodeData.NodeAction.SetTempFollower) {
                    showPreview = SetTempFollowerFromNode(nodeData);
                }

                // Resolve Follower Action
                Follower follower = data.GetTempFollower(nodeData.slotToSet);
                // Actions and flags reach the convoy right away, unlike text-node outcomes, which
                // wait for ApplyConvoyChanges.
                if (follower != null) {
                    if (nodeData.followerAction != ChangeFollowerNodeData.FollowerAction.None) {
                        DoTempFollowerAction(follower, nodeData.followerAction);
                    }
                    if (nodeData.setFollowerFlag) {
                        follower.flag = nodeData.followerFlag;
                    }
                }
            }

            // Change view/preview
            if (nodeData.ChangesFollowers()) {
                view.UpdateFollowerPreview();
            }

            string next = nodeData.GetNode(showPreview);
            currentEventNode = currentEvent.GetNodeDatabyId(next);
            ProcessEventNode(currentEventNode);
        }

        /// <summary>
        /// With no followers at all, the slot is left as it was and false is returned. Otherwise
        /// the slot receives the found follower or null, and the result says whether one was found.
        /// </summary>
        private bool SetTempFollowerFromNode(ChangeFollowerNodeData nodeData) {
            if (ConvoyHolder.Instance.FollowerCount == 0) {
                // Exit out event because there are no followers
                return false;
            }

            Follower follower = GetUnusedFollowerForSlot(nodeData.slotToSet, nodeData.followerFilter);
            data.SetTempFollower(nodeData.slotToSet, follower);

            return follower != null;
        }

        private Follower GetUnusedFollowerForSlot(int slot, FollowerFilter filter) {
            // Followers are tried in shuffled order. With an active filter there are two passes,
            // first with matchAnyWithTag true and then false. Without a filter, one pass takes any
            // follower. Followers held in another temp slot are skipped, but the slot being filled
            // is ignored, so its current holder may be chosen again.
            List<Follower> followers = ConvoyHolder.Instance.GetFollowers((FollowerDefinition)null);

            bool useFilter = filter.HasActiveFilter();
            bool matchAnyWithTag = true;
            int numPasses = useFilter ? 2 : 1;
            int randFollower;

            List<int> randIndices = new List<int>(followers.Count);
            for (int i = 0; i < followers.Count; i++) {
                randIndices.Add(i);
            }
            randIndices.Shuffle();

            while (numPasses > 0) {
                for (int i = 0; i < followers.Count; i++) {
                    randFollower = randIndices[i];

                    if (useFilter && !filter.Matches(followers[randFollower], matchAnyWithTag)) {
                        continue;
                    }
                    if (IsTempFollowerUIDSet(followers[randFollower].uid, slot)) {
                        continue;
                    }

                    return followers[randFollower];
                }

                numPasses--;
                matchAnyWithTag = false;
            }

            // No follower found
            return null;
        }

        /// <summary>
        /// Heal, wound and kill pass -1, +1 and +2 to AddWound, and bless calls BlessFollower. None
        /// does nothing.
        /// </summary>
        private void DoTempFollowerAction(Follower fol, ChangeFollowerNodeData.FollowerAction action) {
            switch (action) {
            case ChangeFollowerNodeData.FollowerAction.Heal:
                ConvoyHolder.Instance.AddWound(fol, -1);
                break;
            case ChangeFollowerNodeData.FollowerAction.Bless:
                ConvoyHolder.Instance.BlessFollower(fol);
                break;
            case ChangeFollowerNodeData.FollowerAction.Wound:
                ConvoyHolder.Instance.AddWound(fol, 1);
                break;
            case ChangeFollowerNodeData.FollowerAction.Kill:
                ConvoyHolder.Instance.AddWound(fol, 2);
                break;
            }
        }

        /// <summary>
        /// The default of -1 matches no slot index, so every slot is checked.
        /// </summary>
        private bool IsTempFollowerUIDSet(int uid, int ignoreSlot = -1) {
            int[] uids = data.GetTempFollowerUIDs();
            for (int i = 0; i < uids.Length; i++) {
                if (ignoreSlot != i && uid == uids[i]) {
                    return true;
                }
            }

            return false;
        }

        private void ProcessEventNode(SkillCheckNodeData nodeData) {
            // The check runs even when the slot has no follower; only the follow-up action needs
            // one. The next branch comes from the result.
            Follower follower = data.GetTempFollower(nodeData.useTempFollower);
            bool result = nodeData.DoCheck(follower, rnd);
            if (follower != null) {
                if (result) {
                    DoTempFollowerAction(follower, nodeData.actionOnWin);
                }
                else {
                    DoTempFollowerAction(follower, nodeData.actionOnLose);
                }

                if (nodeData.ChangesFollowers()) {
                    view.UpdateFollowerPreview();
                }
            }

            string next = nodeData.GetNode(result);
            currentEventNode = currentEvent.GetNodeDatabyId(next);
            ProcessEventNode(currentEventNode);
        }
        #endregion

        #region COMBAT ENCOUNTER
        /// <summary>
        /// Stores the outcome of Conflicts. On a loss, the scripted death event is started.
        /// </summary>
        /// <param name="outcome"></param>
        private void SetConflictOutcome(ConflictOutcome outcome) {
            // Only reward cards and stat changes are cleared here. On a Loss, the active slot
            // switches to the SCRIPTED_KILLED event, which is processed at once from its start
            // node.
            data.conflictOutcome = outcome;
            data.rewardCards.Clear();
            data.statChanges.Clear();
            if (outcome == ConflictOutcome.Loss) {
                currentEvent = GameEventFactory.Instance.GetEventByUID("SCRIPTED_KILLED");
                currentEventNode = currentEvent.StartNode;
                ProcessEventNode(currentEventNode);
                return;
            }
        }

        /// <summary>
        /// Moves to next node based on conflict outcome
        /// </summary>
        /// <param name="outcome"></param>
        private void HandleConflictOutcome(ConflictOutcome outcome) {
            // The outcome argument is not read; GetNextNode(0) branches on data.conflictOutcome.
            // With no next node the outcome screen is shown. Otherwise a click on option 0 is
            // simulated, which on a conflict node skips the cost check.
            if (GetNextNode(0) == null) {
                ShowConflictOutcome();
            }
            else {
                HandleonOptionButtonClicked(0);
            }
        }

        private void ShowConflictOutcome() {
            // A conflict node with overrideFaction supplies its own faction; otherwise the trigger
            // data's faction is used.
            Faction faction = GetFaction(currentEventNode);
            FactionData factionData = factionDatabase.GetFactionData(faction);

            // Note: Just in case event node had convoy effects, we should ignore those & clear cached data
            ClearCachedChanges();

            view.DisplayConflictOutcome(data.conflictOutcome, factionData, data.statChanges);
        }

        private Faction GetFaction(NodeData nodeData) {
            ConflictNodeData conflictData = nodeData as ConflictNodeData;
            if (conflictData != null) {
                return conflictData.overrideFaction ? conflictData.conflictFaction : triggerData.faction;
            }
            else if (triggerData != null) {
                return triggerData.faction;
            }

            return Faction.None;
        }
        #endregion

        #region SAVING
        /// <summary>
        /// Loads into the existing data object, from the backup when asked, and returns whether
        /// loading succeeded.
        /// </summary>
        public bool TriggerLoad(bool loadBackup = false) {
            return SaveManager.Load<EventSaveGame, GameEventControllerData>(data, loadBackup);
        }

        public bool TriggerSave() {
            return SaveManager.Save<EventSaveGame, GameEventControllerData>(data);
        }
        
        public bool TriggerDeleteSave() {
            return SaveManager.Delete<EventSaveGame, GameEventControllerData>();
        }
        #endregion
    }
}
