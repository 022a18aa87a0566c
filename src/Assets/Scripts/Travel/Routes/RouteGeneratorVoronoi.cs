/*
 * Turns a rectangle and a point count into a csDelaunay Voronoi diagram. The seed points are laid
 * out in one of six ways, chosen by GenerationType. GetVoronoi converts the Unity Rect to the
 * library's Rectf and asks GetPoints to dispatch to one generator. It then passes the points, the
 * bounds, the relaxation count and the class's random source to the Voronoi constructor. Every
 * random draw comes from the single System.Random given to the constructor, so the same seed and
 * the same call order reproduce the same points. The grid-based layouts derive a square cell size
 * from the area per point, so the number of points they return can differ from num.
 */
using System.Collections.Generic;
using csDelaunay;
using UnityEngine;

namespace NowhereProphet.Travel.RouteGeneration
{
    public class RouteGeneratorVoronoi
    {
        /// <summary>
        /// The one random source for the whole class; each NextDouble call advances it, so changing
        /// the order or number of draws changes every later point.
        /// </summary>
        private System.Random rnd;

        public enum GenerationType { Random, BlueNoise, Circle, Grid, GridHoles, Hex }

        public RouteGeneratorVoronoi(System.Random rnd)
        {
            this.rnd = rnd;
        }

        /// <summary>
        /// The relaxation count and the same random source are handed to the library constructor
        /// unchanged.
        /// </summary>
        public csDelaunay.Voronoi GetVoronoi(int num, RouteGeneratorVoronoi.GenerationType type, Rect bounds, int relaxations)
        {
            Rectf bRect = new Rectf(bounds.position.x, bounds.position.y, bounds.width, bounds.height);

            // Generate a bunch of random points called sites
            List<Vector2f> points = GetPoints(num, type, bRect);

            // Creating the voronoi object will automatically create Sites at the points you supply
            // then compute the voronoi data
            csDelaunay.Voronoi voronoi = new csDelaunay.Voronoi(points, bRect, relaxations, rnd);
            return voronoi;
        }

        private List<Vector2f> GetPoints(int num, RouteGeneratorVoronoi.GenerationType type, Rectf bounds)
        {
            // Any value not listed, as well as Random itself, falls through to uniform random
            // points.
            switch(type)
            {
                case RouteGeneratorVoronoi.GenerationType.Circle:
                    return GenerateRandomPointsInCircle(num, bounds);
                case RouteGeneratorVoronoi.GenerationType.Grid:
                    return GenerateGridPoints(num, bounds);
                case RouteGeneratorVoronoi.GenerationType.GridHoles:
                    return GenerateGridPointsHoles(num, bounds);
                case RouteGeneratorVoronoi.GenerationType.Hex:
                    return GenerateHexPoints(num, bounds);
                case RouteGeneratorVoronoi.GenerationType.BlueNoise:
                    return GenerateBlueNoise(num, bounds);
                case RouteGeneratorVoronoi.GenerationType.Random:
                default:
                    // create vertex set
                    return GenerateRandomPoints(num, bounds);
            }
        }

        /// <summary>
        /// Returns exactly num points, with x in [bounds.x, bounds.x + width) and y in [bounds.y,
        /// bounds.y + height), because NextDouble lies in [0, 1).
        /// </summary>
        private List<Vector2f> GenerateRandomPoints(int num, Rectf bounds)
        {
            List<Vector2f> points = new List<Vector2f>();
            for(int i = 0; i < num; i++)
            {
                points.Add(new Vector2f(
                    bounds.x + rnd.NextDouble() * bounds.width,
                    bounds.y + rnd.NextDouble() * bounds.height));
            }
            return points;
        }

        /// <summary>
        /// Jittered grid: one point per square cell, placed at a random spot inside its cell.
        /// Example with a 1500 × 1500 rect and num 120: the area per point is 18750, blueSize ≈
        /// 136.93, and both counts round 10.95 up to 11, giving 121 points. With num 0 the float
        /// division gives infinity, both counts round to 0 and the list is empty.
        /// </summary>
        private List<Vector2f> GenerateBlueNoise(int num, Rectf bounds)
        {
            List<Vector2f> points = new List<Vector2f>();
            float gridArea = (bounds.width * bounds.height) / num;
            float blueSize = (float)Mathf.Sqrt(gridArea);

            // cols is taken from the height and rows from the width; i walks along x over rows and
            // j along y over cols. Because the counts are rounded, the last cell can end a little
            // past the bounds (11 × 136.93 ≈ 1506 on a 1500 side).
            int cols = Mathf.RoundToInt(bounds.height / blueSize);
            int rows = Mathf.RoundToInt(bounds.width / blueSize);

            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    Vector2f p = new Vector2f(
                        bounds.x + ((i + rnd.NextDouble()) * blueSize),
                        bounds.y + ((j + rnd.NextDouble()) * blueSize)
                        );
                    points.Add(p);
                }
            }
            return points;
        }

        /// <summary>
        /// Scales a unit-disc point by half the width and half the height, then shifts it to the
        /// rect's centre. The result is an ellipse inscribed in the bounds, and exactly num points
        /// are returned.
        /// </summary>
        private List<Vector2f> GenerateRandomPointsInCircle(int num, Rectf bounds)
        {
            List<Vector2f> points = new List<Vector2f>();
            for (int i = 0; i < num; i++)
            {
                Vector2 p = GetRandomPointInCircle();
                Vector2f desPos = new Vector2f(p.x * bounds.width * 0.5f, p.y * bounds.height * 0.5f);
                desPos.x += bounds.x + bounds.width * 0.5f;
                desPos.y += bounds.y + bounds.height * 0.5f;
                points.Add(new Vector2f(desPos.x, desPos.y));
            }
            return points;
        }

        /// <summary>
        /// Uniform point in the unit disc. The angle t is uniform in [0, 2π). u is the sum of two
        /// uniforms, which is triangular on [0, 2], and folding values above 1 back as 2 − u gives
        /// r in [0, 1] with density proportional to r. That spreads points evenly over the area
        /// instead of crowding the centre; for example u = 1.4 becomes r = 0.6.
        /// </summary>
        private Vector2 GetRandomPointInCircle()
        {
            float t = (float)(2 * Mathf.PI * rnd.NextDouble());
            float u = (float)(rnd.NextDouble() + rnd.NextDouble());
            float r = u > 1 ? 2 - u : u;
            return new Vector2(r * Mathf.Cos(t), r * Mathf.Sin(t));
        }

        /// <summary>
        /// Same cell size and counts as the jittered grid, but with no randomness. Each point sits
        /// at the centre of its cell, at offset (i + 0.5, j + 0.5) × gridSize.
        /// </summary>
        private List<Vector2f> GenerateGridPoints(int num, Rectf bounds)
        {
            List<Vector2f> points = new List<Vector2f>();
            float gridArea = (bounds.width * bounds.height) / num;
            float gridSize = (float)Mathf.Sqrt(gridArea);

            int cols = Mathf.RoundToInt(bounds.height / gridSize);
            int rows = Mathf.RoundToInt(bounds.width / gridSize);

            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    Vector2f p = new Vector2f(
                        bounds.x + ((i + 0.5f) * gridSize),
                        bounds.y + ((j + 0.5f) * gridSize)
                        );
                    points.Add(p);
                }
            }
            return points;
        }

        /// <summary>
        /// Grid of cell centres with about a third of the cells left out. The cell is skipped when
        /// (i + j % 2) % 3 == 0. On even j that removes i = 0, 3, 6…, and on odd j it removes i =
        /// 2, 5, 8…, so the gaps shift between neighbouring rows.
        /// </summary>
        private List<Vector2f> GenerateGridPointsHoles(int num, Rectf bounds)
        {
            List<Vector2f> points = new List<Vector2f>();
            float gridArea = (bounds.width * bounds.height) / num;
            float gridSize = (float)Mathf.Sqrt(gridArea);

            int cols = Mathf.RoundToInt(bounds.height / gridSize);
            int rows = Mathf.RoundToInt(bounds.width / gridSize);

            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    if ((i + (j % 2)) % 3 == 0) continue;
                    Vector2f p = new Vector2f(
                        bounds.x + ((i + 0.5f) * gridSize),
                        bounds.y + ((j + 0.5f) * gridSize)
                        );
                    points.Add(p);
                }
            }
            return points;
        }

        /// <summary>
        /// Staggered grid: rows of even j sit a quarter cell into x and rows of odd j three
        /// quarters, so neighbouring rows are offset by half a cell. Vertical spacing stays one
        /// full cell. No randomness is used.
        /// </summary>
        private List<Vector2f> GenerateHexPoints(int num, Rectf bounds)
        {
            List<Vector2f> points = new List<Vector2f>();
            float gridArea = (bounds.width * bounds.height) / num;
            float gridSize = (float)Mathf.Sqrt(gridArea);

            int cols = Mathf.RoundToInt(bounds.height / gridSize);
            int rows = Mathf.RoundToInt(bounds.width / gridSize);
            Vector2f p;
            // Overwritten on every inner iteration before it is used.
            float offX = 0;

            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    offX = (j % 2) == 0 ? 0.25f : 0.75f;
                    p = new Vector2f(
                        bounds.x + ((i + offX) * gridSize),
                        bounds.y + ((j + 0.5f) * gridSize)
                        );
                    points.Add(p);
                }
            }
            return points;
        }
    }
}
