/*
 * Serializable talent choice that offers a card a number of times, once by default, and takes its
 * display name from that card.
 */
using System;
using NowhereProphet.AssetPrototypes;

namespace NowhereProphet.Convoy
{
	[Serializable]
	public class TalentOption
	{
		public Card card;
		public int cardCount = 1;

		public string GetDisplayName()
		{
			return card.GetDisplayName();
		}
	}
}
