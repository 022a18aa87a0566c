/*
 * Builds and updates a minimap of a Journey between the startPos and endPos rect transforms. It
 * creates one node view per journey node whose posX is at most 1, and one road view per edge whose
 * two nodes both got a view. Init must run once before UpdateView or any click, because it fills
 * the node and road arrays, indexed by node id and edge index, with null gaps for skipped entries.
 * UpdateView moves the convoy flag, marks seen roads and visited nodes and clears the selection. A
 * road click highlights that road and its target node, then raises onRouteOptionSelected.
 */
using NowhereProphet.AssetPrototypes;
using Nortevik.ScriptableObjectDatabase;
using UnityEngine;

namespace NowhereProphet.Travel.Views
{
    public class TravelMinimapView : MonoBehaviour
    {
         [SerializeField] 
        private RouteOptionRoadView mapRoadPrefab;
        [SerializeField]
        private RouteOptionNodeView mapNodePrefab;

        [SerializeField]
        private Transform nodeParent;
        [SerializeField]
        private Transform roadParent;
        [SerializeField]
        private RectTransform startPos;
        [SerializeField]
        private RectTransform endPos;

        [SerializeField]
        private Transform convoyFlag;

        /// <summary>
        /// Vertical multiplier for each edge's roadPointsY before jitter: a y of 0.2 becomes 10
        /// units.
        /// </summary>
        [SerializeField]
        private float roadScaleY = 50f;

        private RouteOptionRoadView[] mapRoads;
        private RouteOptionNodeView[] mapNodes;
        private string[] locationUIDs;
        /// <summary>
        /// -1 means nothing is selected; UpdateView resets both.
        /// </summary>
        private int selectedRoad = -1;
        private int selectedNode = -1;

        private FactionDatabase factionDB;

        /// <summary>
        /// World-space and anchored extents from startPos to endPos, captured once in Init.
        /// </summary>
        private Vector3 dimensions;
        private Vector2 dimensionsAnchored;

        public System.Action<Journey.Edge, Journey.Node, bool> onRouteOptionSelected;

        private TravelData data;
        private Journey journey;

        public void Init(TravelData data, Journey journey)
        {
            this.data = data;
            this.journey = journey;

            // Seeded from ConvoyHolder, and roads draw from rnd in edge order, so the same seed
            // gives the same road jitter, region sprites and rotations.
            var seed            = ConvoyHolder.Instance.GetRandomSeed();
            var rnd             = new System.Random(seed);

            dimensions          = new Vector3(endPos.position.x - startPos.position.x, endPos.position.y - startPos.position.y);
            dimensionsAnchored  = new Vector2(endPos.anchoredPosition.x - startPos.anchoredPosition.x, endPos.anchoredPosition.y - startPos.anchoredPosition.y);
            factionDB           = DatabaseFactory.Instance.GetForGame<FactionDatabase>(string.Empty);
            
            locationUIDs        = new string[journey.nodes.Length];
            mapNodes            = new RouteOptionNodeView[journey.nodes.Length];
            mapRoads            = new RouteOptionRoadView[journey.edges.Length];

            for (int i = 0; i < journey.nodes.Length; i++)
            {
                locationUIDs[i]     = journey.nodes[i].locationAsset.assetName;
                // A node with posX above 1 gets no view and leaves a null entry, which also drops
                // every edge touching it.
                if(journey.nodes[i].posX <= 1)
                {
                    mapNodes[i]         = BuildNode(i, journey.nodes[i]);
                }
            }

            for (int i = 0; i < journey.edges.Length; i++)
            {
                var edge            = journey.edges[i];
                var startId         = edge.incomingId;
                var targetId        = edge.outgoingId;

                // Edge ids are journey node indices; skipped roads stay null in mapRoads and
                // UpdateView passes over them.
                if(mapNodes[startId] == null || mapNodes[targetId] == null)
                {
                    continue;
                }

                mapRoads[i]         = BuildRoad(i, edge);
                SetRoadDetails(mapRoads[i], edge, rnd);
            }
        }

        private RouteOptionNodeView BuildNode(int startNodeId, Journey.Node node)
        {
            var newNode             = Instantiate(mapNodePrefab);
            newNode.transform.SetParent(nodeParent);
            // SetParent keeps world scale by default, so the local scale is reset after parenting.
            newNode.transform.localScale = Vector3.one;
            newNode.transform.position = GetPositionBetweenTransforms((new Vector2(node.posX, node.posY)));

            return newNode;
        }

        private RouteOptionRoadView BuildRoad(int numRoad, Journey.Edge edge)
        {
            var view                = Instantiate(mapRoadPrefab);
            view.transform.SetParent(roadParent);
            view.transform.localPosition = Vector3.zero;
            view.transform.localScale = Vector3.one;
            view.numRoad             = numRoad;
            view.startNodeNum = edge.incomingId;
            view.targetNodeNum = edge.outgoingId;
            view.onRoadClicked      += HandleOnRoadClicked;

            return view;
        }

        private void SetRoadDetails(RouteOptionRoadView view, Journey.Edge edge, System.Random rnd)
        {
            view.SetRoadEndPoints(mapNodes[edge.incomingId].transform as RectTransform, mapNodes[edge.outgoingId].transform as RectTransform);

            // roadPointsX and roadPointsY are paired by index; x is kept as given while y is
            // scaled by roadScaleY.
            var points = new Vector2[edge.roadPointsX.Length];
            for (int i = 0; i < points.Length; i++)
            {
                points[i] = new Vector2(edge.roadPointsX[i], edge.roadPointsY[i] * roadScaleY);
            }

            view.SetRoadPoints(points, rnd);
            view.SetFaction(GetPositionBetweenTransforms(new Vector2(edge.posFactionX, edge.posFactionY)), factionDB.GetFactionData(edge.routeOption.faction).image);
            // sectorCoords holds the region's x and y in route space, then its width and height as
            // fractions of the map's anchored size.
            view.SetRoadRegion(GetPositionBetweenTransforms(new Vector2(edge.sectorCoords[0], edge.sectorCoords[1])), new Vector2(edge.sectorCoords[2] * dimensionsAnchored.x, edge.sectorCoords[3] * dimensionsAnchored.y), rnd);
        }

        /// <summary>
        /// x scales the full horizontal extent from startPos; y from -1 to 1 maps from startPos's
        /// height to endPos's, with 0 at the middle. Example with dimensions (800, 200): route
        /// (0.5, 0) gives startPos + (400, 100).
        /// </summary>
        protected Vector3 GetPositionBetweenTransforms(Vector2 routePos)
        {
            var posX                = dimensions.x * routePos.x;
            var posY                = dimensions.y * (0.5f + routePos.y * 0.5f);

             return startPos.position + new Vector3(posX, posY);
        }

        public void UpdateView(TravelData data)
        {
            // The flag is hidden when the current milestone has no view, such as a node with posX
            // above 1.
            var currentNode = journey.GetOutgoingMilestone(data.currentRouteId).id;
            if(mapNodes[currentNode] != null)
            {
                convoyFlag.gameObject.SetActive(true);
                convoyFlag.position = mapNodes[currentNode].transform.position;
            }
            else
            {
                convoyFlag.gameObject.SetActive(false);
            }
            
            // Indexed by node id: true when any seen road starts at that node, then passed to
            // SetInfo as the visited flag.
            var locationTypeStates  = new bool[mapNodes.Length];
            for (int i = 0; i < mapRoads.Length; i++)
            {
                if(mapRoads[i] == null)
                {
                    continue;
                }

                var incomingIndex      = journey.edges[i].incomingId;
                var wasSeen            = data.visitedEdges[i];
                var canTravel          = journey.GetOutgoingMilestone(data.currentRouteId).id == incomingIndex;

                mapRoads[i].SetRoadStates(wasSeen, canTravel, journey.edges[i].routeOption.isExplored);

                if(wasSeen)
                {
                    locationTypeStates[incomingIndex] = true;
                }
                mapRoads[i].SetSelected(false);
            }

            for (int i = 0; i < mapNodes.Length; i++)
            {
                if(mapNodes[i] == null)
                {
                    continue;
                }

                // The node's location type selects between the stronghold palette and the positive
                // palette.
                mapNodes[i].SetInfo(locationTypeStates[i], journey.nodes[i].locationAsset.Asset.locationType);
            }

            selectedRoad = -1;
            selectedNode = -1;
        }

        /// <summary>
        /// Every built road has views at both ends, because Init builds a road only when both node
        /// views exist, so indexing mapNodes by the outgoing id is safe here.
        /// </summary>
        private void HandleOnRoadClicked(int edgeId, int incomingNodeId, int outgoignNodeId)
        {
            var curNode             = journey.GetOutgoingMilestone(data.currentRouteId);

            var selectedEdge        = journey.edges[edgeId];
            var targetNote          = journey.GetOutgoingMilestone(selectedEdge);

            // True when the clicked road starts at the convoy's current milestone.
            var isRoadOutgoing      = incomingNodeId == curNode.id;

            // Previous highlights are cleared before the new ones are applied; right after
            // UpdateView both indices are -1, so nothing is cleared.
            if(selectedRoad >= 0)
            {
                mapRoads[selectedRoad].SetSelected(false);
            }

            if(selectedNode >= 0)
            {
                mapNodes[selectedNode].SetSelected(false);
            }
    
            selectedRoad            = edgeId;
            selectedNode            = outgoignNodeId;

            mapRoads[selectedRoad].SetSelected(true);
            mapNodes[selectedNode].SetSelected(true);

            if(onRouteOptionSelected != null)
            {
                onRouteOptionSelected.Invoke(selectedEdge, targetNote, isRoadOutgoing);
            }
        }
    }
}
