/*
 * Init must run first: it replaces the serialized prefab reference with an instance parented here.
 * SetCardFromFollower then builds a BoardCard from the follower's linked card asset. followerUID
 * holds the uid of the follower being shown.
 */
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Views;
using UnityEngine;

namespace NowhereProphet.Convoy.Views
{
    public class CardFollowerView : MonoBehaviour
    {
        [SerializeField] private CardViewVisuals cardVisuals;
        [SerializeField] private Vector3 visualsScale = Vector3.one;

        /// <summary>
        /// -1 marks an empty view; CardFollowerViewInteractive ignores clicks and hover while the
        /// value is negative.
        /// </summary>
        private int followerUID = -1;

        public virtual void Init()
        {
            cardVisuals = Instantiate(cardVisuals, transform);
            cardVisuals.transform.localPosition = Vector3.zero;
            cardVisuals.transform.localScale = visualsScale;
        }

        public virtual void SetCardFromFollower(Follower follower)
        {
            followerUID = follower.uid;
            Card card = follower.cardLink.Asset;
            cardVisuals.SetCard(new BoardCard(card, follower, 0, card.deckType));
        }

        public void OverrideWounds(int wounds)
        {
            cardVisuals.ShowWounds(wounds);
        }

        public virtual void ClearCard()
        {
            followerUID = -1;
            cardVisuals.SetCard(null);
        }

        protected CardViewVisuals CardVisuals
        {
            get { return cardVisuals; }
        }

        public int GetFollowerUID()
        {
            return followerUID;
        }
    }
}
