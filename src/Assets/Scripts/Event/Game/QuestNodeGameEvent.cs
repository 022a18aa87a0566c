/*
 * Serializable settings for a quest event: an event id, a localised hint key, a minimum node
 * distance and a flag for the target node.
 */
using System;
using NowhereProphet.AssetPrototypes;
using Nortevik.Localization;
using UnityEngine.Serialization;

[Serializable]
public class QuestNodeGameEvent
{
	public string gameEventID;
	[LocalizerKey] public string nodeHint;
	public int minNodeDistance;
	public bool legalOnTargetNode;
}
