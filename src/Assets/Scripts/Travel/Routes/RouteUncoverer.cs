/*
 * Reveals roads and nodes around a source node, up to a given number of hops. UncoverNodes starts
 * a depth-first walk at generation 1 with a fresh visited list. Each visited node marks the roads
 * and nodes of its connections as known, then recurses into its neighbours while the generation is
 * below maxGenerations. The visited list exists only for the length of one call.
 */
using System.Collections.Generic;
using UnityEngine;

namespace NowhereProphet.Travel
{
    public class RouteUncoverer
    {
        /// <summary>
        /// Visited nodes for the current walk; it stops cycles from repeating and is non-null only
        /// while UncoverNodes runs.
        /// </summary>
        private List<RouteNode> checkedNodes;

        public RouteUncoverer() { }

        /// <summary>
        /// The source's direct neighbours are always revealed, so maxGenerations of 0 and 1 behave
        /// the same, and 2 also reveals the neighbours' neighbours.
        /// </summary>
        public void UncoverNodes(RouteNode sourceNode, int maxGenerations)
        {
            if (sourceNode == null) return;
            checkedNodes = new List<RouteNode>();
            DoUncover(sourceNode, 1, maxGenerations);
            checkedNodes = null;
        }

        private void DoUncover(RouteNode sourceNode, int generation, int maxGenerations)
        {
            // The visited list is shared across branches, so each node is expanded only once, at
            // the generation where the depth-first walk first reaches it.
            if (sourceNode == null || checkedNodes.Contains(sourceNode)) return;
            // A secret node that is not yet known reveals nothing and is not marked visited.
            if (sourceNode.isSecret && sourceNode.isKnown == false) return;
            checkedNodes.Add(sourceNode);
            // Locked roads can be revealed only from a secret (already known) node, and only when
            // it is the starting node.
            bool showLocked = sourceNode.isSecret && generation == 1;
            
            // show all neighbours
            for (int i = 0; i < sourceNode.connections.Count; i++)
            {
                UncoverNodeConnection(sourceNode.connections[i], showLocked);
            }

            // The recursion visits every connection, including secret unknown nodes; DoUncover
            // then stops at those itself.
            if(generation < maxGenerations)
            // walk recursively till maxGen is exceeded
            for (int i = 0; i < sourceNode.connections.Count; i++)
            {
                DoUncover(sourceNode.connections[i].targetNode, generation + 1, maxGenerations);
            }
        }

        private void UncoverNodeConnection(RouteNodeConnection connection, bool showLocked)
        {
            if (connection == null || connection.targetRoad == null || connection.targetNode == null) return;
            // Without showLocked, a locked road leading to an unknown node stays hidden. A locked
            // road leading to an already known node is revealed and unlocked.
            if (!showLocked && connection.targetRoad.isLocked && !connection.targetNode.isKnown) return;
            if(!connection.targetRoad.isKnown)
            {
                connection.targetRoad.isKnown = true;
                // Uncovering a road always clears its lock, so a later walk will not hold it back.
                connection.targetRoad.isLocked = false;
                if (connection.targetRoad.view != null) connection.targetRoad.view.UncoverRoad();
            }
            if(!connection.targetNode.isKnown)
            {
                connection.targetNode.isKnown = true;
                if (connection.targetNode.view != null) connection.targetNode.view.UncoverNode();
            }
        }
    }
}
