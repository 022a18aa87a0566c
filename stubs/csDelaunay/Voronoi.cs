// Stand-in for csDelaunay.Voronoi (csDelaunay Voronoi library): the diagram of a point list inside a rectangle,
// built on NetTopologySuite's Delaunay triangulation; cells, neighbours and Lloyd relaxation are computed.
using System;
using System.Collections.Generic;
using NetTopologySuite.Geometries;
using NetTopologySuite.Triangulate;

namespace csDelaunay
{
    public class Voronoi
    {
        private readonly Random weigthDistributor;
        private List<Site> sites;

        public Rectf PlotBounds { get; private set; }
        public Dictionary<Vector2f, Site> SitesIndexedByLocation { get; private set; }

        public Voronoi(List<Vector2f> points, Rectf plotBounds, int lloydIterations, Random rnd)
        {
            weigthDistributor = rnd;
            Init(points, plotBounds);
            LloydRelaxation(lloydIterations);
        }

        private void Init(List<Vector2f> points, Rectf plotBounds)
        {
            PlotBounds = plotBounds;
            sites = new List<Site>(points.Count);
            SitesIndexedByLocation = new Dictionary<Vector2f, Site>();
            for (int i = 0; i < points.Count; i++)
            {
                var site = new Site(points[i], i, (float)weigthDistributor.NextDouble() * 100);
                sites.Add(site);
                SitesIndexedByLocation[points[i]] = site;
            }
            Build();
        }

        // Delaunay neighbours come from NetTopologySuite's triangulation; each cell is then the bounds cut by the
        // neighbours' bisectors, and two sites are clipped neighbours when that shared cut has length inside the bounds.
        private void Build()
        {
            var coords = new List<Coordinate>(sites.Count);
            foreach (var s in sites)
            {
                s.repeated = SitesIndexedByLocation[s.Coord] != s;
                coords.Add(new Coordinate(s.x, s.y));
            }
            var builder = new DelaunayTriangulationBuilder();
            builder.SetSites(coords);
            if (sites.Count > 1)
            {
                foreach (var e in builder.GetSubdivision().GetPrimaryEdges(false))
                {
                    var a = SitesIndexedByLocation[new Vector2f(e.Orig.X, e.Orig.Y)];
                    var b = SitesIndexedByLocation[new Vector2f(e.Dest.X, e.Dest.Y)];
                    if (a == b || a.neighbors.Contains(b)) continue;
                    a.neighbors.Add(b);
                    b.neighbors.Add(a);
                }
            }

            var shared = new HashSet<(Site, Site)>();
            double minLength = 1e-5 * (PlotBounds.width + PlotBounds.height);
            foreach (var s in sites)
            {
                s.neighbors.Sort((p, q) => Math.Atan2(p.y - s.y, p.x - s.x).CompareTo(Math.Atan2(q.y - s.y, q.x - s.x)));
                var cell = s.Cell(PlotBounds);
                for (int i = 0; i < cell.Count; i++)
                {
                    var c = cell[i]; var d = cell[(i + 1) % cell.Count];
                    if (c.edge != null && Math.Sqrt((d.x - c.x) * (d.x - c.x) + (d.y - c.y) * (d.y - c.y)) > minLength)
                    {
                        shared.Add((s, c.edge));
                        shared.Add((c.edge, s));
                    }
                }
            }
            foreach (var s in sites)
                foreach (var n in s.neighbors)
                    if (shared.Contains((s, n))) s.clippedNeighbors.Add(n);
        }

        public List<Vector2f> SiteCoords()
        {
            var coords = new List<Vector2f>(sites.Count);
            foreach (var s in sites) coords.Add(s.Coord);
            return coords;
        }

        // Moves every site to the centroid of its cell inside the bounds and rebuilds, nbIterations times;
        // a site without a cell inside the bounds (a repeated point) is dropped.
        public void LloydRelaxation(int nbIterations)
        {
            for (int i = 0; i < nbIterations; i++)
            {
                var points = new List<Vector2f>(sites.Count);
                foreach (var s in sites)
                {
                    var cell = s.Cell(PlotBounds);
                    double area = 0, cx = 0, cy = 0;
                    for (int k = 0; k < cell.Count; k++)
                    {
                        var a = cell[k]; var b = cell[(k + 1) % cell.Count];
                        double cross = a.x * b.y - b.x * a.y;
                        area += cross;
                        cx += (a.x + b.x) * cross;
                        cy += (a.y + b.y) * cross;
                    }
                    if (area <= 0) continue;
                    points.Add(new Vector2f(cx / (3 * area), cy / (3 * area)));
                }
                Init(points, PlotBounds);
            }
        }
    }
}
