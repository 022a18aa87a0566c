/*
 * Drives a shop building's screen with two tabs: one buys the building's reward cards, the other
 * sells the convoy's cargo for Batteries, including a single action that sells all trash at once.
 * The tab buttons and the next/previous context inputs both go through ShowSellView, which fills
 * the chosen grid and toggles the panels and tab highlights. Each buy or sell changes the convoy
 * first, then hides the card view and plays a pooled vanish effect. isShowingCargoFX stays set
 * until that effect's done callback refreshes the grid, and while set it blocks further buys and
 * sells. OnCreate opens on the buy tab, and OnHidden releases the cargo grid and clears the flag.
 */
using System.Collections.Generic;
using System.Text;
using NowhereProphet.Conflict.Commands;
using NowhereProphet.Convoy;
using NowhereProphet.Convoy.Views;
using Nortevik.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace NowhereProphet.Travel.Views
{
    public class BuildingScreenShop : BuildingPopup, IInputResponder
    {
        [SerializeField] private Button btnBuyView = null;
        [SerializeField] private Button btnSellView = null;
        [SerializeField] private Image tabBuyView = null;
        [SerializeField] private Image tabSellView = null;

        [Header("Buy")]
        [SerializeField] private GameObject buyViewParent = null;
        [SerializeField] private RewardCardGridManager rewardGrid = null;

        [Space]
        [SerializeField] private GameObject noBuyDetails = null;
        [SerializeField] private Button foodValuableButton = null;
        [SerializeField] Image foodValuableImage = null;
        [SerializeField] TextMeshProUGUI foodValuableName = null;
        [SerializeField] TextMeshProUGUI foodValue = null;
        [SerializeField] TextMeshProUGUI foodCost = null;
        [SerializeField] Button buyFoodButton = null;

        [Header("Sell")]
        [SerializeField] private GameObject sellViewParent = null;
        [SerializeField] private CargoGridManager cargoGrid = null;

        [Space]
        [SerializeField] private ValuablesDetailsView valuablesDetailsPopup = null;

        [Space]
        [SerializeField] private GameObject noSellDetails = null;
        [SerializeField] private TextMeshProUGUI valuableList = null;
        [SerializeField] private Button trashAllButton = null;

        /// <summary>
        /// Set by ShowCargoVanishFX and cleared only by the two FX-done callbacks or OnHidden.
        /// While true, buying and selling return early, so a grid is not rebuilt mid-animation.
        /// </summary>
        private bool isShowingCargoFX;

        public override void Init()
        {
            base.Init();
            btnBuyView.onClick.AddListener(ShowBuyView);
            btnSellView.onClick.AddListener(ShowSellView);
            rewardGrid.Init();
            rewardGrid.onRewardActionTriggered += BuyCargo;
            cargoGrid.Init();
            cargoGrid.onCargoDetailsShown += HandleOnSellDetailsShown;
            cargoGrid.onCargoActionTriggered += SellCargo;
            trashAllButton.onClick.AddListener(SellAllTrash);
            noBuyDetails.SetActive(false);
        }

        public override void OnCreate(ScreenParams screenParams)
        {
            // The cargo grid is switched to sell mode and its filter refreshed before
            // base.OnCreate runs; afterwards the screen opens on the buy tab.
            cargoGrid.SetActionType(CargoGridManager.CargoActionType.Sell);
            cargoGrid.UpdateFilter();
            CampBackgroundView.Show(true);
            base.OnCreate(screenParams);
            ShowSellView(false);
        }

        public override void OnHidden(ScreenParams screenParams)
        {
            base.OnHidden(screenParams);
            cargoGrid.DeInit();
            // Clearing the flag here keeps the screen usable next time if it was hidden before an
            // effect reported completion.
            isShowingCargoFX = false;
        }

        public override void OnUncover(ScreenParams screenParams)
        {
            base.OnUncover(screenParams);
            // Cargo is reloaded on return only when the sell tab is showing, since the convoy's
            // cargo may have changed while another screen covered this one.
            if(cargoGrid.gameObject.activeInHierarchy)
            {
                cargoGrid.SetCargoData(true);
            }
        }

        private void ShowSellView()
        {
            ShowSellView(true);
        }

        private void ShowBuyView()
        {
            ShowSellView(false);
        }

        /// <summary>
        /// true shows the sell tab and false the buy tab. Only the tab being shown is refilled; the
        /// buy grid is filled from an array copy of the building's shopCards.
        /// </summary>
        private void ShowSellView(bool showSell)
        {
            if(showSell)
            {
                cargoGrid.SetCargoData(true);
            }
            else
            {
                rewardGrid.SetRewardData(building.shopCards.ToArray(), true);
            }
            buyViewParent.gameObject.SetActive(!showSell);
            sellViewParent.gameObject.SetActive(showSell);
            tabBuyView.gameObject.SetActive(!showSell);
            tabSellView.gameObject.SetActive(showSell);
        }

        private void OnEnable()
        {
            // Registration lasts while the component is enabled, with default(InputHelper.Button)
            // passed as the button argument.
            InputHelper.RegisterResponder(this, default(InputHelper.Button));
        }

        private void OnDisable()
        {
            InputHelper.DeRegisterResponder(this);
        }

        public void ButtonEvent(InputHelper.Button buttons)
        {
            // NextContext is checked first, so if both flags are set the sell tab wins.
            if (buttons.HasFlag(InputHelper.Button.NextContext))
            {
                ShowSellView(true);
            }
            else if (buttons.HasFlag(InputHelper.Button.PrevContext))
            {
                ShowSellView(false);
            }
        }

        private void BuyCargo(RewardCardView card)
        {
            if (card == null)
            {
                return;
            }
            if(isShowingCargoFX)
            {
                return;
            }
            RewardCard rewardCard = card.LinkedObject;
            // A purchase is refused unless the convoy reports it can activate the reward card;
            // activating the card is what applies the purchase to the convoy.
            if (rewardCard == null || !ConvoyHolder.Instance.CanActivateRewardCard(rewardCard))
            {
                return;
            }
            ConvoyHolder.Instance.ActivateRewardCard(rewardCard);
            // The card is removed from the building's own list, so it is gone after the grid
            // refresh in CargoVanishFXDoneBuy and on later visits.
            building.shopCards.Remove(rewardCard);
            SoundManager.PlaySfx("CargoPurchase");
            ShowCargoVanishFX(card.transform, true, true);
            rewardGrid.HideRewardDetails();
        }

        /// <summary>
        /// Called by the cargo grid with the shown cargo, or with null when nothing is selected.
        /// The trash panel appears only when no cargo is selected and the convoy holds trash, so
        /// UpdateTrashButton is always passed true here.
        /// </summary>
        private void HandleOnSellDetailsShown(Cargo cargo)
        {
            bool hasTrash = ConvoyHolder.Instance.HasValuables(Valuable.ValuableType.Trash);
            bool showTrashSell = cargo == null && hasTrash;
            noSellDetails.SetActive(showTrashSell);
            if(showTrashSell)
            {
                UpdateTrashButton(hasTrash);
            }
        }

        private void UpdateTrashButton(bool hasTrash)
        {
            valuableList.text = GetTrashDescription();
            trashAllButton.interactable = hasTrash;
        }

        /// <summary>
        /// Builds the trash panel text: one line per trash name with its count, or the
        /// nothing-to-sell line when the total is 0, followed by a blank line and the right-aligned
        /// total with a batteries style tag. For example, two trash items sharing one name give
        /// "2x" followed by that name's localised text. Trash whose sell values add up to 0 also
        /// shows as nothing to sell.
        /// </summary>
        private string GetTrashDescription()
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, int> trashCards = GetTrashCargo();
            int totalSell = trashCards.Count > 0 ? GetAllTrashValue() : 0;
            if (totalSell == 0)
            {
                sb.AppendLine(LocaStrings.nothingToSell);
            }
            else
            {
                foreach (var kvp in trashCards)
                {
                    sb.AppendLine($"{kvp.Value}x {Localizer.Get(kvp.Key)}");
                }
            }
            sb.AppendLine();
            sb.Append("<align=right>");
            sb.Append(LocaStrings.sellValue + ": ");
            sb.Append(totalSell.ToString());
            sb.Append("<style=batteries>");
            sb.Append("</align>");
            return sb.ToString();
        }

        /// <summary>
        /// Counts the convoy's trash valuables by GetName(). GetTrashDescription passes these names
        /// to Localizer.Get as keys.
        /// </summary>
        private Dictionary<string, int> GetTrashCargo()
        {
            Dictionary<string, int> result = new Dictionary<string, int>();
            for (int i = 0; i < ConvoyHolder.Instance.cargo.Count; i++)
            {
                Valuable valuable = ConvoyHolder.Instance.cargo[i] as Valuable;
                if (valuable == null || valuable.valuableType != Valuable.ValuableType.Trash)
                {
                    continue;
                }
                string name = valuable.GetName();
                if (result.ContainsKey(name))
                {
                    result[name]++;
                }
                else
                {
                    result.Add(name, 1);
                }
            }
            return result;
        }

        private int GetAllTrashValue()
        {
            Valuable valuable;
            int sellValue = 0;
            for (int i = 0; i < ConvoyHolder.Instance.cargo.Count; i++)
            {
                valuable = ConvoyHolder.Instance.cargo[i] as Valuable;
                if(valuable != null && valuable.valuableType == Valuable.ValuableType.Trash)
                {
                    sellValue += valuable.GetSellValue();
                }
            }
            return sellValue;
        }

        public void SellAllTrash()
        {
            // Both guards return before any change, so no Batteries are paid unless some trash
            // exists and no vanish effect is running.
            if (!ConvoyHolder.Instance.HasValuables(Valuable.ValuableType.Trash))
            {
                return;
            }
            if(isShowingCargoFX)
            {
                return;
            }
            Valuable valuable;
            // The total is taken before removal, since it is read from the same cargo list.
            int sellValue = GetAllTrashValue();
            ConvoyHolder.Instance.Batteries.Value += sellValue;
            // Walking backwards keeps the index valid if removing an item shrinks the cargo list.
            for (int i = ConvoyHolder.Instance.cargo.Count - 1; i >= 0; i--)
            {
                valuable = ConvoyHolder.Instance.cargo[i] as Valuable;
                if (valuable != null && valuable.valuableType == Valuable.ValuableType.Trash)
                {
                    ConvoyHolder.Instance.RemoveCargo(valuable);
                }
            }
            // Trash card views are found by their linked valuable, and inactive views are skipped.
            // Only the first matching view subscribes to the done callback, which then refreshes
            // the grid once for all of them.
            List<CargoCard> cards = cargoGrid.GetAllCargoCardViews();
            bool subscribeAnim = true;
            for(int i = 0; i < cards.Count; i++)
            {
                if(!cards[i].isActiveAndEnabled)
                {
                    continue;
                }
                valuable = cards[i].LinkedObject as Valuable;
                if (valuable != null && valuable.valuableType == Valuable.ValuableType.Trash)
                {
                    ShowCargoVanishFX(cards[i].transform, subscribeAnim, false);
                    rewardGrid.HideRewardDetails();
                    subscribeAnim = false;
                }
            }
            SoundManager.PlaySfx("CargoSellMultiple");
            // Passing null re-evaluates the trash panel against the cargo left after removal.
            HandleOnSellDetailsShown(null);
            //Only refresh immediately if no fx was played, otherwise cargoGrid callback will do it
            if (subscribeAnim)
            {
                cargoGrid.SetCargoData(false);
            }
        }

        private void SellCargo(CargoCard card)
        {
            // Cargo with a sell value of 0 or less cannot be sold.
            if (card == null || card.LinkedObject == null || card.LinkedObject.GetSellValue() <= 0)
            {
                return;
            }
            if (isShowingCargoFX)
            {
                return;
            }
            // The convoy performs the sale; this view only hides the card and plays the effect.
            ConvoyHolder.Instance.SellCargo(card.LinkedObject);
            SoundManager.PlaySfx("CargoSell");
            ShowCargoVanishFX(card.transform, true, false);
            cargoGrid.HideCargoDetails();
        }

        /// <summary>
        /// purchase picks the add or the remove effect prefab. subscribe wires the matching done
        /// callback, which is the only path besides OnHidden that clears isShowingCargoFX. The
        /// card's own object is hidden at once, so it vanishes under the effect before the grid is
        /// rebuilt.
        /// </summary>
        private void ShowCargoVanishFX(Transform card, bool subscribe, bool purchase)
        {
            isShowingCargoFX = true;
            GameObject cargoVanish = PrefabPoolManager.Get(purchase ? "FX/TravelFX/FXCargoVanishAdd" : "FX/TravelFX/FXCargoVanishRemove");
            cargoVanish.transform.SetParent(card.parent);
            cargoVanish.transform.position = card.position;
            cargoVanish.transform.localScale = Vector3.one;
            cargoVanish.gameObject.SetActive(true);
            card.gameObject.SetActive(false);
            if (subscribe)
            {
                FXCommunicator fxCom = cargoVanish.GetComponent<FXCommunicator>();
                if (purchase)
                {
                    fxCom.InitCallbacks(null, CargoVanishFXDoneBuy);
                }
                else
                {
                    fxCom.InitCallbacks(null, CargoVanishFXDoneSell);
                }
            }
        }

        /// <summary>
        /// Runs when the sell effect finishes: it clears the flag so buying and selling work again,
        /// and rebuilds the cargo grid.
        /// </summary>
        private void CargoVanishFXDoneSell()
        {
            isShowingCargoFX = false;
            cargoGrid.SetCargoData(false);
        }
        /// <summary>
        /// Runs when the buy effect finishes: it refreshes the buy grid from the building's
        /// remaining shop cards.
        /// </summary>
        private void CargoVanishFXDoneBuy()
        {
            isShowingCargoFX = false;
            rewardGrid.SetRewardData(building.shopCards.ToArray(), false);
        }
    }
}
