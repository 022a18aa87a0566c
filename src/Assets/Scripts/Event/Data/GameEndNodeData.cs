/*
 * Event node marking the end of the game, storing the GameOverReason it carries.
 */
namespace NowhereProphet.GameEvents.Data
{
	using NowhereProphet;
	using UnityEngine;

	[System.Serializable]
	public class GameEndNodeData : NodeData
	{
		public GameOverReason gameOverReason;
		
		public GameEndNodeData()
		{
			Name = "GameEnd";
		}
	}
}
