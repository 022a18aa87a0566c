/*
 * Describes a tutorial topic as an asset with a screen position and an array of points. Each point
 * has a face animation, an image, localized text and an optional marker rectangle.
 */
using System;
using UnityEngine;
using Nortevik.Localization;

namespace NowhereProphet.AssetPrototypes
{
	[System.Serializable]
	public class TutorialTopic : ScriptableObject
	{
		public enum Position
		{
			Top,
			Middle,
			Bottom,
		}

		[Serializable]
		public class TutorialPoint
		{
			public enum FaceAnim
			{
				Information,
				Instruction,
				Important,
				Happy,
				Scared,
				Fighty,
			}

			public FaceAnim faceFrame;
			public Sprite image;
			[LocalizerKey(5)]
			public string description;

			public bool hasMarker;
			public Vector2 markerAnchor;
			public Vector2 markerOffset;
			public Vector2 markerSize;
		}
		
		public Position displayPos;
		public TutorialPoint[] points;

		public static TutorialTopic GetTopic(string name)
		{
			// Loads the asset from the Resources folder under Tutorials/. A missing asset logs a
			// warning and returns null, so callers must check the result.
			TutorialTopic asset = Resources.Load<TutorialTopic>("Tutorials/" + name);

			if (asset == null)
				Debug.LogWarning("[TutorialTopicNew] Can't find content with name " + name + "!");

			return asset;
		}
	}
}
