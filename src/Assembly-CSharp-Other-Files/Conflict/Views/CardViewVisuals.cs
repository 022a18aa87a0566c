/*
 * Renders one BoardCard onto the prefab's UI parts: name bar, tag line, description, cost box,
 * rarity mark, artwork or follower pog with stats, wounds and faction icon, and the card back.
 * SetCard stores the card and, unless it is null, runs UpdateView, which calls each Update step in
 * a fixed order and ends by turning the outline highlight off. The Override methods replace stats,
 * name or blackout with a live follower's values; because UpdateView resets those, they have to
 * come after any refresh. The cached canPay flag, set by SetCard or CanPay, decides how UpdateCost
 * tints the cost box. The outline methods only forward to the SimpleOutline.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using TMPro;
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Commands;
using NowhereProphet.Views;

namespace NowhereProphet.Conflict.Views
{
    public class CardViewVisuals : MonoBehaviour
    {
        /// <summary>
        /// Null while the view is hidden. The Update methods below read it without checking, so
        /// they must only run after SetCard has given a card.
        /// </summary>
        private BoardCard card = null;
        [Header("Visuals")]

        [SerializeField] private Image image;
        [SerializeField] private Image cardNameBackground;
        [SerializeField] private TextMeshProUGUI cardName;

        [Header("Follower Face")]
        [SerializeField] private GameObject pogView;
        [SerializeField] private Image pogBG;
        [SerializeField] private Image pogPortrait;

        [Header("Follower Stats")]
        [SerializeField] private TextMeshProUGUI attackStat;
        [SerializeField] private TextMeshProUGUI healthStat;
        [SerializeField] private Image factionImg = null;

        [Header("Wounds")]
        [SerializeField] private Image pogWounds;
        [SerializeField] private Sprite[] woundSprites;

        [Header("Cost")]
        [SerializeField] protected TextMeshProUGUI cost = null;
        [SerializeField] private MaskableGraphic costBox = null;

        [Header("Description")]
        [SerializeField] private TextMeshProUGUI description;
        [SerializeField] private Image descriptionBackground;

        [FormerlySerializedAs("followerName"), SerializeField] private TextMeshProUGUI nameTag;
        [SerializeField] private GameObject blackout;

        [Header("Other")]
        [SerializeField] protected SimpleOutline outline = null;
        [SerializeField] private Graphic rarityIndicator;

        [Header("Back")]
        [SerializeField] private Image cardBack = null;
        [SerializeField] private Sprite leaderBack = null;

        /// <summary>
        /// Cached affordability, true by default so a card with no owner looks payable. SetCard
        /// writes this field directly and relies on UpdateView to repaint the cost, while the
        /// property repaints it at once.
        /// </summary>
        private bool canPay = true;
        public bool CanPay
        {
            get => canPay;
            set
            {
                // Skip the cost repaint when the value is unchanged.
                if (value == canPay)
                    return;

                canPay = value;
                UpdateCost();
            }
        }

        /// <summary>
        /// The bottom margin (w) grows from 6 to 26 while the name tag line is visible, so the
        /// description text stays clear of it.
        /// </summary>
        static readonly Vector4 descriptionMarginsNoTag = new Vector4(6, 2, 6, 6);
        static readonly Vector4 descriptionMarginsWithTag = new Vector4(6, 2, 6, 26);

        #region CARD_DATA
        public bool IsCard(BoardCard testCard)
        {
            // Reference comparison: a different BoardCard wrapping the same Card does not match.
            return testCard == card;
        }

        public BoardCard GetCard()
        {
            return card;
        }

        /// <summary>
        /// Wraps a plain Card in a fresh BoardCard for the given side and the card's own deck type,
        /// with no owner, so CanPay ends up true.
        /// </summary>
        public void SetCard(Card card, int side = Side.Player)
        {
            BoardCard boardCard = new BoardCard(card, side, card.deckType);
            SetCard(null, boardCard);
        }
        public void SetCard(BoardCard newCard)
        {
            SetCard(null, newCard);
        }

        /// <summary>
        /// A null card hides the whole GameObject and clears the artwork, then returns before any
        /// refresh that would read it. Otherwise affordability comes from the owner, or is true
        /// without one, and then the full refresh runs.
        /// </summary>
        public void SetCard(Leader newOwner, BoardCard newCard)
        {
            card = newCard;
            gameObject.SetActive(card != null);
            if (card == null)
            {
                image.sprite = null;
                return;
            }

            canPay = newOwner != null ? newOwner.CanPayCard(newCard) : true;

            UpdateView();
        }

        /// <summary>
        /// The order matters at the end: UpdateDescription hides the blackout and HideHighlight
        /// turns hover off, so any override or highlight must be applied after this call.
        /// </summary>
        public void UpdateView()
        {
            UpdateNames();
            UpdateRarity();
            UpdateCardColor();
            UpdateCost();
            UpdateDescription();
            UpdateImage();
            UpdateFaction();
            UpdateBack();
            HideHighlight();
        }

        #endregion

        #region OVERRIDES
        /// <summary>
        /// showBaseStats picks the follower's starting attack and health instead of its current
        /// attack and max health. A blacked-out follower also gets the blackout overlay, which only
        /// UpdateDescription turns back off.
        /// </summary>
        public void OverrideFollowerState(BoardFollower follower, bool showBaseStats)
        {
            if (showBaseStats)
                OverrideFollowerStats(follower.startAttack, follower.startHealth);
            else
                OverrideFollowerStats(follower.Attack, follower.MaxHealth);

            if (follower.isBlackedOut)
                OverrideFollowerTextBlackout();
        }

        public void OverrideFollowerStats(int attack, int health)
        {
            // The colors compare the shown value with the card's base stats.
            int baseHealth = card.GetBaseHealth();
            int baseAttack = card.GetBaseAttack();

            StatUpdate(baseHealth, health, healthStat);
            StatUpdate(baseAttack, attack, attackStat);
        }

        private void StatUpdate(int baseValue, int value, TextMeshProUGUI textMesh)
        {
            textMesh.text = value.ToString();
            textMesh.color = Config.GetCardStatColor(baseValue, value);
        }

        private void OverrideFollowerTextBlackout()
        {
            blackout.gameObject.SetActive(true);
        }

        public void OverrideFollowerName(string name, bool isFavorite = false)
        {
            // Writes the name and favorite flag onto the BoardCard itself, so a later UpdateNames
            // shows the same tag text and favorite color.
            card.followerName = name;
            card.followerFavorite = isFavorite;

            ShowTagText(GetTagWithName(name));
        }
        #endregion

        #region UPDATE_VIEW
        /// <summary>
        /// Follower cards also refresh attack and health here and show the tag together with the
        /// follower name. Other cards show only the tag, if there is one.
        /// </summary>
        private void UpdateNames()
        {
            cardName.text = card.GetDisplayName();
            if (card.IsFollowerCard())
            {
                UpdateFollowerStats();

                ShowTagText(GetTagWithName(card.followerName));
            }
            else
            {
                ShowTagText(GetTagWithName(null));
            }
        }

        /// <summary>
        /// Example: with no tag and name "Ash" the result is "Ash". With a tag and no name it is
        /// the tag description alone. With both it is "&lt;tag description&gt; - Ash".
        /// </summary>
        private string GetTagWithName(string name)
        {
            if (card.GetTag() == FollowerTags.None)
                return name;
            else if (string.IsNullOrEmpty(name))
                return LocaStrings.CardTagDescription(card.GetTag());
            else
                return LocaStrings.CardTagDescription(card.GetTag()) + " - " + name;
        }

        /// <summary>
        /// An empty result hides the tag and shrinks the description's bottom margin. The color
        /// follows the card's favorite flag even while the tag is hidden.
        /// </summary>
        private void ShowTagText(string text)
        {
            bool showTag = !string.IsNullOrEmpty(text);
            nameTag.gameObject.SetActive(showTag);
            nameTag.text = showTag ? text : null;
            nameTag.color = card.followerFavorite ? Config.xpColor : Config.focusedColor;
            description.margin = showTag ? descriptionMarginsWithTag : descriptionMarginsNoTag;
        }

        /// <summary>
        /// Takes the current and base values from the BoardCard, whereas OverrideFollowerStats
        /// takes the shown values from the caller.
        /// </summary>
        public void UpdateFollowerStats()
        {
            int attack = card.GetAttack();
            int health = card.GetHealth();

            attackStat.text = attack.ToString();
            healthStat.text = health.ToString();

            attackStat.color = Config.GetCardStatColor(card.GetBaseAttack(), attack);
            healthStat.color = Config.GetCardStatColor(card.GetBaseHealth(), health);
        }

        private void UpdateRarity()
        {
            Rarity rarity = card.GetRarity();
            // Hidden for Common and Impossible. Impossible still gets a color below but stays
            // hidden.
            rarityIndicator.gameObject.SetActive(!(rarity == Rarity.Common || rarity == Rarity.Impossible));

            if (rarity != Rarity.Common)
            {
                rarityIndicator.color = Config.GetCardRarityColor(rarity, true);
            }
        }

        public void UpdateCost() 
        {
            cost.text = card.GetCost().ToString();
            // The modifier is subtracted from a base of 1. A modifier of 0 compares 1 with 1
            // (unchanged); a modifier of +2 compares 1 with -1. So the cost is tinted the opposite
            // way to a stat that moved by the same amount.
            Color modColor = Config.GetCardStatColor(1, 1 - card.costModifier);

            if (canPay)
            {
                cost.color = modColor;
                costBox.color = Config.positiveColor;
            }
            else
            {
                // Unaffordable: the number keeps its modifier tint at half alpha and the box
                // switches to the disabled color.
                modColor.a = 0.5f;

                cost.color = modColor;
                costBox.color = Config.cardCostDisabled;
            }
        }

        /// <summary>
        /// The box keeps this color only until the next UpdateCost repaints it.
        /// </summary>
        public void SetCostBoxColor(Color color)
        {
            costBox.color = color;
        }

        public void UpdateDescription()
        {
            bool hasDescription = card.HasDescription();
            description.gameObject.SetActive(hasDescription);
            if (hasDescription)
                description.SetText(card.GetDescription());

            // Every description refresh clears the blackout; OverrideFollowerState is the only
            // place here that turns it on.
            blackout.gameObject.SetActive(false);
        }

        private void UpdateCardColor()
        {
            cardNameBackground.color = Config.GetCardMainBarColor(card.deckType);
            descriptionBackground.color = Config.GetCardDescriptionColor(card.deckType);

        }

        /// <summary>
        /// Followers show their art inside the pog: the main image loses its sprite and becomes a
        /// rarity-colored outer background. Other cards show their art in the main image and hide
        /// the pog.
        /// </summary>
        private void UpdateImage()
        {
            if (card.IsFollowerCard())
            {
                image.sprite = null;
                image.color = Config.GetCardPogOuterBackground(card.GetRarity());
                pogBG.color = Config.GetCardPogInnerBackground(card.GetRarity());

                pogPortrait.sprite = card.GetImage();
                pogPortrait.color = card.GetImageColor();

                pogView.SetActive(true);
                ShowWounds(card.followerWounds);
            }
            else
            {
                image.sprite = card.GetImage();
                image.color = card.GetImageColor();

                pogPortrait.sprite = null;
                pogView.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Zero wounds hides the icon, and a negative count shows the first sprite. A positive
        /// count indexes the sprites, clamped to the last one; for example, 5 wounds with 3 sprites
        /// uses index 2.
        /// </summary>
        public void ShowWounds(int wounds)
        {
            pogWounds.gameObject.SetActive(wounds != 0);
            if (wounds < 0)
                pogWounds.sprite = woundSprites[0];
            else
                pogWounds.sprite = woundSprites[ Mathf.Clamp(wounds, 0, woundSprites.Length - 1) ];
        }

        private void UpdateFaction()
        {
            if (card.IsFollowerCard())
            {
                // The IsFollowerCard check guards this cast to CardFollower.
                CardFollower cardFollower = card.GetCard() as CardFollower;

                Sprite factionSprite = GetFactionSprite(cardFollower.primaryFaction);
                // When no faction matches, the icon stays hidden.
                factionImg.gameObject.SetActive(factionSprite != null);
                factionImg.sprite = factionSprite;
            }
            else
            {
                factionImg.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Returns the image of the first Faction value, in Enum.GetValues order (ascending numeric
        /// value), that EnumExtension.HasFlag finds in the flags. A card with several factions
        /// therefore shows only one icon, and no match returns null.
        /// </summary>
        private Sprite GetFactionSprite(Faction factionFlags)
        {
            FactionDatabase factionDatabase = Nortevik.ScriptableObjectDatabase.DatabaseFactory.Instance.GetForGame<FactionDatabase>("");

            FactionData data;
            Faction[] values = (Faction[])Enum.GetValues(typeof(Faction));

            for (int i = 0; i < values.Length; i++)
            {
                if (EnumExtension.HasFlag(factionFlags, values[i]))
                {
                    data = factionDatabase.GetFactionData(values[i]);
                    return data.image;
                }
            }
            return null;
        }

        private void UpdateBack()
        {
            // A null overrideSprite lets the Image fall back to its own sprite, so only leader
            // cards swap the back.
            if (card.deckType == DeckType.Leader)
                cardBack.overrideSprite = leaderBack;
            else
                cardBack.overrideSprite = null;
        }


        #endregion

        #region GET SET
        public Vector3 GetCostPos()
        {
            return cost.transform.position;
        }
        #endregion

        #region OUTLINE
        public SimpleOutline GetOutlineObject()
        {
            return outline;
        }

        public void SetAsInteractable(bool interactable)
        {
            outline.SetHoverable(interactable, true);
        }

        public void SetDefaultOutlineColor(Color color)
        {
            outline.SetDefaultColor(color);
        }

        /// <summary>
        /// Does the same as SetAsInteractable(false).
        /// </summary>
        public void HideHighlight()
        {
            outline.SetHoverable(false, true);
        }
        #endregion

        #region General State
        /// <summary>
        /// Clears both the active and the hovered outline states.
        /// </summary>
        public void ShowAsNormalCard()
        {
            outline.MarkAsActive(false);
            outline.SetHovered(false);
        }

        /// <summary>
        /// Changes only hover; an active mark set by ShowAsActiveCard is left as it is.
        /// </summary>
        public void ShowAsFocusedCard(bool focused = true)
        {
            outline.SetHovered(focused);
        }
        /// <summary>
        /// Usually this one keeps the outline always visible. 
        /// To call once to enable and once to disable.
        /// </summary>
        public void ShowAsActiveCard(bool active = true)
        {
            outline.MarkAsActive(active);
        }
        #endregion
    }    
}
