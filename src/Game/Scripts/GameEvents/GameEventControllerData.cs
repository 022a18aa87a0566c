/*
 * Saved state of the event in progress: the current event and node, the conflict event and node,
 * the current text page, and the outcomes collected for the node. Events, nodes and temp followers
 * are saved as ids and resolved back to objects on first access after a load. The resolved objects
 * are cached in fields the JSON writer skips. Setting an object property writes both the cache and
 * its id, which keeps the two in step.
 */
using System.Collections.Generic;
using JsonFx.Json;
using NowhereProphet.Conflict;
using NowhereProphet.Convoy;
using NowhereProphet.GameEvents.Data;
using NowhereProphet.Travel;

namespace NowhereProphet.GameEvents {
    public class GameEventControllerData {
        const int numTempFollowers = 3;

        public GameEventContext context;

        public string currentEventID;
        public string currentEventNodeID;
        public string currentConflictEventID;
        public string currentConflictEventNodeID;
        /// <summary>
        /// Index into the current text node's DescriptionTexts, as read by GameEventTextBuilder.
        /// </summary>
        public int currentTextIndex;

        public RouteTriggerData triggerData;
        public ConflictOutcome conflictOutcome;

        public bool nodeOutcomesBuilt;
        public bool nodeOutcomesApplied;
        public List<RewardCard> rewardCards = new List<RewardCard>();
        public List<ConvoyStatChange> statChanges = new List<ConvoyStatChange>();
        public List<int> followersToKill = new List<int>();
        public List<int> followersToWound = new List<int>();
        public List<int> followersToHeal = new List<int>();
        public List<int> followersToBless = new List<int>();

        public LocationChangeSet locationChanges = new LocationChangeSet();
        public List<DelayedTravelGameEvent> delayedTravelEvents = new List<DelayedTravelGameEvent>();
        public List<QuestNodeGameEvent> questNodeEvents = new List<QuestNodeGameEvent>();
        public List<string> usedUniqueEvents = new List<string>();

        /// <summary>
        /// One UID per temp follower slot; -1 marks an empty slot. Its length matches
        /// numTempFollowers.
        /// </summary>
        public int[] tempFollowerUIDs = new int[] { -1, -1, -1 };

        /// <summary>
        /// Not saved, so each load starts with a newly seeded generator.
        /// </summary>
        [JsonIgnore] public System.Random rnd = new System.Random();

        [JsonIgnore] private Follower[] tempFollowers;
        [JsonIgnore] private GameEvent _currentEvent;
        [JsonIgnore] private NodeData _currentEventNode;
        [JsonIgnore] private GameEvent _currentConflictEvent;
        [JsonIgnore] private NodeData _currentConflictEventNode;

        [JsonIgnore]
        public GameEvent currentEvent {
            // Resolves the saved id through the factory on first read. While the lookup keeps
            // returning null, it is retried on every read.
            get {
                if (_currentEvent == null && !string.IsNullOrEmpty(currentEventID)) {
                    _currentEvent = Factory<GameEventFactory>.Instance.GetEventByUID(currentEventID);
                }
                return _currentEvent;
            }
            set {
                _currentEvent = value;
                currentEventID = value != null ? value.Id : null;
            }
        }

        [JsonIgnore]
        public NodeData currentEventNode {
            get {
                // The node is resolved inside whichever event currentEvent yields, so that event
                // is resolved first.
                if (_currentEventNode == null && !string.IsNullOrEmpty(currentEventNodeID) && currentEvent != null) {
                    _currentEventNode = currentEvent.GetNodeDatabyId(currentEventNodeID);
                }
                return _currentEventNode;
            }
            set {
                _currentEventNode = value;
                currentEventNodeID = value != null ? value.Id : null;
            }
        }

        [JsonIgnore]
        public GameEvent currentConflictEvent {
            get {
                if (_currentConflictEvent == null && !string.IsNullOrEmpty(currentConflictEventID)) {
                    _currentConflictEvent = Factory<GameEventFactory>.Instance.GetEventByUID(currentConflictEventID);
                }
                return _currentConflictEvent;
            }
            set {
                _currentConflictEvent = value;
                currentConflictEventID = value != null ? value.Id : null;
            }
        }

        [JsonIgnore]
        public NodeData currentConflictEventNode {
            get {
                if (_currentConflictEventNode == null && !string.IsNullOrEmpty(currentConflictEventNodeID) && currentConflictEvent != null) {
                    _currentConflictEventNode = currentConflictEvent.GetNodeDatabyId(currentConflictEventNodeID);
                }
                return _currentConflictEventNode;
            }
            set {
                _currentConflictEventNode = value;
                currentConflictEventNodeID = value != null ? value.Id : null;
            }
        }

        public bool HasSavedNodeOutcomes() {
            // True when any reward, stat-change or follower list has entries; locationChanges and
            // the travel, quest and unique-event lists are not counted.
            return rewardCards.Count > 0 ||
                statChanges.Count > 0 ||
                followersToKill.Count > 0 ||
                followersToWound.Count > 0 ||
                followersToHeal.Count > 0 ||
                followersToBless.Count > 0;
        }

        public int[] GetTempFollowerUIDs() {
            return tempFollowerUIDs;
        }

        public Follower[] GetTempFollowers() {
            // Fills each slot through GetTempFollower and returns the shared cache array itself,
            // with null in empty slots.
            for (int i = 0; i < numTempFollowers; i++) {
                GetTempFollower(i);
            }
            return tempFollowers;
        }

        public Follower GetTempFollower(int slot) {
            if (tempFollowers == null) {
                tempFollowers = new Follower[numTempFollowers];
            }
            if (slot < 0 || slot >= numTempFollowers || tempFollowerUIDs[slot] == -1) {
                return null;
            }
            // The cached follower is fetched again when its uid differs from the saved one, so a
            // changed UID in a slot is picked up on the next read.
            if (tempFollowers[slot] == null || tempFollowers[slot].uid != tempFollowerUIDs[slot]) {
                tempFollowers[slot] = ConvoyHolder.Instance.GetFollowerByUID(tempFollowerUIDs[slot], true);
            }
            return tempFollowers[slot];
        }

        public void SetTempFollower(int slot, Follower follower) {
            if (tempFollowers == null) {
                tempFollowers = new Follower[numTempFollowers];
            }
            // Out-of-range slots are ignored. A null follower empties the slot and stores -1.
            if (slot < 0 || slot >= numTempFollowers) {
                return;
            }
            tempFollowers[slot] = follower;
            tempFollowerUIDs[slot] = follower != null ? follower.uid : -1;
        }
    }
}
