/*
 * Draws a Route on a resizable map image, using pools of node, road and region views built from
 * prefabs, and places a convoy marker along it. Init must run first to record the map's aspect
 * ratio and the start and target milestones' positions as fractions of the image size. ShowRoute
 * then resizes the map, puts the milestones back at those fractions, and reuses or builds a view
 * for each route element, hiding surplus views. Nodes are laid out before roads because each road
 * attaches to the views that ShowNode stores on its end nodes. Node clicks are re-raised through
 * onRouteNodeClicked.
 */
using System;
using System.Collections.Generic;
using NowhereProphet.Convoy;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace NowhereProphet.Travel.Views
{
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    // This class has to be setup to a specific map layout,
    // with prefabs for building roads & nodes
    public class RoadMapView : UIBehaviour
    {
        /// <summary>
        /// If the scaled map would be shorter than this height, both dimensions are enlarged
        /// proportionally.
        /// </summary>
        private const float minMapSizeY = 1600;

        /// <summary>
        /// Assigned by ShowRoute. GetCurrentPos and GetPositionBetweenTransforms read it, so they
        /// need a route to have been shown first.
        /// </summary>
        private Route route;

        [SerializeField] private RectTransform mapSize;
        [SerializeField] private Image mapImage;
        [SerializeField] private RectTransform startMilestone;
        [SerializeField] private RectTransform targetMilestone;
        [SerializeField] private RectTransform roadParent;
        [SerializeField] private RectTransform nodeParent;
        [SerializeField] private RectTransform regionParent;
        
        // Prefabs
        [SerializeField] private RouteRoadView mapRoadPrefab;
        [SerializeField] private RouteNodeView mapNodePrefab;
        [SerializeField] private RouteRegionView mapRegionPrefab;
        
        [SerializeField] private Transform convoyIndicator;

        /// <summary>
        /// Pools are never shrunk or destroyed. They grow to the largest route shown, and extra
        /// entries are hidden.
        /// </summary>
        private List<RouteRoadView> mapRoads = new List<RouteRoadView>();
        private List<RouteNodeView> mapNodes = new List<RouteNodeView>();
        private List<RouteRegionView> mapRegions = new List<RouteRegionView>();

        /// <summary>
        /// Height divided by width of the map image, captured in Init before any resizing.
        /// </summary>
        private float mapSizeRatio;
        /// <summary>
        /// Fractions of the image size; for example, an anchored x of 200 on a 1000-wide image is
        /// stored as 0.2.
        /// </summary>
        private Vector2 startPosRelative;
        private Vector2 targetPosRelative;

        /// <summary>
        /// Keeps UpdateConvoyPos from reading route before ShowRoute has run.
        /// </summary>
        private bool routeDrawn;

        [Header("Debug")]
        [SerializeField] private bool m_showDebug = true;           // Toggle debug in scene (runtime)
        /// <summary>
        /// Always false, so node and road views are built with debug display off.
        /// </summary>
        private bool ShowDebug { get { return false; } }
        public event Action<RouteNode> onRouteNodeClicked;

        //---------
        // BASE
        //---------

        public void Init()
        {
            // Must be called while the image still has its authored size, since all later scaling
            // is based on these ratios.
            mapSizeRatio = mapImage.rectTransform.rect.height / mapImage.rectTransform.rect.width;
            startPosRelative = new Vector2(startMilestone.anchoredPosition.x / mapImage.rectTransform.rect.width,
                startMilestone.anchoredPosition.y / mapImage.rectTransform.rect.height);
            targetPosRelative = new Vector2(targetMilestone.anchoredPosition.x / mapImage.rectTransform.rect.width,
                targetMilestone.anchoredPosition.y / mapImage.rectTransform.rect.height);
        }

        public void UpdateConvoyPos()
        {
            if (!gameObject.activeInHierarchy || !routeDrawn)
                return;

            convoyIndicator.position = GetCurrentPos();
        }

        public Vector3 GetCurrentPos()
        {
            // A current road takes priority over a current node. With neither, the marker goes to
            // the world origin.
            if (route.CurrentRoad != null)
            {
                // road.view is assigned in ShowRoad, and node.view in ShowNode.
                return route.CurrentRoad.view.GetConvoyPosition();
            }
            else if (route.CurrentNode != null)
            {
                return route.CurrentNode.view.transform.position;
            }

            return Vector3.zero;
        }


        public void ShowRoute(Route route)
        {
            this.route = route;

            // Set map prefab and scale
            SetMapScale(route.JourneyData.Asset.mapSize);

            // Falls back to no override sprite when the journey data or its asset is missing.
            SetMapSprite(route);

            RouteNodeView nodeView;
            // Runs to the larger of the pool size and the route's count. For example, 5 pooled
            // views with 8 nodes reuses 5 and builds 3; 8 pooled views with 5 nodes shows 5 and
            // hides 3.
            for (int i = 0; i < Mathf.Max(mapNodes.Count, route.routeNodes.Count); i++)
            {
                if (i < mapNodes.Count)
                {
                    nodeView = mapNodes[i];
                }
                else
                {
                    nodeView = BuildNode(ShowDebug);
                }

                if (i < route.routeNodes.Count)
                {
                    ShowNode(route.routeNodes[i], nodeView);
                }
                else
                {
                    HideNode(nodeView);
                }
            }

            RouteRoadView roadView;
            RouteNode startNode;
            RouteNode endNode;
            // Same pooling as nodes. Endpoints are resolved by UID and rely on the node views set
            // above.
            for (int i = 0; i < Mathf.Max(mapRoads.Count, route.routeRoads.Count); i++)
            {
                if (i < mapRoads.Count)
                {
                    roadView = mapRoads[i];
                }
                else
                {
                    roadView = BuildRoad(ShowDebug);
                }

                if (i < route.routeRoads.Count)
                {
                    startNode = route.GetNodeByUID(route.routeRoads[i].startNodeUID);
                    endNode = route.GetNodeByUID(route.routeRoads[i].endNodeUID);
                    ShowRoad(route.routeRoads[i], startNode, endNode, roadView);
                }
                else
                {
                    HideRoad(roadView);
                }
            }

            RouteRegionView regionView;
            // Same pooling again; region views take no debug flag.
            for (int i = 0; i < Mathf.Max(mapRegions.Count, route.routeRegions.Count); i++)
            {
                if (i < mapRegions.Count)
                {
                    regionView = mapRegions[i];
                }
                else
                {
                    regionView = BuildRegion();
                }

                if (i < route.routeRegions.Count)
                {
                    ShowRegion(route.routeRegions[i], regionView);
                }
                else
                {
                    HideRegion(regionView);
                }
            }

            routeDrawn = true;
        }

        private void SetMapScale(float sizeX)
        {
            // For example, a sizeX of 1000 with a ratio of 1.2 gives 1200, which is below 1600.
            // The upscale of about 1.333 makes the map about 1333 by 1600, keeping the aspect
            // ratio.
            float sizeY = sizeX * mapSizeRatio;

            if (sizeY < minMapSizeY)
            {
                float upscale = minMapSizeY / sizeY;
                sizeY *= upscale;
                sizeX *= upscale;
            }

            // Only logs canvas heights; nothing here changes the layout.
            if (mapImage.canvas != null)
            {
                float pixelHeight = mapImage.canvas.pixelRect.height;
                float screenHeight = (((Component)mapImage.canvas).transform as RectTransform).rect.height;

                Debug.Log("CanvasHeight " + pixelHeight + " / " + screenHeight);
            }

            mapSize.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, sizeX);
            mapSize.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, sizeY);
            
            // Puts the milestones back at the same spot on the resized image. Node placement
            // depends on their world positions, so this must come before the nodes are laid out.
            startMilestone.anchoredPosition = new Vector2(startPosRelative.x * sizeX, startPosRelative.y * sizeY);
            targetMilestone.anchoredPosition = new Vector2(targetPosRelative.x * sizeX, targetPosRelative.y * sizeY);
            
        }
        
        private void SetMapSprite(Route route)
        {
            if (route.JourneyData != null && route.JourneyData.Asset != null)
            {
                mapImage.overrideSprite = route.JourneyData.Asset.mapImage;
            }
            else
            {
                mapImage.overrideSprite = null;
            }
        }

        //---------
        // NODE
        //---------


        private RouteNodeView BuildNode(bool showDebug)
        {
            RouteNodeView view = Instantiate(mapNodePrefab);
            view.transform.SetParent(nodeParent);
            // Reset because SetParent keeps the world transform by default, which can leave a
            // parent-compensating local scale.
            view.transform.localScale = Vector3.one;
            view.showDebug = showDebug;
            // Subscribed once at build time; pooled views keep this subscription across routes.
            view.onNodeViewClicked += HandleOnNodeClicked;

            mapNodes.Add(view);

            return view;
        }

        public void UpdateAllNodePos ()
        {
            for (int i = 0; i < Mathf.Max(mapNodes.Count); i++)
            {
                // Stops at the first view with no node. ShowRoute fills the pool in index order,
                // so every shown view comes before every hidden one.
                if (i >= mapNodes.Count || mapNodes[i].LinkedObject == null)
                    return;
                mapNodes[i].transform.position = GetPositionBetweenTransforms(mapNodes[i].LinkedObject.GetPosition());
            }
        }

        private void ShowNode(RouteNode node, RouteNodeView view)
        {
            // The node's route coordinates are turned into a world position along the milestone
            // axis.
            view.transform.position = GetPositionBetweenTransforms(node.GetPosition());
            view.SetLinkedObject(node);
            // Back-reference used by GetCurrentPos and by ShowRoad to find road endpoints.
            node.view = view;
        }

        private void HideNode(RouteNodeView view)
        {
            view.gameObject.SetActive(false);
            view.SetLinkedObject(null);
        }

        //---------
        // ROAD
        //---------

        private RouteRoadView BuildRoad(bool showDebug)
        {
            RouteRoadView view = Instantiate(mapRoadPrefab);
            view.transform.SetParent(roadParent);
            view.transform.localScale = Vector3.one;
            view.showDebug = showDebug;

            mapRoads.Add(view);

            return view;
        }

        private void ShowRoad(RouteRoad road, RouteNode startNode, RouteNode endNode, RouteRoadView view)
        {
            // Properly position the connectors
            view.transform.localPosition = Vector3.zero;
            
            // The road view's endpoints are bound to its nodes' RectTransforms, so the nodes must
            // already be laid out.
            view.SetRouteRoad(road);

            view.SetRoadEndPoints(startNode.view.transform as RectTransform, endNode.view.transform as RectTransform);
            // Read by GetCurrentPos to place the convoy marker while it is on a road.
            road.view = view;
        }

        private void HideRoad(RouteRoadView view)
        {
            view.gameObject.SetActive(false);
            view.SetRouteRoad(null);
        }

        //---------
        // REGION
        //---------

        private RouteRegionView BuildRegion()
        {
            RouteRegionView view = Instantiate(mapRegionPrefab);
            view.transform.SetParent(regionParent);
            view.transform.localScale = Vector3.one;

            mapRegions.Add(view);

            return view;
        }

        private void ShowRegion(RouteRegion region, RouteRegionView view)
        {
            view.gameObject.SetActive(true);

            // Properly position the connectors
            view.transform.position = Vector3.zero;

            // Given the milestones' world positions and the route length, so regions line up with
            // the same axis used for nodes.
            view.SetTransforms(startMilestone.transform.position, targetMilestone.transform.position, route.length);
            view.SetRegion(region);
        }

        private void HideRegion(RouteRegionView view)
        {
            view.gameObject.SetActive(false);
            view.SetRegion(null);
        }


        //---------
        // HANDLERS
        //---------

        private void HandleOnNodeClicked(RouteNode node)
        {
            if (onRouteNodeClicked != null)
            {
                onRouteNodeClicked(node);
            }
        }

        //--------
        // HELPER
        //--------

        protected Vector3 GetPositionBetweenTransforms(Vector2 routePos)
        {
            // Route x runs along the start-to-target line and route y along its 90-degree
            // counterclockwise perpendicular, both in units of route.length. For example, start
            // (0,0), target (0,1000), length 100 and routePos (50,10) give (0,500) plus (-100,0),
            // which is (-100,500).
            Vector3 startToEnd = targetMilestone.transform.position - startMilestone.transform.position;
            float relativeLength = 1f / route.length;

            Vector3 verPosModifier = (startToEnd * routePos.x) * relativeLength;
            Vector3 horPosModifier = new Vector3(-startToEnd.y, startToEnd.x, 0) * routePos.y * relativeLength;

            Vector3 position = startMilestone.transform.position + verPosModifier + horPosModifier;

            return position;
        }
    }

}
