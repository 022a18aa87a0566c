/*
 * Holds a convoy follower's persistent data: its card link, type, name, wound count, flag and deck
 * status. InitFollower fills a new follower from a follower card and an optional spawn definition,
 * taking the join day from the convoy and a random sort value and sprite. Wounds run from -1,
 * which marks a blessed follower, up to Config.woundsToKill, which marks it mortally wounded.
 * ChangeWounds and GetCappedWounds keep wounds in that range.
 */
using System;
using NowhereProphet.AssetPrototypes;

namespace NowhereProphet.Convoy
{
    [Serializable]
    public class Follower
    {
        private const int numSprites = 16;

        public int uid;
        public string name;
        public CardAssetLink cardLink;
        public FollowerType followerType = FollowerType.Human;
        public int wounds;
        public string flag = string.Empty;

        public bool isAlive = true;
        public bool isNew = true;
        public bool isInDeck;
        public bool isFavorite;
        public bool isDiscarded;

        public int joinDay;
        public float randomSort;
        public int spriteIndex;

        public Follower() { }

        public Follower(int uid)
        {
            this.uid = uid;
        }

        public void InitFollower(CardFollower card, FollowerSpawnDefinition definition = null)
        {
            cardLink = new CardAssetLink(card);
            followerType = GetFollowerType(card.cardTag);

            joinDay = ConvoyHolder.Instance.GetDay();
            randomSort = UnityEngine.Random.value;
            // Random.Range with int arguments excludes the upper bound, so the index is 0 to 15.
            spriteIndex = UnityEngine.Random.Range(0, numSprites);

            // A non-empty definition name wins; otherwise a name is generated, with any rarity
            // other than Common passed as true.
            if (definition != null && !string.IsNullOrEmpty(definition.followerName))
                name = definition.followerName;
            else
                name = NameGenerator.GetFollowerName(card.gender, card.rarity != Rarity.Common, card.cardTag);

            if (definition != null)
            {
                wounds = definition.followerWounds;

                // An empty definition flag keeps the default empty flag.
                if (!string.IsNullOrEmpty(definition.followerFlag))
                    flag = definition.followerFlag;
            }
        }

        private static FollowerType GetFollowerType(CardTag cardTag)
        {
            switch (cardTag)
            {
                case CardTag.BEAST:
                    return FollowerType.Beast;
                case CardTag.DRONE:
                    return FollowerType.Drone;
                case CardTag.CONSTRUCT:
                    return FollowerType.Construct;
                case CardTag.OBSTACLE:
                    return FollowerType.Obstacle;
                default:
                    // Any tag other than the four listed yields a human follower.
                    return FollowerType.Human;
            }
        }

        public bool IsBeast()
        {
            return followerType == FollowerType.Beast;
        }

        public bool IsDrone()
        {
            return followerType == FollowerType.Drone;
        }

        public bool HasFlag(string flag)
        {
            // Both sides are trimmed, so surrounding spaces don't matter; an empty stored flag
            // never matches.
            return !string.IsNullOrEmpty(this.flag) && this.flag.Trim() == flag.Trim();
        }

        public int GetCappedWounds()
        {
            return UnityEngine.Mathf.Clamp(wounds, -1, Config.woundsToKill);
        }

        public bool CanChangeWounds(int change)
        {
            // A zero change is never allowed, and a follower at 0 or -1 wounds can't lose wounds.
            if (change > 0)
                return wounds < Config.woundsToKill;

            if (change < 0)
                return wounds > 0;

            return false;
        }

        public void ChangeWounds(int change)
        {
            // With woundsToKill 3, for example, wounds 2 plus 5 becomes 3, and 0 minus 4 becomes
            // -1.
            wounds = UnityEngine.Mathf.Clamp(wounds + change, -1, Config.woundsToKill);
        }

        public bool IsMortallyWounded()
        {
            return wounds >= Config.woundsToKill;
        }

        public bool IsBlessed()
        {
            return wounds < 0;
        }

        public void Bless(bool isBlessed)
        {
            // Unblessing resets only a negative count to 0 and leaves existing wounds as they are.
            if (isBlessed)
                wounds = -1;
            else if (wounds < 0)
                wounds = 0;
        }

        public void Kill()
        {
            isAlive = false;
            // A killed follower is also taken out of the deck.
            isInDeck = false;
        }
    }
}
