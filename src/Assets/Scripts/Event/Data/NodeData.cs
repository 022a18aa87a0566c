/*
 * Base for all event graph nodes. Each node gets a fresh GUID string as its id when created,
 * serialized so it persists, plus outgoing node ids and an editor position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NowhereProphet.GameEvents.Data
{
	[System.Serializable]
	public abstract class NodeData
	{
		public string Name;
		[SerializeField] protected string id = Guid.NewGuid().ToString();

		public string Id
		{
			get { return id; }
		}
		
		[HideInInspector] public List<string> OutGoingNodes = new List<string>();
		[HideInInspector] public Vector2 nodePos;

		protected NodeData()
		{
		}
	}
}
