/*
 * Builds a route sketch over the sites of a Voronoi diagram. Every site gets a node and a random
 * noise value. A start site near the left edge and an end site near the right edge are picked, and
 * a cheapest-cost search links them as the core path of generation 0. Forks of generations 1 to 3
 * then branch off paths of the previous generation, and short cross links join neighbouring paths
 * of different generations. The pathGeneration map, filled by MarkPath, records which sites are
 * taken and at which generation, and every later step reads it. SetData must run before
 * GeneratePath, which resets all per-run state and returns null when a run fails.
 */
using System.Collections.Generic;
using csDelaunay;
using UnityEngine;

namespace NowhereProphet.Travel.RouteGeneration
{
    public class RouteGeneratorPaths
    {
        private System.Random rnd;

        private Voronoi voronoi;
        private RouteMapConfig config;

        private RouteSketch sketch;
        private List<Site> sites;
        /// <summary>
        /// Per-site noise in [0, roadNoise / 2), added to step costs; its keys are also the set of
        /// sites that the search and the forks may use.
        /// </summary>
        private Dictionary<Site, float> siteNoise;
        /// <summary>
        /// Generation of the path that first claimed each site; a site with no entry is still free.
        /// </summary>
        private Dictionary<Site, int> pathGeneration;

        /// <summary>
        /// Multipliers applied in GetStepCost to leftward steps and to steps steeper than
        /// config.connectionSteepness.
        /// </summary>
        const float backwardsCost = 3f;
        const float steepCost = 2f;
        const float secretChance = 0.5f;
        const int numForkAttempts = 10;

        public RouteGeneratorPaths(System.Random rnd)
        {
            this.rnd = rnd;
        }

        public void SetData(Voronoi voronoi, List<RouteSketchRegion> regions, RouteMapConfig config)
        {
            this.voronoi = voronoi;
            this.config = config;
        }

        public RouteSketch GeneratePath()
        {
            // Each call starts from fresh state, so the same instance can generate again after a
            // failed run.
            sketch = new RouteSketch();
            sites = new List<Site>();
            siteNoise = new Dictionary<Site, float>();
            pathGeneration = new Dictionary<Site, int>();

            List<Vector2f> coords = voronoi.SiteCoords();
            for (int i = 0; i < coords.Count; i++)
            {
                Site site = voronoi.SitesIndexedByLocation[coords[i]];
                // A site already taken from an earlier coordinate is skipped, so each site gets
                // one node and one noise value.
                if (sites.Contains(site))
                    continue;
                sites.Add(site);
                siteNoise.Add(site, (float)rnd.NextDouble() * config.roadNoise * 0.5f);
                // Nodes start with depth -1 and not reachable; only MarkPath changes that, and
                // only for sites on a path.
                sketch.AddNode(site, new RouteSketchNode(-1, false, config.basicTerrain));
            }

            sketch.startSite = GetMilestoneSite(voronoi.PlotBounds.x, config.startNodeYPos, config.startNodeYNoise);
            sketch.endSite = GetMilestoneSite(voronoi.PlotBounds.x + voronoi.PlotBounds.width, config.endNodeYPos, config.endNodeYNoise);
            // When both targets share the same nearest site, there is no route to build and the
            // run fails with null.
            if (sketch.startSite == sketch.endSite)
                return null;

            List<Site> core = FindCorePath(sketch.startSite, sketch.endSite);
            if (core == null)
                return null;

            sketch.corePath = new RouteSketchPath(0);
            sketch.corePath.sites = core;
            MarkPath(sketch.corePath, 0);

            // siteDepth is clamped to 1..3, so forks come in at most three generations, and a
            // depth of 0 or less still yields generation 1.
            int maxGeneration = Mathf.Clamp(config.siteDepth, 1, 3);
            for (int gen = 1; gen <= maxGeneration; gen++)
            {
                int numForks = GetNumForks(gen);
                for (int i = 0; i < numForks; i++)
                    AddFork(gen, GetForkLength(gen));
            }

            // Cross links are added before the check below, so they count toward numMinSidePaths.
            AddCrossConnections(config.numCrossConnections);

            if (sketch.sidePaths.Count < config.numMinSidePaths)
                return null;

            return sketch;
        }

        // The site closest to the given x and a y given as a fraction of the half height, with some noise.
        private Site GetMilestoneSite(float x, float yPos, float yNoise)
        {
            Rectf bounds = voronoi.PlotBounds;
            float halfHeight = bounds.height * 0.5f;
            float centerY = bounds.y + halfHeight;
            // Example: yPos 0.5, yNoise 0.2 and a roll of 0.75 give 0.5 + 0.5 × 0.2 = 0.6, so the
            // target sits at centerY + 0.6 × halfHeight; the clamp keeps it inside the bounds.
            float yFactor = Mathf.Clamp(yPos + ((float)rnd.NextDouble() * 2f - 1f) * yNoise, -1f, 1f);
            Vector2 target = new Vector2(x, centerY + yFactor * halfHeight);

            Site best = null;
            float bestDist = float.MaxValue;
            for (int i = 0; i < sites.Count; i++)
            {
                float dist = Vector2.Distance(target, new Vector2(sites[i].x, sites[i].y));
                // Sites without clipped neighbours can't be left or reached, so they are never
                // picked; if no site qualifies, null is returned.
                if (dist < bestDist && sites[i].ClippedNeighborSites().Count > 0)
                {
                    bestDist = dist;
                    best = sites[i];
                }
            }
            return best;
        }

        // Cheapest way from start to end over the Voronoi neighbours; going backwards or steeply costs more.
        private List<Site> FindCorePath(Site start, Site end)
        {
            // Dijkstra's search: cost holds the best known cost per site, source the predecessor
            // on that route, and closed the settled sites.
            Dictionary<Site, float> cost = new Dictionary<Site, float>();
            Dictionary<Site, Site> source = new Dictionary<Site, Site>();
            List<Site> open = new List<Site>();
            HashSet<Site> closed = new HashSet<Site>();

            cost.Add(start, 0);
            open.Add(start);

            while (open.Count > 0)
            {
                // The cheapest open site is found by a linear scan, so each pick costs time in
                // proportion to the size of the open list.
                Site current = open[0];
                for (int i = 1; i < open.Count; i++)
                {
                    if (cost[open[i]] < cost[current])
                        current = open[i];
                }
                open.Remove(current);
                closed.Add(current);

                // Once end is settled its cost can no longer drop, so the search stops.
                if (current == end)
                    break;

                List<Site> neighbours = current.ClippedNeighborSites();
                for (int i = 0; i < neighbours.Count; i++)
                {
                    Site next = neighbours[i];
                    // Neighbours without a siteNoise entry are not in this run's site list and are
                    // ignored.
                    if (closed.Contains(next) || !siteNoise.ContainsKey(next))
                        continue;

                    float newCost = cost[current] + GetStepCost(current, next);
                    float oldCost;
                    // A first sighting opens the site; a later sighting replaces cost and
                    // predecessor only when it is strictly cheaper.
                    if (!cost.TryGetValue(next, out oldCost))
                    {
                        open.Add(next);
                    }
                    else if (newCost >= oldCost)
                    {
                        continue;
                    }
                    cost[next] = newCost;
                    source[next] = current;
                }
            }

            // end has no predecessor when it can't be reached from start.
            if (!source.ContainsKey(end))
                return null;

            List<Site> path = new List<Site>();
            // Predecessors are followed from end back to start, and the list is then reversed so
            // it runs from start to end.
            Site step = end;
            path.Add(step);
            while (step != start)
            {
                step = source[step];
                path.Add(step);
            }
            path.Reverse();
            return path;
        }

        private float GetStepCost(Site from, Site to)
        {
            float dx = to.x - from.x;
            float dy = to.y - from.y;
            float length = Mathf.Sqrt(dx * dx + dy * dy);
            // Example: a step of length 10 onto a site with noise 0.2 costs 12; going left makes
            // it 36, and if |dy| / length also exceeds connectionSteepness it becomes 72.
            float stepCost = length * (1f + siteNoise[to]);

            if (dx < 0)
                stepCost *= backwardsCost;
            // The length check avoids dividing by zero when two sites sit on the same point.
            if (length > 0 && Mathf.Abs(dy) / length > config.connectionSteepness)
                stepCost *= steepCost;

            return stepCost;
        }

        private int GetNumForks(int gen)
        {
            switch (gen)
            {
                case 1: return config.numForksGen1;
                case 2: return config.numForksGen2;
                // The default branch serves generation 3 and any larger value, though GeneratePath
                // stops at 3.
                default: return config.numForksGen3;
            }
        }

        private int GetForkLength(int gen)
        {
            switch (gen)
            {
                case 1: return config.gen1ForkLength;
                case 2: return config.gen2ForkLength;
                default: return config.gen3ForkLength;
            }
        }

        // A side path that leaves a path of the previous generation, walks over free sites
        // and joins a path further ahead, or ends in a dead end.
        private void AddFork(int gen, int forkLength)
        {
            List<Site> origins = GetForkOrigins(gen);
            if (origins.Count == 0)
                return;

            for (int attempt = 0; attempt < numForkAttempts; attempt++)
            {
                // Each attempt draws a fresh origin and a length of forkLength - 1 to forkLength +
                // 1 steps, at least 1; forkLength 3 gives 2, 3 or 4.
                Site origin = origins[rnd.Next(origins.Count)];
                int length = Mathf.Max(1, forkLength + rnd.Next(-1, 2));

                List<Site> fork = new List<Site>();
                fork.Add(origin);
                Site current = origin;
                for (int i = 0; i < length; i++)
                {
                    // fork is excluded because its sites enter pathGeneration only in MarkPath;
                    // without it the walk could step back onto itself.
                    Site next = GetFreeNeighbour(current, fork);
                    if (next == null)
                        break;
                    fork.Add(next);
                    current = next;
                }

                // Not even one step was possible from this origin, so the next attempt tries
                // again.
                if (fork.Count < 2)
                    continue;

                Site join = GetJoinSite(current, origin, fork);
                // With no join site, the fork ends where the walk stopped, as a dead end.
                bool isDeadEnd = join == null;
                if (!isDeadEnd)
                    fork.Add(join);

                RouteSketchPath path = new RouteSketchPath(gen);
                path.sites = fork;
                // Only dead ends from generation 2 on can be secret, each with a 50% chance.
                path.isSecret = isDeadEnd && gen > 1 && rnd.NextDouble() < secretChance;
                sketch.sidePaths.Add(path);
                MarkPath(path, gen);
                // A call adds at most one fork; if all ten attempts fail, nothing is added.
                return;
            }
        }

        private List<Site> GetForkOrigins(int gen)
        {
            List<Site> origins = new List<Site>();
            for (int i = 0; i < sites.Count; i++)
            {
                int siteGen;
                // Only sites first claimed by the previous generation qualify, so generation 1
                // forks leave the core path.
                if (!pathGeneration.TryGetValue(sites[i], out siteGen) || siteGen != gen - 1)
                    continue;
                // The end site and secret sites never start a fork.
                if (sites[i] == sketch.endSite || sketch.IsSecret(sites[i]))
                    continue;
                if (GetFreeNeighbour(sites[i], null) != null)
                    origins.Add(sites[i]);
            }
            return origins;
        }

        // A random neighbour that is on no path yet, leaning forwards.
        private Site GetFreeNeighbour(Site site, List<Site> exclude)
        {
            List<Site> neighbours = site.ClippedNeighborSites();
            List<Site> free = new List<Site>();
            float totalWeight = 0;
            for (int i = 0; i < neighbours.Count; i++)
            {
                // A neighbour is free when no path holds it yet and it belongs to this run's site
                // list.
                if (pathGeneration.ContainsKey(neighbours[i]) || !siteNoise.ContainsKey(neighbours[i]))
                    continue;
                if (exclude != null && exclude.Contains(neighbours[i]))
                    continue;
                free.Add(neighbours[i]);
                totalWeight += GetForwardWeight(site, neighbours[i]);
            }
            if (free.Count == 0)
                return null;

            // Weighted pick: with weights 2, 2 and 0.5 the total is 4.5, and a roll of 3.0 minus 2
            // leaves 1.0, minus 2 leaves -1.0, so the second site is picked.
            float roll = (float)rnd.NextDouble() * totalWeight;
            for (int i = 0; i < free.Count; i++)
            {
                roll -= GetForwardWeight(site, free[i]);
                if (roll <= 0)
                    return free[i];
            }
            // Reached only when rounding leaves roll just above zero after the last subtraction.
            return free[free.Count - 1];
        }

        private float GetForwardWeight(Site from, Site to)
        {
            // A neighbour that is not to the left weighs four times as much as one that is.
            return to.x >= from.x ? 2f : 0.5f;
        }

        // A neighbouring site on an existing path that lies ahead of the origin.
        private Site GetJoinSite(Site site, Site origin, List<Site> fork)
        {
            List<Site> neighbours = site.ClippedNeighborSites();
            Site best = null;
            for (int i = 0; i < neighbours.Count; i++)
            {
                Site n = neighbours[i];
                // A candidate must lie on a path but not on this fork, which also excludes the
                // origin, and must not be secret.
                if (!pathGeneration.ContainsKey(n) || fork.Contains(n) || sketch.IsSecret(n))
                    continue;
                // The join must lie strictly to the right of the origin and can't be the start
                // site.
                if (n.x <= origin.x || n == sketch.startSite)
                    continue;
                // When origin and candidate are both on the core path, the candidate must come
                // later along it, so a fork can't loop back to an earlier core site.
                if (pathGeneration[n] == 0 && pathGeneration[origin] == 0 &&
                    sketch.corePath.sites.IndexOf(n) <= sketch.corePath.sites.IndexOf(origin))
                    continue;
                // The lowest generation wins; on a tie, the first neighbour found is kept.
                if (best == null || pathGeneration[n] < pathGeneration[best])
                    best = n;
            }
            return best;
        }

        // Short links between neighbouring sites of different paths that are not connected yet.
        private void AddCrossConnections(int num)
        {
            List<Site> pathSites = new List<Site>(pathGeneration.Keys);
            // The candidates are passed through Shuffle with rnd, so which sites get links depends
            // on that order.
            pathSites.Shuffle(rnd);

            for (int i = 0; i < pathSites.Count && num > 0; i++)
            {
                Site site = pathSites[i];
                // Secret sites and sites with more than 3 connections are left out; each neighbour
                // gets the same checks below.
                if (sketch.IsSecret(site) || sketch.GetNumConnections(site) > 3)
                    continue;

                List<Site> neighbours = site.ClippedNeighborSites();
                for (int j = 0; j < neighbours.Count; j++)
                {
                    Site n = neighbours[j];
                    // Only sites on paths of different generations are linked.
                    if (!pathGeneration.ContainsKey(n) || sketch.IsSecret(n) || pathGeneration[n] == pathGeneration[site])
                        continue;
                    if (sketch.IsConnected(site, n) || sketch.GetNumConnections(n) > 3)
                        continue;

                    // A link takes the higher of the two generations and runs from the left site
                    // to the right one; both sites are already claimed, so it is not passed to
                    // MarkPath.
                    RouteSketchPath path = new RouteSketchPath(Mathf.Max(pathGeneration[site], pathGeneration[n]));
                    path.sites = n.x < site.x ? new List<Site> { n, site } : new List<Site> { site, n };
                    sketch.sidePaths.Add(path);
                    num--;
                    // Each site gets at most one new link, and num counts down until it is used up
                    // or every site has been tried.
                    break;
                }
            }
        }

        private void MarkPath(RouteSketchPath path, int gen)
        {
            for (int i = 0; i < path.sites.Count; i++)
            {
                Site site = path.sites[i];
                // The first claim wins: sites shared with an earlier path, such as a fork's origin
                // and join site, keep their generation and node flags.
                if (pathGeneration.ContainsKey(site))
                    continue;

                pathGeneration.Add(site, gen);
                RouteSketchNode node = sketch.GetNode(site);
                node.depth = gen;
                node.isReachable = true;
                node.isSecret = path.isSecret;
            }
        }
    }
}
