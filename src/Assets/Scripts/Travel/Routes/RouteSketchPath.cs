/*
 * An ordered chain of sites forming one path, a generation number fixed at construction and a
 * secret flag. sites starts null, and Length reports 0 until a list is assigned.
 */
using System.Collections.Generic;
using UnityEngine;
using csDelaunay;

namespace NowhereProphet.Travel.RouteGeneration
{
    public class RouteSketchPath
    {
        public readonly int generation;
        public List<Site> sites;
        public bool isSecret;

        public RouteSketchPath(int gen)
        {
            generation = gen;
        }

        public int Length { get { return sites != null ? sites.Count : 0; } }
    }
}
