/*
 * Assigns content to the sites of a route sketch: milestones at both ends, fortification and
 * reward slots along the core and side paths, then concrete reward types, and finally factions for
 * part of the fortifications. SetData must supply the sketch and config before GenerateContent,
 * which clears the per-run state and runs the steps in a fixed order. Sites first become generic
 * Quest rewards gathered in a list and get a concrete type only later, so side-path balancing can
 * still count the core path's Quest markers. Per-type counts, kept route-wide and per quadrant,
 * cap how many of each type can be placed.
 */
using UnityEngine;
using System.Collections.Generic;
using sSite = csDelaunay.Site;

namespace NowhereProphet.Travel.RouteGeneration
{
    public class RouteGeneratorContent
    {
        RouteSketch sketch;
        RouteMapConfig config;
        System.Random rnd;

        /// <summary>
        /// Counts placed nodes by type. Slot 0 holds the route-wide total and slot 1 + q the count
        /// in quadrant q, so each array has contentQuadrants + 1 entries. A missing key means none
        /// of that type has been placed.
        /// </summary>
        Dictionary<RouteNodeType, int[]> numNodeTypes = new Dictionary<RouteNodeType, int[]>();
        /// <summary>
        /// Sites marked as generic rewards, in the order they were marked. GenerateRewardNodes
        /// shuffles this list and turns each entry into a concrete type.
        /// </summary>
        List<sSite> rewardNode = new List<sSite>();
        /// <summary>
        /// Fortifications in placement order, core path before side paths.
        /// GenerateFortificationFactions uses this order to decide which forts keep the base
        /// faction.
        /// </summary>
        List<sSite> fortificationNodes = new List<sSite>();

        /// <summary>
        /// Every random choice in the class draws from this one generator.
        /// </summary>
        public RouteGeneratorContent(System.Random rnd)
        {
            this.rnd = rnd;
        }
        /// <summary>
        /// Must be called before GenerateContent. The config's contentQuadrants also sizes the
        /// count arrays created later.
        /// </summary>
        public void SetData(RouteSketch s, RouteMapConfig c)
        {
            this.sketch = s;
            this.config = c;
        }

        /// <summary>
        /// Clearing first lets one instance be reused across routes. The order matters: base
        /// factions are set before fort factions overwrite some of them, and side paths read the
        /// Quest markers the core path left. Reward types are assigned only after every reward slot
        /// exists, and fort factions spread last so they see the final types of neighboring sites.
        /// </summary>
        public void GenerateContent()
        {
            numNodeTypes.Clear();
            rewardNode.Clear();
            fortificationNodes.Clear();

            SetBaseFaction();
            SetMilestones();

            GenerateCorePathContent();
            GenerateSidePathsContent();
            GenerateRewardNodes();
        
            GenerateFortificationFactions();
        }
        void SetMilestones()
        {
            // The start counts toward quadrant 0 and the end toward the last quadrant, so both
            // Milestones appear in the per-quadrant tallies.
            SetSiteTypeAndCount(sketch.startSite, RouteNodeType.Milestone, 0);
            SetSiteTypeAndCount(sketch.endSite,
                                RouteNodeType.Milestone,
                                config.contentQuadrants-1);
        }
        void SetBaseFaction()
        {
            // Every core and side path site starts with the config's base faction. Fortification
            // factions later overwrite some of these.
            SetPathFaction(sketch.corePath, config.baseFaction);
            for (int i = 0; i < sketch.sidePaths.Count; i++)
                SetPathFaction(sketch.sidePaths[i], config.baseFaction);
        }

        #region Core Path
        void SetPathFaction(RouteSketchPath path, Faction faction)
        {
            for (int i = 0; i < path.sites.Count; i++)
            {
                sketch.SetFaction(path.sites[i], faction);
            }
        }
        Faction GetRandomFaction()
        {
            return config.GetRandomFaction(rnd);
        }
        /// <summary>
        /// Picks core-path fort and reward sites from evenly spread groups of indices, so they
        /// don't bunch together. Fort i and reward i both draw from group i and remove what they
        /// take, so the two never share an index. A group that has run dry skips that placement.
        /// The index check keeps the first and last core sites, the milestones, untouched.
        /// </summary>
        void GenerateCorePathContent()
        {
            int pad=3;
            int offset = 1;
            int end = 2;
            int randIndex;
            // As passed, offset (1) fills the padding parameter and pad (3) fills offset, so
            // groups start at index 3 with one unused index between them. Example: a core length
            // of 20 and 3 groups gives 15 indices, 13 after the two gaps, and sizes 5, 4, 4. In
            // the order 4, 5, 4 the groups are 3 to 6, 8 to 12 and 14 to 17.
            List<List<int>> paths = GetPathIndicesGrouped(sketch.corePath.Length - pad - end,
                                                          Mathf.Max(config.numCoreForts,
                                                                    config.numCoreRewards),
                                                          offset,
                                                          pad);


            // Shuffling the groups sends fort i and reward i to a random region of the path
            // instead of tying low i to the start.
            paths.Shuffle(rnd);
            int index;
            for (int i = 0; i < config.numCoreForts; i++)
            {
                if (paths[i].Count == 0)
                    continue;

                randIndex = rnd.Next(paths[i].Count);
                index = paths[i][randIndex];
                paths[i].RemoveAt(randIndex);

                if (index > 0 && index < sketch.corePath.Length - 1)
                {

                    SetSiteTypeAndCount(sketch.corePath.sites[index],
                                        RouteNodeType.Fortification);

                }
            }
            for (int i = 0; i < config.numCoreRewards; i++)
            {
                if (paths[i].Count == 0)
                    continue;

                randIndex = rnd.Next(paths[i].Count);
                index = paths[i][randIndex];
                paths[i].RemoveAt(randIndex);

                if (index > 0 && index < sketch.corePath.Length - 1)
                {

                    SetNodeAsReward(sketch.corePath.sites[index]);
                }
            }

        }
        /// <summary>
        /// Splits unpaddedLength indices into numGroups consecutive runs that start at offset and
        /// leave padding unused indices between neighbors. The length left after the gaps is
        /// divided evenly, the remainder goes one each to the first groups, and then the sizes are
        /// shuffled. A group is empty when there are more groups than indices, and callers skip
        /// empty groups.
        /// </summary>
        List<List<int>> GetPathIndicesGrouped(int unpaddedLength,
                                              int numGroups,
                                              int padding,
                                              int offset)
        {
            List<List<int>> groupedIndices = new List<List<int>>();
            List<int> groupSizes = new List<int>();

            // Example: 15 indices, 3 groups and padding 1 leave 13, so sizePerGroup is 4 with
            // remainder 1, giving sizes 5, 4, 4.
            int adjustedLength = (unpaddedLength - ((numGroups - 1) * padding));
            int sizePerGroup = adjustedLength / numGroups;
            int remainder = adjustedLength % numGroups;

            for (int i = 0; i < numGroups; i++)
            {
                groupSizes.Add(sizePerGroup + (i < remainder ? 1 : 0));
            }
            groupSizes.Shuffle(rnd);

            List<int> group;
            int pos = offset;
            for (int i = 0; i < groupSizes.Count; i++)
            {
                group = new List<int>();
                for (int s = 0; s < groupSizes[i]; s++)
                {
                    group.Add(pos);
                     pos++;
                }
                pos += padding;
                groupedIndices.Add(group);
            }

            return groupedIndices;
        }
        #endregion

        #region Side path

       /// <summary>
       /// Secret side paths get no content. A first-generation path whose two ends both sit at
       /// depth 0 is balanced as a detour around a stretch of the core path. Any other path needs a
       /// Length above 2 to receive anything.
       /// </summary>
       void GenerateSidePathsContent()
        {
      
            RouteSketchPath path;
            for (int p = 0; p < sketch.sidePaths.Count; p++)
            {
                path = sketch.sidePaths[p];
                if(path.isSecret)
                    continue;

                if (path.generation == 1 &&
                    sketch.GetDepth(path.sites[0]) == 0 &&
                    sketch.GetDepth(path.sites[path.sites.Count - 1]) == 0)
                {
                    FillSidePathCoreVariation(path);
                }
                else if (path.Length > 2)
                {
                    FillSidePaths(path);
                }
            }
        }

        /// <summary>
        /// Balances a detour against the core stretch it bypasses. Core sites strictly between the
        /// detour's ends are collected and their forts and Quest rewards counted. The counts are
        /// then adjusted by how the detour's length compares. An equal one likely gains a reward
        /// when the stretch had none and may lose a fort. A longer one gains a reward at two or
        /// more extra and has scaled chances to drop a fort or add a reward. A shorter one may lose
        /// a reward. Length 6 or more adds a reward, and both counts are clamped to 0 to 2.
        /// </summary>
        void FillSidePathCoreVariation(RouteSketchPath path)
        {
            if (path.generation != 1)
                return;
            sSite start = path.sites[0];
            sSite end = path.sites[path.sites.Count - 1];

            RouteSketchPath subPath = new RouteSketchPath(0);
            subPath.sites = new List<sSite>();
            bool add = false;
            // Collecting begins after start is seen and stops at end, so neither endpoint is
            // included. If end precedes start in core order, nothing is collected.
            for (int i = 0; i < sketch.corePath.sites.Count; i++)
            {
                if (sketch.corePath.sites[i] == end)
                    break;
                if(add)
                    subPath.sites.Add(sketch.corePath.sites[i]);

                if (sketch.corePath.sites[i] == start)
                    add = true;
            }

            int numForts = GetNumSitesOfTypeInPath(subPath, RouteNodeType.Fortification,0);
            int numReward = GetNumSitesOfTypeInPath(subPath, RouteNodeType.Quest,0);

       
            // Zero means the detour has the same size as the bypassed stretch plus one. For
            // example, 3 collected sites against a path Length of 4 gives 0.
            int diffLength = path.Length - (subPath.Length + 1);

            if (diffLength == 0)
            {
                if (numReward == 0 && rnd.NextDouble()< 0.7f)
                {
                    numReward++;
                   
                }
                if (numForts > 0 && rnd.NextDouble() < 0.3f)
                {
                    numForts--;
                  
                }
            }
            else if (diffLength > 0 )
            {
                if (diffLength >= 2)
                {
                    numReward++;
               
                }
                if (numForts > 0 && rnd.NextDouble()< 0.3f *diffLength)
                {
                    numForts--;
                  
                }
                if (rnd.NextDouble() < 0.3f *diffLength && numReward == 0 && numForts>1)
                {
                    numReward++;
                 
                }
            }
            else
            {
                if (rnd.NextDouble() < 0.1f * -diffLength && numForts == 0 && numReward>1)
                {
                    numReward--;
                }
            }

            if (path.Length >= 6)
            {
                numReward++;
              
            }

            AddSitesToPath(path,
                           Mathf.Clamp(numForts,0,2),
                           Mathf.Clamp(numReward,0,2));
        }
        /// <summary>
        /// Counts sites of the given type, skipping padding sites at each end. The default of 1
        /// excludes the endpoints, and 0 counts every site.
        /// </summary>
        int GetNumSitesOfTypeInPath(RouteSketchPath path, RouteNodeType type, int padding = 1)
        {
            int count = 0;
            for (int i = padding; i + padding < path.Length; i++)
            {
                if (sketch.GetSiteType(path.sites[i]) == type)
                    count++;
            }
            return count;
        }

        /// <summary>
        /// Shuffles the interior indices (first and last excluded) and walks the first
        /// min(candidates, numBad + numGood) of them. The first numBad picks become fortifications
        /// and the rest generic rewards. A secret or depth-0 site uses up its pick without a
        /// replacement being drawn, so fewer sites than requested may be placed.
        /// </summary>
        void AddSitesToPath(RouteSketchPath path,
                            int numBad,
                            int numGood)
        {
            if (numBad == 0 && numGood == 0)
                return;

            List<int> avaliablePathIndices = new List<int>();
            for (int i = 1; i+1 < path.Length; i++)
            {
                avaliablePathIndices.Add(i);
            }
            if (avaliablePathIndices.Count == 0)
                return;

            avaliablePathIndices.Shuffle(rnd);

            sSite site;
            for (int i = 0; i < Mathf.Min(avaliablePathIndices.Count, numBad+numGood); i++)
            {
                site = path.sites[avaliablePathIndices[i]];
                if (sketch.IsSecret(site) || sketch.GetDepth(site)==0)
                    continue;
                if (i < numBad)
                {
                    SetSiteTypeAndCount(site,
                                        RouteNodeType.Fortification);
                }
                else
                {
                    SetNodeAsReward(site);
                }
            }
        }
        /// <summary>
        /// When a fort is rolled, it takes one of the special slots and the remaining slots become
        /// rewards.
        /// </summary>
        void FillSidePaths(RouteSketchPath path)
        {
            int numSpecial = GetSpecialNodesPerPathLength(path);
            bool hasFort = SidePathHasFort(path);

            if (hasFort)
            {
                AddSitesToPath(path, 1, numSpecial - 1);
            }
            else
            {
                AddSitesToPath(path, 0,numSpecial);
            }
        }
        /// <summary>
        /// Builds an expected count from length and generation, then converts it to an integer.
        /// Each whole unit adds one, and a leftover fraction adds one with that probability.
        /// Example: Length 5 at generation 2 gives 0.6 + 0.6 = 1.2, so 1 plus a 20% chance of 2,
        /// capped at round(5/3) = 2.
        /// </summary>
        int GetSpecialNodesPerPathLength(RouteSketchPath path)
        {
            float initialAmount = 0f;
            int amount = 0;
     
            initialAmount += (path.Length - 2) * 0.2f;

            initialAmount += path.generation * 0.3f;

            if (path.Length >= 6 || path.generation>2)
                initialAmount++;

            while (initialAmount > 0)
            {
                if (initialAmount >= 1)
                    amount++;
                else
                {
                    if (rnd.NextDouble() <= initialAmount)
                        amount++;
                }
                --initialAmount;
            }

            return Mathf.Min(Mathf.RoundToInt(path.Length / 3f), amount);
        }
        /// <summary>
        /// Paths shorter than 3 or past the second generation get no fort, and neither does any
        /// path once the route-wide fort count reaches maxForts. Otherwise the chance is 0.15 ×
        /// Length / generation, e.g. 0.6 for Length 4 at generation 1.
        /// </summary>
        bool SidePathHasFort(RouteSketchPath path)
        {
            if(path.Length<3 || path.generation>2)
                return false;
            if (GetSpecialNodeCount(RouteNodeType.Fortification) >= config.maxForts)
                return false;
            else
            {
                return rnd.NextDouble() < 0.15f * path.Length / path.generation;
            }
        }

        #endregion
        #region Rewards
        /// <summary>
        /// Turns each generic reward site into a concrete type, in shuffled order. Once the index
        /// reaches the sum of all reward-type caps, Camp is tried first. Otherwise the site gets
        /// the next guaranteed type, then a random type within its cap, then Camp. A site that fits
        /// none of these is reset to a plain non-reward node.
        /// </summary>
        void GenerateRewardNodes()
        {

            rewardNode.Shuffle(rnd);

            List<RouteNodeType> possibleTypes = GetRewardTypes();

            RouteNodeType nodeType;
            int guaranteedIndex = 0;
            int nodeQuadrant;
      
            int maxSpecialNodes = GetMaxRewardCount();
    
            for (int i = 0; i < rewardNode.Count; i++)
            {
                nodeQuadrant = GetQuadrant(rewardNode[i]);
    
                if (i>=maxSpecialNodes &&
                    CanAddSpecialType(RouteNodeType.Camp, 
                                      GetMaxForNodeType(RouteNodeType.Camp),
                                      nodeQuadrant))
                {
                  
                    SetSiteTypeAndCount(rewardNode[i],RouteNodeType.Camp,nodeQuadrant);
                    continue;
                }
     
                // A guaranteed type that can't be placed keeps its turn and is retried on the next
                // site. Its large cap of 500 makes the per-quadrant shop check the usual limit.
                if (config.guaranteedRewardNodes != null &&
                    guaranteedIndex < config.guaranteedRewardNodes.Length)
                {
                    nodeType = config.guaranteedRewardNodes[guaranteedIndex];

                    if (CanAddSpecialType(nodeType, 500, nodeQuadrant))
                    {
                        SetSiteTypeAndCount(rewardNode[i], nodeType,nodeQuadrant);
                        guaranteedIndex++;
                        continue;
                    }
                }
                possibleTypes.Shuffle(rnd);
                bool typeSelected=false;
                for (int t = 0; t < possibleTypes.Count; t++)
                {
                    nodeType = possibleTypes[t];

                    // Locations are kept out of the first and last quadrants and off depth-0
                    // sites.
                    if(nodeType == RouteNodeType.Location && 
                       (nodeQuadrant==0 || 
                        nodeQuadrant==config.contentQuadrants-1 || 
                        sketch.GetDepth(rewardNode[i])==0))
                        continue;
    
                    if (CanAddSpecialType(nodeType, 
                                          GetMaxForNodeType(nodeType),
                                          nodeQuadrant))
                    {
                        SetSiteTypeAndCount(rewardNode[i], nodeType, nodeQuadrant);
                        typeSelected = true;
                        break;
                    }
          
                }

                if (!typeSelected)
                {
                    if (CanAddSpecialType(RouteNodeType.Camp, 
                                          GetMaxForNodeType(RouteNodeType.Camp),
                                          nodeQuadrant))
                    {
                        SetSiteTypeAndCount(rewardNode[i], RouteNodeType.Camp, nodeQuadrant);          
                    }
                    else
                    {
                        // Without a type, the slot is cleared so it carries neither a reward flag
                        // nor a type.
                        sketch.SetReward(rewardNode[i], false);
                        sketch.SetSiteType(rewardNode[i], RouteNodeType.None);
                    }
                }
              
            }

        }
   
        /// <summary>
        /// Adds up the caps of the seven concrete reward types. For example, caps of 2 each give
        /// 14.
        /// </summary>
        int GetMaxRewardCount()
        {
            int maxCount = 0;
            List<RouteNodeType> possibleTypes = GetRewardTypes();
            for (int i=0;i< possibleTypes.Count;i++)
            {
                maxCount += GetMaxForNodeType(possibleTypes[i]);
            }
            return maxCount;
        }
        /// <summary>
        /// The first half of the forts, rounded down, keep the base faction. Each later fort gets a
        /// random faction that also spreads to connected neighbors of a minor type. Example: with 5
        /// forts, forts 0 and 1 stay unchanged and forts 2, 3 and 4 get new factions. A neighbor
        /// shared by two forts ends with the later fort's faction.
        /// </summary>
        void GenerateFortificationFactions()
        {
            int numForts = fortificationNodes.Count;
            int numNonFactions = Mathf.FloorToInt(numForts / 2f);
            List<sSite> neighbors;
            Faction faction;
            for (int i = 0; i < fortificationNodes.Count; i++)
            {
                if(i<numNonFactions)
                    continue;
                faction = GetRandomFaction();

                sketch.SetFaction(fortificationNodes[i], faction);

                 neighbors = fortificationNodes[i].ClippedNeighborSites();
                for(int c = 0;c< neighbors.Count;c++)
                {
                    if (CanExpandFortFaction(fortificationNodes[i], neighbors[c]))
                    {
                        sketch.SetFaction(neighbors[c], faction);
                    }
                }

            }

        }

        /// <summary>
        /// Spreads only along connected edges and only onto None, Loot, Food or Camp sites, so
        /// other special sites keep their own faction.
        /// </summary>
        bool CanExpandFortFaction(sSite fortSite, sSite neighbor)
        {
        
            if (!sketch.IsConnected(fortSite, neighbor))
                return false;

            switch (sketch.GetSiteType(neighbor))
            {
                case RouteNodeType.None:
                case RouteNodeType.Loot:
                case RouteNodeType.Food:
                case RouteNodeType.Camp:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Types without a configured cap, such as Quest or Milestone, return 0, so
        /// CanAddSpecialType with this cap never accepts them.
        /// </summary>
        int GetMaxForNodeType(RouteNodeType nodeType)
        {
            switch (nodeType)
            {
                case RouteNodeType.Fortification:
                    return config.maxForts;
                case RouteNodeType.Loot:
                    return config.maxLoots;
                case RouteNodeType.Food:
                    return config.maxFoods;
                case RouteNodeType.Location:
                    return config.maxLocations;
                case RouteNodeType.Shop:
                    return config.maxShops;
                case RouteNodeType.Heal:
                    return config.maxHeals;
                case RouteNodeType.Recruiting:
                    return config.maxRecruiting;
                case RouteNodeType.Teacher:
                    return config.maxTeacher;
                case RouteNodeType.Camp:
                    return config.maxCamps;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Builds a fresh list on each call, so callers can shuffle their copy without affecting
        /// others.
        /// </summary>
        List<RouteNodeType> GetRewardTypes()
        {
            List<RouteNodeType> validTypes = new List<RouteNodeType>(7);

            validTypes.Add(RouteNodeType.Location);
            validTypes.Add(RouteNodeType.Shop);
            validTypes.Add(RouteNodeType.Heal);
            validTypes.Add(RouteNodeType.Teacher);
            validTypes.Add(RouteNodeType.Recruiting);
            validTypes.Add(RouteNodeType.Food);
            validTypes.Add(RouteNodeType.Loot);

            return validTypes;
        }

        /// <summary>
        /// Needs the type's route-wide count to be below maxCount and the quadrant's Shop count to
        /// be below 1, or below 2 for Camp. A quadrant that already holds a shop therefore accepts
        /// only a Camp.
        /// </summary>
        bool CanAddSpecialType(RouteNodeType nodeType,int maxCount,int quadrant)
        {
            int minShopsPerQuadrant = nodeType == RouteNodeType.Camp ? 2 : 1;
            return GetSpecialNodeCount(nodeType) < maxCount &&
                GetSpecialNodeCount(RouteNodeType.Shop,quadrant) < minShopsPerQuadrant;
        }

        /// <summary>
        /// Marks the site as a generic Quest reward but leaves the type counts alone; those are
        /// counted when a concrete type is chosen. The list check keeps a site from being queued
        /// twice.
        /// </summary>
        void SetNodeAsReward(sSite site)
        {
            sketch.SetReward(site, true);
            sketch.SetSiteType(site, RouteNodeType.Quest);
            if (!rewardNode.Contains(site))
                rewardNode.Add(site);
        
        }

        #endregion
        #region Node types
        /// <summary>
        /// Also clears the reward flag, so a site retyped here stops being a reward. A quadrant of
        /// -1, as used for core and side forts, counts only toward the total in slot 0.
        /// </summary>
        void SetSiteTypeAndCount(sSite site,
                                 RouteNodeType nodeType,
                                 int quadrant=-1)
        {
           
            sketch.SetSiteType(site, nodeType);
            sketch.SetReward(site, false);
            if (!numNodeTypes.ContainsKey(nodeType))
                numNodeTypes.Add(nodeType, new int[config.contentQuadrants+1]);

            numNodeTypes[nodeType][0]++;
            if (quadrant >= 0)
                numNodeTypes[nodeType][1 + quadrant]++;

         
            if (nodeType == RouteNodeType.Fortification)
                fortificationNodes.Add(site);
        }
        /// <summary>
        /// The default quadrant of -1 reads slot 0, the route-wide total.
        /// </summary>
        int GetSpecialNodeCount(RouteNodeType type, int quadrant = -1)
        {
            if(!numNodeTypes.ContainsKey(type))
                return 0;
            return numNodeTypes[type][1 + quadrant];
        }
        /// <summary>
        /// Divides the start-to-end x span into contentQuadrants equal slices. For example, start
        /// 0, end 100 and 4 quadrants give slices of 25, so x 60 falls in quadrant 2. Sites beyond
        /// either end are clamped into the first or last quadrant.
        /// </summary>
        int GetQuadrant(sSite site)
        {
            float quadrantSize = (sketch.endSite.x - sketch.startSite.x) / config.contentQuadrants;
            return Mathf.Clamp(Mathf.FloorToInt((site.x - sketch.startSite.x) / quadrantSize), 0, config.contentQuadrants - 1);
        }
        #endregion

    }
}
