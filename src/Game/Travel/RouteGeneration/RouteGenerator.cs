/*
 * Turns one RouteOption and RouteMapConfig into a Route through five stages run in order: Voronoi
 * diagram, path sketch, regions, content, and conversion into a Route. Each stage stores its
 * result in a field that later stages read. Sub-generators get their inputs through SetData just
 * before their call and have them released just after. A failing stage is retried a few times; if
 * it keeps failing, the pipeline restarts from the Voronoi stage, and once all restarts are spent
 * the route is null.
 */
using System;
using System.Collections.Generic;
using csDelaunay;
using UnityEngine;

namespace NowhereProphet.Travel.RouteGeneration
{
    public class RouteGenerator
    {
        private RouteGeneratorVoronoi voronoiGen;
        private Voronoi voronoi;
        private RouteGeneratorPaths pathGen;
        private RouteSketch sketch;
        private RouteGeneratorRegions regionGen;
        private List<RouteSketchRegion> regions;
        private RouteGeneratorContent contentGen;
        private RouteGeneratorConvert convertGen;

        private Route route;

        /// <summary>
        /// The number of full restarts from stage 0 allowed before giving up.
        /// </summary>
        const int numRouteGenAttempts = 50;
        /// <summary>
        /// Used both as the retry count per stage and as the stage loop bound; it equals the five
        /// stages numbered 0 to 4.
        /// </summary>
        const int numRouteGenPhaseAttempts = 5;

        public RouteGenerator()
        {

        }

        //Initialise the Generator with Random instances
        public void Init(System.Random rnd = null)
        {
            // Every sub-generator shares this Random. Init must run before GenerateRoute, or the
            // sub-generator fields are still null.
            rnd = rnd ?? new System.Random();
            voronoiGen = new RouteGeneratorVoronoi(rnd);
            pathGen = new RouteGeneratorPaths(rnd);
            regionGen = new RouteGeneratorRegions(rnd);
            contentGen = new RouteGeneratorContent(rnd);
            convertGen = new RouteGeneratorConvert(rnd);
        }

        /// <summary>
        /// Clear all intermediate data built during the route.
        /// </summary>
        public void Clear()
        {
            voronoi = null;
            regions = null;
            sketch = null;
            route = null;
        }

        /// <summary>
        /// Generate a Route from the given Map Configuration.
        /// </summary>
        /// 
        /// <param name="option"> The generation config featuring overrides for the difficulty. </param>
        /// <returns> The final Route data. </returns>
        public Route GenerateRoute(RouteOption option, RouteMapConfig config)
        {
            // Clearing first keeps a failed run from returning the route of a previous call.
            Clear();
            DoGenerationSteps(option, config);
            return route;
        }

        private void DoGenerationSteps(RouteOption option, RouteMapConfig config)
        {
            int currentStage = 0;
            int attempts = numRouteGenAttempts;
            int phaseAttempts;
            bool success = false;

            // Example: if stage 2 fails five times in a row, attempts drops from 50 to 49 and work
            // restarts at stage 0. The loop ends once currentStage reaches 5 or attempts reaches
            // 0.
            while (attempts > 0 && currentStage < numRouteGenPhaseAttempts)
            {
                phaseAttempts = numRouteGenPhaseAttempts;
                while (phaseAttempts > 0)
                {
                    success = GenerateStep(currentStage, option, config);
                    if (success)
                        break;
                    phaseAttempts--;
                }

                if (phaseAttempts == 0)
                {
                    attempts--;
                    currentStage = 0;
                }
                else
                {
                    currentStage++;
                }
            }

            // Success then reflects the last step run, so exhausting every attempt ends here and
            // clears the route to null.
            if (!success)
            {
                Debug.LogError("Route not generated! All " + numRouteGenAttempts + " attempts exhausted!");
                Clear();
            }
        }

        private bool GenerateStep(int currentStage, RouteOption option, RouteMapConfig config)
        {
            switch(currentStage)
            {
                case 0:
                    return BuildVoronoi(option, config);
                case 1:
                    return BuildPaths(option, config);
                case 2:
                    return BuildRegions(option, config);
                case 3:
                    return BuildContent(option, config);
                case 4:
                    return BuildRoute(option, config);
                default:
                    return false;
            }
        }

        private bool BuildVoronoi(RouteOption option, RouteMapConfig config)
        {
            voronoi = voronoiGen.GetVoronoi(config.polygonNumber, config.generationType, GetBounds(config.size), config.relaxations);
            return voronoi != null;
        }

        private bool BuildPaths(RouteOption option, RouteMapConfig config)
        {
            // Regions are passed as they stand, because they are only built in the following
            // stage; on a first pass after Clear this is null.
            pathGen.SetData(voronoi, regions, config);
            sketch = pathGen.GeneratePath();
            pathGen.SetData(null, null, null);
            return sketch != null;
        }

        private bool BuildRegions(RouteOption option, RouteMapConfig config)
        {
            regionGen.SetData(voronoi, sketch);
            regions = regionGen.GenerateRegions(config.regions);
            regionGen.SetData(null, null);
            return regions != null;
        }

        private bool BuildContent(RouteOption option, RouteMapConfig config)
        {
            contentGen.SetData(sketch, config);
            contentGen.GenerateContent();
            contentGen.SetData(null, null);
            // Content generation has no failure result, so this stage always counts as successful.
            return true;
        }

        private bool BuildRoute(RouteOption option, RouteMapConfig config)
        {
            convertGen.SetData(option, config);
            route = convertGen.GenerateRoute(sketch, regions);
            convertGen.SetData(null, null);
            return route != null;
        }

        //Creates bounds that the voronoi will make use of.
        private Rect GetBounds(Vector2 size)
        {
            // The bounds start at x = 0 and are centred vertically on 0. For example, a size of
            // (100, 40) gives x from 0 to 100 and y from -20 to 20.
            return new Rect(0, -size.y / 2, size.x, size.y);
        }
    }
}
