/*
 * Convoy loadout that adds a preview image, follower cards, follower definitions and perks; the
 * cards and perks are private serialized fields whose getters return the arrays themselves.
 */
using UnityEngine;

namespace NowhereProphet.AssetPrototypes
{
	public class LoadoutConvoyData : LoadoutBaseData
	{
		public Sprite previewImage;
		[SerializeField]
		private CardFollower[] followerCards = new CardFollower[0];
		public FollowerLoadoutDefinition[] followerDefinitions;
		[SerializeField]
		private LoadoutPerk[] perks;

		public CardFollower[] GetFollowerCards()
		{
			return followerCards;
		}

		public LoadoutPerk[] GetPerks()
		{
			return perks;
		}
	}
}
