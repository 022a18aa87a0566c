/*
 * During Init, loads every GameEvent asset from the configured Resources path into a map keyed by
 * asset name. It then answers lookups by id, surrender events per faction, and random picks by
 * type. Random picks record unique events in the controller data handed to BuildData. BuildData
 * must therefore run before GetRandomGameEvent, and that record is saved with the data.
 */
using System.Collections.Generic;
using NowhereProphet.GameEvents.Data;
using UnityEngine;

namespace NowhereProphet.GameEvents {
    public class GameEventFactory : Factory<GameEventFactory> {
        private Dictionary<string, GameEvent> events = new Dictionary<string, GameEvent>();
        private GameEventControllerData data;

        public GameEventFactory() {
        }

        public override void Init() {
            SetSingleton(this);

            GameEvent[] loadedEvents = Resources.LoadAll<GameEvent>(Config.pathGameEventData);
            for (int i = 0; i < loadedEvents.Length; i++) {
                // Assets with the same name overwrite each other, so the last one loaded stays.
                events[loadedEvents[i].Id] = loadedEvents[i];
            }
        }

        public void BuildData(GameEventControllerData data) {
            this.data = data;
        }

        public bool HasEventWithUID(string uid) {
            return uid != null && events.ContainsKey(uid);
        }

        public GameEvent GetEventByUID(string uid) {
            GameEvent gameEvent;
            if (uid == null || !events.TryGetValue(uid, out gameEvent)) {
                Debug.LogWarning("[GameEventFactory] No GameEvent with UID " + uid + " found.");
                return null;
            }
            return gameEvent;
        }

        public GameEvent GetSurrenderEvent(Faction faction) {
            GameEvent gameEvent;
            // Looks for SCRIPTED_SURRENDER_ plus the upper-case faction name. Failing that, it
            // falls back to the generic SCRIPTED_SURRENDER, which logs a warning if it is missing
            // too.
            if (events.TryGetValue("SCRIPTED_SURRENDER_" + faction.ToString().ToUpper(), out gameEvent)) {
                return gameEvent;
            }
            return GetEventByUID("SCRIPTED_SURRENDER");
        }

        // A random legal event of the given type; the rarity is rolled first, unique events show up once per run.
        public GameEvent GetRandomGameEvent(GameEventType eventType, RouteTriggerData triggerData) {
            List<GameEvent> legalEvents = new List<GameEvent>();
            foreach (GameEvent gameEvent in events.Values) {
                StartNodeData startNode = gameEvent.StartNode;
                if (startNode == null || startNode.EventType != eventType) {
                    continue;
                }
                if (startNode.isUnique && data.usedUniqueEvents.Contains(gameEvent.Id)) {
                    continue;
                }
                if (startNode.IsLegal(triggerData)) {
                    legalEvents.Add(gameEvent);
                }
            }

            if (legalEvents.Count == 0) {
                return null;
            }

            // If no legal event has the rolled rarity, the pick falls back to all legal events, so
            // a result is returned whenever any event is legal.
            Rarity rarity = Config.GetRandomEventRarity();
            List<GameEvent> rarityEvents = legalEvents.FindAll(e => e.StartNode.Rarity == rarity);
            GameEvent result = rarityEvents.Count > 0 ? rarityEvents.GetRandom() : legalEvents.GetRandom();

            // Uniqueness is recorded only for the event actually returned, not for every legal
            // candidate.
            if (result.StartNode.isUnique) {
                data.usedUniqueEvents.Add(result.Id);
            }
            return result;
        }
    }
}
