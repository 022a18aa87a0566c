/*
 * Renders one RewardCard as a clickable grid cell: its name, its image, a value figure with an
 * icon, and a shop cost tinted by whether the convoy's batteries cover it. Setting a card through
 * SetLinkedObject redraws everything via UpdateButton. A null or illegal card blanks the main
 * fields and deactivates the whole GameObject, so such slots disappear from the grid. Pointer
 * clicks and submit events both raise onCardSelected with this view for the owning grid.
 * UpdateCost can also be run on its own to refresh the cost tint without redrawing the rest.
 */
using System;
using UnityEngine;
using NowhereProphet.Convoy;
using NowhereProphet.Views;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace NowhereProphet.Travel.Views
{
    public class RewardCardView : LinkedObjectButton<RewardCard>
    {
        /// <summary>
        /// Highlight state for hover, grid highlight and active marking is delegated to this
        /// component.
        /// </summary>
        [SerializeField] private SimpleOutline outline;
        [SerializeField] private TextMeshProUGUI cardName;
        [SerializeField] private Image cardImage;                // What is displayed, i.e. equipment and loot icons
        [SerializeField] private TextMeshProUGUI valueText;   // Value of resources/when upgraded we could show a change to vehicle value
        [SerializeField] private Image valueIcon;             // Resource icon (if any)
        [SerializeField] private GameObject shopCost;
        [SerializeField] private TextMeshProUGUI shopCostText;
        [SerializeField] private Image shopCostIcon;

        /// <summary>
        /// Small value icons picked by the GetResourceTypeSprite overloads. Stats map to food,
        /// batteries and follower; valuables to comfort and trash; equipment item types to weapon
        /// (Tool), armor and misc (Gear).
        /// </summary>
        public Sprite iconFood;
        public Sprite iconComfort;
        public Sprite iconTrash;
        public Sprite iconBatteries;
        public Sprite iconFollower;
        public Sprite iconEquipWeapon;
        public Sprite iconEquipArmor;
        public Sprite iconEquipMisc;

        /// <summary>
        /// Large card image used for Batteries stat changes in place of the card's own sprite.
        /// </summary>
        public Sprite imageBatteries;

        /// <summary>
        /// Raised with this view on both pointer click and submit.
        /// </summary>
        public event Action<RewardCardView> onCardSelected;

        //---------
        // BASE
        //---------

        // Write card into text fields
        public override void SetLinkedObject(RewardCard rewardCard)
        {
            // The base stores the card first, because UpdateButton reads it back through
            // LinkedObject.
            base.SetLinkedObject(rewardCard);
            UpdateButton();
        }

        public void UpdateButton()
        {
            // Update button if card isn't legal 
            if (LinkedObject == null || !LinkedObject.IsLegal())
            {
                // The shop cost block is left as it was, but it is hidden together with the object
                // below.
                cardImage.sprite = null;
                cardName.text = string.Empty;
                valueText.text = string.Empty;
                valueIcon.sprite = null;

                // Only the end of a successful UpdateButton reactivates the object, so it stays
                // hidden until a legal card is set.
                gameObject.SetActive(false);

                return;
            }

            cardName.text = LinkedObject.GetName();
            cardImage.sprite = GetImage();
            // Views can be given different cards over time. Non-equipment cards are reset to white
            // so an earlier equipment tint does not carry over.
            if (LinkedObject.type == RewardCard.Type.Equipment)
            {
                cardImage.color = LinkedObject.equipment.GetHueColor();
            }
            else
            {
                cardImage.color = Color.white;
            }

            // Each branch sets text, color, sprite and active state for both value widgets, so
            // nothing from a previously shown card remains.
            switch (LinkedObject.type)
            {
                case RewardCard.Type.Valuable:
                    {
                        valueText.gameObject.SetActive(true);
                        valueText.text = LinkedObject.valuable.GetValue().ToString();
                        // Text and icon share the card's rarity color.
                        valueText.color = Config.GetCardRarityColor(LinkedObject.rarity, true);
                        valueIcon.color = valueText.color;
                        valueIcon.gameObject.SetActive(true);
                        valueIcon.sprite = GetResourceTypeSprite((LinkedObject.valuable.valuableType));
                        break;
                    }

                case RewardCard.Type.StatChange:
                    {
                        valueText.gameObject.SetActive(true);
                        // Shows the stat change amount. The icon follows the stat; a stat without
                        // a mapped sprite leaves the icon active but with a null sprite.
                        valueText.text = LinkedObject.statChange.change.ToString();
                        valueText.color = Config.GetCardRarityColor(LinkedObject.rarity, true);
                        valueIcon.color = valueText.color;
                        valueIcon.gameObject.SetActive(true);
                        valueIcon.sprite = GetResourceTypeSprite((LinkedObject.statChange.stat));
                        break;
                    }

                case RewardCard.Type.Follower:
                    {
                        valueText.gameObject.SetActive(true);
                        // Shows how many follower cards the reward holds; for example, 3 cards
                        // shows "3" with the follower icon.
                        valueText.text = LinkedObject.followerCards.Length.ToString();
                        valueText.color = Config.GetCardRarityColor(LinkedObject.rarity, true);
                        valueIcon.color = valueText.color;
                        valueIcon.gameObject.SetActive(true);
                        valueIcon.sprite = iconFollower;
                        break;
                    }

                case RewardCard.Type.Equipment:
                    {
                        valueText.gameObject.SetActive(false);
                        valueText.text = null;
                        valueText.color = Color.white;
                        // Equipment shows no number. The icon is tinted by the equipment's own
                        // rarity rather than the card's rarity, and its sprite follows the item
                        // type.
                        valueIcon.color = Config.GetCardRarityColor(LinkedObject.equipment.GetRarity(), true);
                        valueIcon.gameObject.SetActive(true);
                        valueIcon.sprite = GetResourceTypeSprite(LinkedObject.equipment.GetItemType());
                        break;
                    }

                default:
                    {
                        valueText.text = string.Empty;
                        valueIcon.sprite = null;
                        valueText.color = Color.white;
                        valueIcon.color = Color.white;
                        valueText.gameObject.SetActive(false);
                        valueIcon.gameObject.SetActive(false);
                        break;
                    }
            }

            // Must run before UpdateCost, which only writes the cost when this block is active. A
            // cost of 0 hides it.
            shopCost.gameObject.SetActive(LinkedObject.GetCost() > 0);
            UpdateCost();
            gameObject.SetActive(true);
        }

        public virtual void UpdateCost()
        {
            if (shopCost.gameObject.activeSelf && LinkedObject != null)
            {
                int value = LinkedObject.GetCost();
                // For example, with a cost of 5, holding 5 batteries gives white (the comparison
                // is >=), while holding 3 gives the warning color.
                Color color = ConvoyHolder.Instance.Batteries.Value >= value ? Color.white : Config.warningColor;
                shopCostText.text = value.ToString();
                shopCostText.color = color;
                shopCostIcon.color = color;
            }
        }

        /// <summary>
        /// Luxury maps to the comfort icon and Trash to the trash icon. Every other valuable type
        /// gets no sprite.
        /// </summary>
        private Sprite GetResourceTypeSprite(Valuable.ValuableType type)
        {
            switch (type)
            {
                case Valuable.ValuableType.Luxury: 
                    {
                        return iconComfort;
                    }
                case Valuable.ValuableType.Trash: 
                    {
                        return iconTrash;
                    }
                default:
                    {
                        return null;
                    }
            }
        }

        private Sprite GetResourceTypeSprite(ConvoyStat stat)
        {
            if (stat == ConvoyStat.Food)
                return iconFood;
            else if (stat == ConvoyStat.Batteries)
                return iconBatteries;
            else if (stat == ConvoyStat.Followers)
                return iconFollower;

            return null;
        }

        private Sprite GetResourceTypeSprite(Equipment.ItemType type)
        {
            switch (type)
            {
                case Equipment.ItemType.Tool: return iconEquipWeapon;
                case Equipment.ItemType.Armor: return iconEquipArmor;
                case Equipment.ItemType.Gear: return iconEquipMisc;
                default: return null;
            }
        }

        /// <summary>
        /// Valuable, equipment and follower cards use the card's own sprite. Stat changes use the
        /// card sprite for Food and imageBatteries for Batteries; any other stat, or any other
        /// type, gets null.
        /// </summary>
        private Sprite GetImage()
        {
            switch (LinkedObject.type)
            {
                case RewardCard.Type.Valuable: 
                    return LinkedObject.GetSprite();

                case RewardCard.Type.Equipment: 
                    return LinkedObject.GetSprite();

                case RewardCard.Type.Follower:
                    return LinkedObject.GetSprite();

                case RewardCard.Type.StatChange: 
                {
                    if (LinkedObject.statChange.stat == ConvoyStat.Food)
                        return LinkedObject.GetSprite();
                    if (LinkedObject.statChange.stat == ConvoyStat.Batteries)
                        return imageBatteries;
                    return null;
                }

                default: 
                    return null;
            }
        }

        // Can be called from grid highlight
        public void ShowOutline(bool state)
        {
            outline.EnableOutline(state);
        }

        /// <summary>
        /// Clears only the hover state; the active marking and enabled outline are left alone.
        /// </summary>
        public void ResetOutline()
        {
            outline.SetHovered(false);
        }

        public void MarkAsActive(bool active)
        {
            outline.MarkAsActive(active);
        }


        //---------
        // HANDLERS
        //---------

        public override void OnSubmit(BaseEventData eventData)
        {
            // Submit (keyboard or gamepad) and pointer click both funnel into the same event; the
            // base handlers are not invoked.
            if (onCardSelected != null)
                onCardSelected(this);
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            if (onCardSelected != null)
                onCardSelected(this);
        }

    }
}
