/*
 * Places terrain regions on a Voronoi route sketch and builds a mesh for each one. Each definition
 * rolls against its chance, seeds at the unclaimed site closest to its relative position, and
 * grows outwards ring by ring, each reached neighbour joining with a 75% chance. A site belongs to
 * at most one region, so earlier definitions take precedence. Once all regions exist, their
 * terrain is written into the sketch and a triangle-fan mesh with per-vertex opacity flags is
 * built. SetData must run first; the site map and the cell cache live only during GenerateRegions.
 */
using System.Collections.Generic;
using csDelaunay;
using UnityEngine;

namespace NowhereProphet.Travel.RouteGeneration
{
    public class RouteGeneratorRegions
    {
        [System.Serializable]
        public class RegionDefinition
        {
            /// <summary>
            /// The chance is compared with rnd.NextDouble(), so a value of 1 or more always creates
            /// the region.
            /// </summary>
            public float chance;
            /// <summary>
            /// The number of growth rings around the seed.
            /// </summary>
            public int numExpansions;
            /// <summary>
            /// A fraction of the plot bounds: (0, 0) maps to the bounds' x, y corner and (1, 1) to
            /// the opposite corner.
            /// </summary>
            public Vector2 position;
            public TerrainType[] terrainTypes;
        }

        private System.Random rnd;

        private Voronoi voronoi;
        private RouteSketch sketch;

        /// <summary>
        /// The region that claimed each site, shared by all definitions within one call.
        /// </summary>
        private Dictionary<Site, RouteSketchRegion> siteRegions;
        /// <summary>
        /// Cell corner lists per site, cached for the duration of a call.
        /// </summary>
        private Dictionary<Site, List<Vector2f>> cells;

        const float expansionChance = 0.75f;
        const float cornerEpsilon = 0.01f;

        public RouteGeneratorRegions(System.Random rnd)
        {
            this.rnd = rnd;
        }

        public void SetData(Voronoi voronoi, RouteSketch sketch)
        {
            this.voronoi = voronoi;
            this.sketch = sketch;
        }

        public List<RouteSketchRegion> GenerateRegions(RegionDefinition[] definitions)
        {
            List<RouteSketchRegion> regions = new List<RouteSketchRegion>();
            siteRegions = new Dictionary<Site, RouteSketchRegion>();
            cells = new Dictionary<Site, List<Vector2f>>();

            for (int i = 0; i < definitions.Length; i++)
            {
                RouteSketchRegion region = GenerateRegion(definitions[i]);
                if (region != null)
                    regions.Add(region);
            }

            for (int i = 0; i < regions.Count; i++)
            {
                // Terrain is applied only after every region is settled.
                for (int s = 0; s < regions[i].sites.Count; s++)
                    sketch.SetTerrainType(regions[i].sites[s], regions[i].terrain);

                BuildMesh(regions[i]);
            }

            // The per-call state is released here and rebuilt on the next call.
            siteRegions = null;
            cells = null;
            return regions;
        }

        // Seeds a region at the site closest to the definition's position and grows it over the neighbours.
        private RouteSketchRegion GenerateRegion(RegionDefinition definition)
        {
            if (rnd.NextDouble() > definition.chance)
                return null;

            Rectf bounds = voronoi.PlotBounds;
            Vector2 target = new Vector2(bounds.x + definition.position.x * bounds.width, bounds.y + definition.position.y * bounds.height);
            Site seed = GetClosestFreeSite(target);
            // null when every site is already claimed.
            if (seed == null)
                return null;

            RouteSketchRegion region = new RouteSketchRegion(seed);
            region.terrain = definition.terrainTypes[rnd.Next(definition.terrainTypes.Length)];
            siteRegions.Add(seed, region);

            List<Site> border = new List<Site> { seed };
            for (int e = 0; e < definition.numExpansions; e++)
            {
                List<Site> newBorder = new List<Site>();
                for (int b = 0; b < border.Count; b++)
                {
                    List<Site> neighbours = border[b].ClippedNeighborSites();
                    for (int n = 0; n < neighbours.Count; n++)
                    {
                        // A neighbour that fails the roll from one border site can still join from
                        // another border site in the same ring, or from a later ring.
                        if (siteRegions.ContainsKey(neighbours[n]) || rnd.NextDouble() > expansionChance)
                            continue;

                        region.Add(neighbours[n]);
                        siteRegions.Add(neighbours[n], region);
                        newBorder.Add(neighbours[n]);
                    }
                }
                // Only sites added in this ring grow further; when none were added, growth stops.
                border = newBorder;
            }

            return region;
        }

        private Site GetClosestFreeSite(Vector2 target)
        {
            List<Vector2f> coords = voronoi.SiteCoords();
            Site best = null;
            float bestDist = float.MaxValue;
            for (int i = 0; i < coords.Count; i++)
            {
                Site site = voronoi.SitesIndexedByLocation[coords[i]];
                if (siteRegions.ContainsKey(site))
                    continue;

                float dist = Vector2.Distance(target, new Vector2(site.x, site.y));
                if (dist < bestDist)
                {
                    bestDist = dist;
                    best = site;
                }
            }
            return best;
        }

        // One triangle fan per cell: the site is opaque, a cell corner fades out where the region ends.
        private void BuildMesh(RouteSketchRegion region)
        {
            region.vertices = new List<Vector3>();
            region.vertexAlphas = new List<bool>();
            region.triangles = new List<int>();

            for (int s = 0; s < region.sites.Count; s++)
            {
                Site site = region.sites[s];
                List<Vector2f> cell = GetCell(site);
                // A cell with fewer than 3 corners forms no polygon and is skipped.
                if (cell.Count < 3)
                    continue;

                // The index of this cell's centre vertex; its corners follow at center + 1 onward.
                int center = region.vertices.Count;
                region.vertices.Add(new Vector3(site.x, site.y, 0));
                region.vertexAlphas.Add(true);

                for (int c = 0; c < cell.Count; c++)
                {
                    region.vertices.Add(new Vector3(cell[c].x, cell[c].y, 0));
                    // vertexAlphas runs parallel to vertices: true for the centre and inner
                    // corners, false for corners shared with a cell outside the region.
                    region.vertexAlphas.Add(!IsBorderCorner(site, cell[c], region));
                }

                for (int c = 0; c < cell.Count; c++)
                {
                    region.triangles.Add(center);
                    region.triangles.Add(center + 1 + c);
                    // Example with 5 corners and the centre at k: triangles (k, k+1, k+2) through
                    // (k, k+5, k+1), with the last one wrapping around. A corner shared by two
                    // cells of the region is added once for each cell.
                    region.triangles.Add(center + 1 + (c + 1) % cell.Count);
                }
            }
        }

        private bool IsBorderCorner(Site site, Vector2f corner, RouteSketchRegion region)
        {
            // This uses NeighborSites rather than the clipped list used during growth.
            List<Site> neighbours = site.NeighborSites();
            for (int n = 0; n < neighbours.Count; n++)
            {
                if (region.Contains(neighbours[n]))
                    continue;

                List<Vector2f> cell = GetCell(neighbours[n]);
                for (int c = 0; c < cell.Count; c++)
                {
                    // Each cell's corners come from its own Region list, so matching allows a 0.01
                    // tolerance on both axes instead of requiring exact equality.
                    if (Mathf.Abs(cell[c].x - corner.x) < cornerEpsilon && Mathf.Abs(cell[c].y - corner.y) < cornerEpsilon)
                        return true;
                }
            }
            return false;
        }

        private List<Vector2f> GetCell(Site site)
        {
            List<Vector2f> cell;
            if (!cells.TryGetValue(site, out cell))
            {
                // The cell clipped to PlotBounds is computed once per site within a call.
                cell = site.Region(voronoi.PlotBounds);
                cells.Add(site, cell);
            }
            return cell;
        }
    }
}
