namespace NowhereProphet.GameEvents.Data
{
	using NowhereProphet;
	using UnityEngine;
	using Utility;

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
