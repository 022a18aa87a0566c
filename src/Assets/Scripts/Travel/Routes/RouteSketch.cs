/*
 * Working model of a route map while it is being generated, keyed by Voronoi Site. It holds the
 * data for each site, the start and end sites, the core path and the side paths. Each path is an
 * ordered site sequence, and two sites count as connected only when they are neighbours in some
 * path. Except for SetTerrainType, the setters index the dictionary directly and throw
 * KeyNotFoundException for an unknown site. The getters that check for null and unknown sites
 * return −1, None or false.
 */
using System.Collections.Generic;
using UnityEngine;
using csDelaunay;

namespace NowhereProphet.Travel.RouteGeneration
{
    public class RouteSketch
    {
        // individual sites of the map, including some extra data
        public Dictionary<Site, RouteSketchNode> nodes = new Dictionary<Site, RouteSketchNode>();
        // where to start and where to end (required)
        public Site startSite;
        /// <summary>
        /// Paired with startSite; neither is set by this class.
        /// </summary>
        public Site endSite;
        // core path connecting start and end (calculated deterministically)
        public RouteSketchPath corePath;
        // side paths (calculated deterministically as well)
        public List<RouteSketchPath> sidePaths = new List<RouteSketchPath>();

        public RouteSketch() { }

        /// <summary>
        /// Dictionary.Add throws if the site already has a node, so each site can be added only
        /// once.
        /// </summary>
        public void AddNode(Site site, RouteSketchNode node)
        {
            nodes.Add(site, node);
        }

        /// <summary>
        /// Throws KeyNotFoundException for a site that was never added, unlike the checked getters
        /// below.
        /// </summary>
        public RouteSketchNode GetNode(Site site)
        {
            return nodes[site];
        }

        /// <summary>
        /// Silently ignores unknown sites, while the other setters throw for them.
        /// </summary>
        public void SetTerrainType(Site site, TerrainType terrainType)
        {
            if (nodes.ContainsKey(site))
            {
                nodes[site].terrainType = terrainType;
            }
        }

        public void SetSiteType(Site site, RouteNodeType nodeType)
        {
            nodes[site].type = nodeType;
        }

        public void SetFaction(Site site, Faction faction)
        {
            nodes[site].faction = faction;
        }

        public Faction GetFaction(Site site)
        {
            return nodes[site].faction;
        }

        public void SetReachable(Site site, bool state)
        {
            nodes[site].isReachable = state;
        }

        public void SetSecret(Site site, bool state)
        {
            nodes[site].isSecret = state;
        }

        public void SetReward(Site site, bool state)
        {
            nodes[site].isReward = state;
        }

        /// <summary>
        /// −1 for a null or unknown site keeps it apart from a real depth of 0.
        /// </summary>
        public int GetDepth(Site site)
        {
            if (site == null || !nodes.ContainsKey(site)) return -1;
            return nodes[site].depth;
        }

        public RouteNodeType GetSiteType(Site site)
        {
            if (site == null || !nodes.ContainsKey(site)) return RouteNodeType.None;
            return nodes[site].type;
        }

        public bool IsReachable(Site site)
        {
            if (site == null || !nodes.ContainsKey(site)) return false;
            return nodes[site].isReachable;
        }

        public bool IsSecret(Site site)
        {
            if (site == null || !nodes.ContainsKey(site)) return false;
            return nodes[site].isSecret;
        }

        /// <summary>
        /// Reports the node's isReward flag.
        /// </summary>
        public bool IsPositive(Site site)
        {
            if (site == null || !nodes.ContainsKey(site)) return false;
            return nodes[site].isReward;
        }

        /// <summary>
        /// True when the two sites sit side by side in the core path or in any side path, in either
        /// order. corePath and every side path must have non-null site lists, or the scan throws.
        /// </summary>
        public bool IsConnected(Site siteA, Site siteB)
        {
            if (ConnectionExistsInPath(corePath, siteA, siteB)) return true;
            for(int i = 0; i < sidePaths.Count; i++)
            {
                if (ConnectionExistsInPath(sidePaths[i], siteA, siteB)) return true;
            }
            return false;
        }

        /// <summary>
        /// Counts the clipped Voronoi neighbours that share a path segment with this site. For
        /// example, a site with 6 neighbours, two linked by the core path and one by a side path,
        /// returns 3.
        /// </summary>
        public int GetNumConnections(Site site)
        {
            List<Site> neighbours = site.ClippedNeighborSites();
            int num = 0;
            for(int i = 0; i < neighbours.Count; i++)
            {
                if (IsConnected(site, neighbours[i]) || IsConnected(neighbours[i], site)) num++;
            }
            return num;
        }

        /// <summary>
        /// Checks each consecutive pair once in both orders; the j + 1 bound keeps the last index
        /// from being paired past the end.
        /// </summary>
        private bool ConnectionExistsInPath(RouteSketchPath path, Site siteA, Site siteB)
        {
            for (int j = 0; j < path.sites.Count; j++)
            {
                if(j + 1 < path.sites.Count)
                {
                    if (path.sites[j] == siteA && path.sites[j + 1] == siteB) return true;
                    if (path.sites[j] == siteB && path.sites[j + 1] == siteA) return true;
                }
            }
            return false;
        }
    }
}
