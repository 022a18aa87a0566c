/*
 * An event asset that stores its graph as one list per node type, with the asset name serving as
 * the event's id. Node lookups by id go through a dictionary that is built from all eleven lists
 * on the first query. That map is kept afterwards and is not rebuilt when the lists change. The
 * first start node is the event's entry point.
 */
using System.Collections.Generic;
using NowhereProphet.GameEvents.Data;
using UnityEngine;

namespace NowhereProphet.GameEvents {
    public class GameEvent : ScriptableObject {
        public List<StartNodeData> startNodes = new List<StartNodeData>();
        public List<TextNodeData> textNodes = new List<TextNodeData>();
        public List<RandomNodeData> randomNodes = new List<RandomNodeData>();
        public List<SkillCheckNodeData> skillCheckNodes = new List<SkillCheckNodeData>();
        public List<ConditionNodeData> conditionNodes = new List<ConditionNodeData>();
        public List<SetFlagNodeData> setFlagNodes = new List<SetFlagNodeData>();
        public List<ChangeFollowerNodeData> changeFollowerNodes = new List<ChangeFollowerNodeData>();
        public List<ConflictNodeData> conflictNodes = new List<ConflictNodeData>();
        public List<ConflictEndNodeData> conflictEndNodes = new List<ConflictEndNodeData>();
        public List<TriggerEventNodeData> triggerEventNodes = new List<TriggerEventNodeData>();
        public List<GameEndNodeData> gameEndNodes = new List<GameEndNodeData>();

        private Dictionary<string, NodeData> nodesById;

        public string Id {
            get { return name; }
        }

        public StartNodeData StartNode {
            // Null when the event has no start node; extra start nodes are not used by this
            // property.
            get { return startNodes.Count > 0 ? startNodes[0] : null; }
        }

        public NodeData GetNodeDatabyId(string id) {
            // Returns null for a null or empty id and for an id that matches no node.
            if (string.IsNullOrEmpty(id)) {
                return null;
            }
            if (nodesById == null) {
                BuildNodeMap();
            }

            NodeData node;
            nodesById.TryGetValue(id, out node);
            return node;
        }

        private void BuildNodeMap() {
            nodesById = new Dictionary<string, NodeData>();
            AddNodes(startNodes);
            AddNodes(textNodes);
            AddNodes(randomNodes);
            AddNodes(skillCheckNodes);
            AddNodes(conditionNodes);
            AddNodes(setFlagNodes);
            AddNodes(changeFollowerNodes);
            AddNodes(conflictNodes);
            AddNodes(conflictEndNodes);
            AddNodes(triggerEventNodes);
            AddNodes(gameEndNodes);
        }

        private void AddNodes<T>(List<T> nodes) where T : NodeData {
            for (int i = 0; i < nodes.Count; i++) {
                // Entries are assigned by key, so for a duplicate id the node added last wins,
                // following the list order in BuildNodeMap.
                nodesById[nodes[i].Id] = nodes[i];
            }
        }
    }
}
