/*
 * Event node holding, in eventName, the name of another event to trigger.
 */
namespace NowhereProphet.GameEvents.Data
{
	using NowhereProphet;
	using UnityEngine;

	[System.Serializable]
	public class TriggerEventNodeData : NodeData
	{
		public string eventName = string.Empty;

		public TriggerEventNodeData()
		{
			Name = "Trigger Event";
		}
	}
}
