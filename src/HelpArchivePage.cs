/*
 * Asset describing one help page: a localized title and a list of points, each with its own
 * localized title and description, an optional sprite and a tint that defaults to white.
 */
using System;
using UnityEngine;
using Nortevik.Localization;

namespace NowhereProphet.AssetPrototypes
{
	public class HelpArchivePage : ScriptableObject
	{
		[Serializable]
		public class Point
		{
			[LocalizerKey(1)]
			public string title = string.Empty;
			[LocalizerKey(5)]
			public string description;
			public Sprite image;
			public Color imageColor = Color.white;
		}

		[LocalizerKey(1)]
		public string title;
		public Point[] points = new Point[0];
	}
}
