/*
 * Random branching node: resultWeights[i] is the relative weight of OutGoingNodes[i], so both
 * lists must line up.
 */
using System.Collections.Generic;
using UnityEngine;

namespace NowhereProphet.GameEvents.Data
{
	[System.Serializable]
	public class RandomNodeData : NodeData
	{
		public bool showChance;
		public List<float> resultWeights = new List<float>();
		
		public RandomNodeData()
		{
			Name = "Random";
		}

		/// <summary>
		/// Scales a roll by the weight total, then walks the weights and subtracts each in turn.
		/// Example: weights 1 and 3 with a roll of 0.5 give 2, which exceeds 1, leaves 1 and lands
		/// on the second branch. The last branch catches rounding leftovers.
		/// </summary>
		public string GetRandomOutgoingNodeId(System.Random rnd)
		{
			float totalWeight = GetTotalWeight();
			float rndValue = (float)rnd.NextDouble() * totalWeight;
			for (int i = 0; i < resultWeights.Count; i++)
			{
				if (rndValue<=resultWeights[i])
				{
					return OutGoingNodes[i];
				}
				rndValue -= resultWeights[i];
			}
			return OutGoingNodes[resultWeights.Count - 1];
		}
		
		private float GetTotalWeight()
		{
			float totalWeight = 0;
			for (int i = 0; i < resultWeights.Count; i++)
			{
				totalWeight += resultWeights[i];
			}
			return totalWeight;
		}

		public float GetChance(int option = 0)
		{
			return resultWeights[option] / GetTotalWeight();
		}
	}
}
