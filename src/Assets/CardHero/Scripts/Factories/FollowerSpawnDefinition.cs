/*
 * Serializable description of a follower to spawn: name, wounds and flag. The card constructor
 * fills only the name, which is generated from the card's gender and tag and whether its rarity is
 * anything but Common.
 */
using System;
using NowhereProphet.AssetPrototypes;

namespace NowhereProphet.Convoy
{
    [Serializable]
    public class FollowerSpawnDefinition
    {
        public string followerName;
        public int followerWounds;
        public string followerFlag;

        public FollowerSpawnDefinition()
        { }

        public FollowerSpawnDefinition(CardFollower card)
        {
            followerName = NameGenerator.GetFollowerName(card.gender, card.rarity != Rarity.Common, card.cardTag);
        }
    }
}
