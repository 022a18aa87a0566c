/*
 * Builds the random events for one road. GetRandomSteps asks GetNumEvents for a count based on the
 * road's length and quality, then asks GetRandomEventTypes for that many weighted types. It then
 * places each event on a different step. All randomness comes from the System.Random handed to the
 * constructor.
 */
using UnityEngine;
using System.Collections.Generic;
using NowhereProphet.GameEvents;
namespace NowhereProphet.Travel.RouteGeneration
{
    public class RouteGeneratorContentRoads
    {
        System.Random rnd;

        public RouteGeneratorContentRoads(System.Random rnd)
        {
            this.rnd = rnd;
        }

        public List<RouteStep> GetRandomSteps(RouteRoad road)
        {
            List<int> stepPos = new List<int>();
            List<RouteStep> steps = new List<RouteStep>();


            int numEvents = GetNumEvents(road);
            GameEventType[] eventTypes = GetRandomEventTypes(numEvents);

            for (int i = 0; i <road.numSteps; i++)
                stepPos.Add(i);

            // Shuffling the indices 0 to numSteps-1 and taking the first numEvents of them gives
            // each event a different step position.
            stepPos.Shuffle(rnd);

            for (int i = 0; i < numEvents;i++)
            {
                RouteStep step = new RouteStep();
                step.position = stepPos[i];
                step.eventType = eventTypes[i];
                steps.Add(step);
            }
            return steps;

        }

        int GetNumEvents(RouteRoad road)
        {
            float eventAmount=0;


            switch (road.quality)
            {
                case RouteQuality.Great:
                    // A smaller divisor gives more events per unit of length. For example, a Great
                    // road of length 600 with a roll of 0.5 gives lerp(6, 5, 0.5) = 5.5.
                    eventAmount = Mathf.Lerp(road.length / 100f, road.length / 120f, (float)rnd.NextDouble());
                    break;
                case RouteQuality.Medium:
                    eventAmount = Mathf.Lerp(road.length / 150f, road.length / 200f, (float)rnd.NextDouble());
                    break;
                case RouteQuality.Poor:
                    eventAmount = Mathf.Lerp(road.length / 150f, road.length / 200f, (float)rnd.NextDouble());
                    break;
            }

            // Adds noise in [-0.2, 0.2) and scales by 0.35, so 5.5 becomes 1.925, which floors to
            // 1. The check below then adds a second event with chance 0.925, so the expected count
            // matches the fractional amount. A negative amount yields 0, and the check cannot add
            // one. Quality values other than the three cases start from 0.
            eventAmount += -0.2f + (float)rnd.NextDouble() * 0.4f;
            eventAmount *= 0.35f;
            int numEvents = Mathf.Max(0,Mathf.FloorToInt(eventAmount));
            if (rnd.NextDouble() <= eventAmount-numEvents)
                numEvents++;

            return numEvents;
        }

        GameEventType[] GetRandomEventTypes(int numEvents)
        {
            // These weights total 40, so the first pick is 15% Encounter, 75% Negative, 5% Mixed
            // and 5% Fluff.
            float encounterChance = 6f;
            float negativeChance = 30f;
            float mixedChance = 2f;
            float fluffChance = 2f;

            GameEventType[] types = new GameEventType[numEvents];
            GameEventType type;
            for (int i = 0; i < numEvents; i++)
            {
                // The local roll shadows the field. Each weight is subtracted from it in turn
                // until it falls inside one bucket.
                float rnd = (float)this.rnd.NextDouble()*(encounterChance+negativeChance+mixedChance+fluffChance);
                if (rnd < encounterChance)
                {
             
                    type = GameEventType.Encounter;
                    // Halving the weight makes each further Encounter half as likely relative to
                    // its previous share.
                    encounterChance *= 0.5f;
                }
                else if ((rnd -= encounterChance) < negativeChance)
                {
                 
                    type = GameEventType.Negative;
                    negativeChance *= 0.5f;
                }
                else if ((rnd -= negativeChance) < mixedChance)
                {
        
                    type = GameEventType.Mixed;
                    // With a weight of zero the comparison can no longer succeed, so Mixed appears
                    // at most once per road.
                    mixedChance = 0;
                }
                else
                {

                    type = GameEventType.Fluff;
                    // Zeroing removes Fluff's share of later rolls.
                    fluffChance = 0;
                }
                types[i] = type;
            }
            return types;

        }
    }
}
