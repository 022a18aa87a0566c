/*
 * Shop variant of the card button. It raises the visuals 22 units to leave room for the cost text,
 * and always builds a Follower, optionally filled from a spawn definition. It colors the cost
 * white or with the warning color depending on whether the convoy stat covers it. canPay is
 * recomputed on every SetCost, and UpdateCost re-checks it against the stored buyable.
 */
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;
using NowhereProphet.Convoy;
using NowhereProphet.AssetPrototypes;

namespace NowhereProphet.Cards
{
    public class CardViewButtonBuyable : CardViewButton
    {
        private CardAssetLinkBuyable cardBuyable;
        public bool canPay;

        public TextMeshProUGUI costText;

        private const float yOffsetVisuals = 22.0f;

        public override void Init()
        {
            base.Init();
            RectTransform trans = cardVisuals.transform as RectTransform;
            trans.anchoredPosition = new Vector2(0.0f, yOffsetVisuals);
        }

        public bool IsCardBuyable(CardAssetLinkBuyable cardBuyable)
        {
            return this.cardBuyable == cardBuyable;
        }

        public void SetCardBuyable(CardAssetLinkBuyable cardBuyable)
        {
            this.cardBuyable = cardBuyable;

            Follower follower;

            // Both branches create a Follower, so SetCard always receives one and always redraws.
            // The definition overrides wounds only when nonzero and the name only when non-empty.
            if (cardBuyable.followerDef != null)
            {
                follower = new Follower();

                if (cardBuyable.followerDef.followerWounds != 0)
                {
                    follower.wounds = cardBuyable.followerDef.followerWounds;
                }

                if (!string.IsNullOrEmpty(cardBuyable.followerDef.followerName))
                {
                    follower.name = cardBuyable.followerDef.followerName;
                }
            }
            else
            {
                follower = new Follower();
            }

            SetCard(cardBuyable.Asset, follower);
            SetCost(cardBuyable.cost);
        }

        public void UpdateCost()
        {
            if (cardBuyable != null)
            {
                SetCost(cardBuyable.cost);
            }
        }

        public void SetCost(int cost, ConvoyStat stat = ConvoyStat.Batteries)
        {
            // For example, with 5 Batteries a cost of 5 gives canPay true, while a cost of 6 gives
            // false and the warning color.
            canPay = ConvoyHolder.Instance.GetStat(stat) >= cost;
            costText.text = LocaStrings.GetNumIconForConvoyStatChange(stat, cost);
            costText.color = canPay ? Color.white : Config.warningColor;
        }

        public int GetCost()
        {
            // Returns 0 before any buyable has been set.
            return (cardBuyable != null) ? cardBuyable.cost : 0;
        }

        public FollowerSpawnDefinition GetFollowerDef()
        {
            return (cardBuyable != null) ? cardBuyable.followerDef : null;
        }
    }
}
