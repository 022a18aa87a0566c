// Stand-in for csDelaunay.Site (csDelaunay Voronoi library): one input point of the diagram, its cell and its neighbours.
using System.Collections.Generic;

namespace csDelaunay
{
    public class Site
    {
        public Vector2f Coord { get; set; }
        public int SiteIndex { get; set; }
        public float Weigth { get; }
        public float x => Coord.x;
        public float y => Coord.y;

        internal readonly List<Site> neighbors = new List<Site>();        // Delaunay neighbours
        internal readonly List<Site> clippedNeighbors = new List<Site>(); // those whose shared cell edge lies inside the bounds
        internal bool repeated;                                            // a later site stands at the same point: no cell

        internal Site(Vector2f coord, int index, float weight)
        {
            Coord = coord;
            SiteIndex = index;
            Weigth = weight;
        }

        public List<Site> NeighborSites() => new List<Site>(neighbors);

        public List<Site> ClippedNeighborSites() => new List<Site>(clippedNeighbors);

        // The cell clipped to the bounds, counter-clockwise, without repeated corners.
        public List<Vector2f> Region(Rectf clippingBounds)
        {
            var points = new List<Vector2f>();
            foreach (var c in Cell(clippingBounds))
            {
                var p = new Vector2f(c.x, c.y);
                if (points.Count == 0 || points[points.Count - 1] != p) points.Add(p);
            }
            if (points.Count > 1 && points[0] == points[points.Count - 1]) points.RemoveAt(points.Count - 1);
            return points;
        }

        // The Voronoi cell inside rectangle r: the rectangle cut by the bisector half-plane of every Delaunay neighbour.
        // Each corner carries the neighbour whose bisector forms the edge leaving it (null for a side of the rectangle).
        internal List<Corner> Cell(Rectf r)
        {
            if (repeated) return new List<Corner>();
            var poly = new List<Corner>
            {
                new Corner(r.x, r.y, null), new Corner(r.x + r.width, r.y, null),
                new Corner(r.x + r.width, r.y + r.height, null), new Corner(r.x, r.y + r.height, null),
            };
            double sx = x, sy = y;
            foreach (var n in neighbors)
            {
                // keep points p with (p - m) . d <= 0, where d = n - s and m the midpoint
                double dx = n.x - sx, dy = n.y - sy, mx = (n.x + sx) / 2, my = (n.y + sy) / 2;
                var next = new List<Corner>(poly.Count + 1);
                for (int i = 0; i < poly.Count; i++)
                {
                    var a = poly[i]; var b = poly[(i + 1) % poly.Count];
                    double da = (a.x - mx) * dx + (a.y - my) * dy, db = (b.x - mx) * dx + (b.y - my) * dy;
                    if (da <= 0) next.Add(a);
                    if ((da <= 0) != (db <= 0))
                    {
                        double t = da / (da - db);
                        next.Add(new Corner(a.x + t * (b.x - a.x), a.y + t * (b.y - a.y), da <= 0 ? n : a.edge));
                    }
                }
                poly = next;
                if (poly.Count < 3) return new List<Corner>();
            }
            return poly;
        }

        internal struct Corner
        {
            public double x, y;
            public Site edge;
            public Corner(double x, double y, Site edge) { this.x = x; this.y = y; this.edge = edge; }
        }

        public override string ToString() => "Site " + SiteIndex + ": " + Coord;
    }
}
