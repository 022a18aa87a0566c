/*
 * A group of sites sharing one terrain, plus mesh lists for drawing it. Vertices, alpha flags and
 * triangle indices are not filled by this class. Add appends without checking for duplicates, so a
 * site added twice appears twice. Contains does a linear search of the list.
 */
using System.Collections.Generic;
using UnityEngine;
using csDelaunay;

namespace NowhereProphet.Travel.RouteGeneration
{
    public class RouteSketchRegion
    {
        public List<Site> sites = new List<Site>();
        public TerrainType terrain;

        // mesh generation
        public List<Vector3> vertices;
        /// <summary>
        /// Meant to run parallel to vertices, one flag per vertex.
        /// </summary>
        public List<bool> vertexAlphas;
        public List<int> triangles;

        public RouteSketchRegion() { }

        public RouteSketchRegion(Site site)
        {
            Add(site);
        }

        public RouteSketchRegion(List<Site> sites)
        {
            Add(sites);
        }

        public void Add(Site site)
        {
            sites.Add(site);
        }

        /// <summary>
        /// AddRange copies the elements, so later changes to the passed list do not reach this
        /// region.
        /// </summary>
        public void Add(List<Site> sites)
        {
            this.sites.AddRange(sites);
        }

        public bool Contains(Site site)
        {
            return sites.Contains(site);
        }
    }
}
