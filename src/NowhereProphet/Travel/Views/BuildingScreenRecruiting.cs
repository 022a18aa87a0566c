/*
 * Runs a recruiting building's screen, where the followers the building offers are shown on
 * paginated cards and bought with the convoy's Batteries. Selecting a card goes through
 * HandleOnCardClicked, which prepares the buy button. Both clicking the selected card again and
 * pressing the button lead to BuySelectedCard. A purchase pays the cost, adds the follower to the
 * convoy, removes the entry from the building's own followerCards list and rebuilds the pages from
 * that list. The building's list is therefore the state this view mirrors, and the building is
 * disabled once its last follower is recruited.
 */
using NowhereProphet.Cards;
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Convoy;
using NowhereProphet.Convoy.Views;
using NowhereProphet.Conflict.Views;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using NowhereProphet.Progress;
using NowhereProphet.FX;

namespace NowhereProphet.Travel.Views
{
    public class BuildingScreenRecruiting : BuildingPopup
    {
        [Header("Recruiting Buttons")]
        [SerializeField] private TextMeshProUGUI recruitingFaction = null;
        [SerializeField] private PaginatedCardBuyableView paginatedCards = null;
        [SerializeField] private TextMeshProUGUI btnCost = null;
        [SerializeField] private Button btnBuy = null;
        [SerializeField] private TextMeshProUGUI btnText = null;

        public override void Init()
        {
            base.Init();
            // The card list is initialised and subscribed before the manual call below, which puts
            // the buy button in its no-selection state: disabled, with an empty cost and the
            // select-card hint.
            paginatedCards.Init();
            paginatedCards.onCardSelected += HandleOnCardClicked;
            paginatedCards.EnableInteraction(true);
            btnBuy.onClick.AddListener(BuySelectedCard);
            HandleOnCardClicked(null, true);
        }

        public override void SetBuilding(Building building)
        {
            // Assigning the same building again returns early, so the card pages are not rebuilt
            // and the current page and selection survive.
            if(building == this.building)
            {
                return;
            }
            base.SetBuilding(building);
            UpdateView();
        }

        public override void OnCreate(ScreenParams screenParams)
        {
            base.OnCreate(screenParams);
            CampBackgroundView.Show(true);
        }

        private void UpdateView()
        {
            // Only minor buildings show a faction label; for major buildings the label is hidden
            // and its text blanked.
            recruitingFaction.gameObject.SetActive(!building.isMajor);
            recruitingFaction.text = building.isMajor ? string.Empty : LocaStrings.GetFactionName(building.faction);
            paginatedCards.SetData(GetFollowerCards());
        }

        /// <summary>
        /// hasChanged separates a new selection from a repeat click on the card already selected. A
        /// new selection only refreshes the button. A repeat click buys at once when the card is
        /// affordable and otherwise plays a refusal sound. For example, with 5 Batteries and a cost
        /// of 7, the button is disabled and the cost appears in the warning colour, and clicking
        /// that card again only plays UIClickNegative. A null card clears the button only when the
        /// selection changed.
        /// </summary>
        private void HandleOnCardClicked(CardViewButtonBuyable cardView, bool hasChanged)
        {
            if (cardView == null)
            {
                if(hasChanged)
                {
                    btnBuy.interactable = false;
                    btnCost.text = string.Empty;
                    btnText.text = LocaStrings.recruitingHintSelectCard;
                }
                return;
            }
            int cost = cardView.GetCost();
            bool isAffordable = ConvoyHolder.Instance.Batteries.Value >= cost;
            if (hasChanged)
            {
                btnBuy.interactable = isAffordable;
                btnCost.color = isAffordable ? Color.white : Config.warningColor;
                btnCost.text = LocaStrings.GetNumIconForConvoyStatChange(ConvoyStat.Batteries, cost);
                btnText.text = LocaStrings.recruitingHintAddCard;
            }
            else if(isAffordable)
            {
                BuySelectedCard();
            }
            else
            {
                SoundManager.PlaySfx("UIClickNegative");
            }
        }

        private void BuySelectedCard()
        {
            // isBusy comes from the base popup and blocks purchases while set. Affordability is
            // checked by the callers: the buy button is interactable, and the repeat-click path
            // calls here, only when Batteries cover the cost.
            if(isBusy)
            {
                return;
            }
            CardViewButtonBuyable cardView = paginatedCards.GetSelectedCardView();
            if(cardView == null)
            {
                return;
            }
            CardFollower card = cardView.GetCard() as CardFollower;
            if(card == null)
            {
                return;
            }
            FollowerSpawnDefinition followerDef = cardView.GetFollowerDef();
            int cost = cardView.GetCost();
            ConvoyHolder.Instance.Batteries.Value -= cost;
            ConvoyHolder.Instance.AddFollowers(new CardFollower[] { card }, new FollowerSpawnDefinition[] { followerDef });
            // Only the first entry that the selected view reports as buyable is removed, so one
            // purchase takes one copy even when the building lists duplicates.
            for(int i = 0; i < building.followerCards.Count; i++)
            {
                if(cardView.IsCardBuyable(building.followerCards[i]))
                {
                    building.followerCards.RemoveAt(i);
                    break;
                }
            }
            SoundManager.PlaySfx("CardLearned");
            GameAnalytics.CardRecruited(card);
            TriggerDeckAnim(cardView);
            // The pages are rebuilt from the shortened list, then animated, and their cost labels
            // are refreshed, since the Batteries just spent may leave other cards unaffordable.
            paginatedCards.SetData(GetFollowerCards());
            paginatedCards.UpdateCurrentPageWithAnim();
            paginatedCards.UpdateAllCosts();
            if(building.followerCards.Count == 0)
            {
                building.Disable(true);
            }
        }

        private CardAssetLinkBuyable[] GetFollowerCards()
        {
            return building.followerCards.ToArray();
        }

        private void TriggerDeckAnim(CardViewButton cardView)
        {
            // The add-to-convoy effect is taken from the pool, parented beside the card, and
            // positioned and scaled to match its visuals. Nothing is shown if the pool returns
            // null.
            GameObject obj = PrefabPoolManager.Get("FX/TravelFX/FXCardAddToConvoy");
            if (obj != null)
            {
                obj.transform.SetParent(cardView.transform.parent);
                obj.transform.position = cardView.cardVisuals.transform.position;
                obj.transform.localScale = cardView.visualsScale;
                obj.gameObject.SetActive(true);
            }
        }

        private void SpawnRareEffect(CardViewButton cardView, Rarity rarity)
        {
            GameObject rareFX = PrefabPoolManager.Get(FXDictionary.FXname.CARD_SELECT_BIG);
            rareFX.transform.SetParent(cardView.transform.parent);
            rareFX.transform.position = cardView.cardVisuals.transform.position;
            rareFX.transform.localScale = cardView.visualsScale;
            FXColorSetter rarityColorSetter = rareFX.GetComponent<FXColorSetter>();
            if (rarityColorSetter != null)
            {
                rarityColorSetter.SetColor(Config.GetCardRarityColor(rarity, false));
            }
            rareFX.gameObject.SetActive(true);
        }
    }
}
