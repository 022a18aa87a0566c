/*
 * Builds the pre-combat screen that compares the enemy leader with the player's prophet. Init
 * stores the ConflictController and faction database and hides the object. OnCreate then reads the
 * controller's ConflictData once through UpdateView, so Init has to run first. UpdateView fills in
 * the intel, stats, buffs, turn-order styling and deck counters. ShowBuffs rebuilds each buff row
 * and tags every entry by its source. While enabled, the view listens for input: hotkeys can open
 * the convoy or leader deck, or end preparation through StartCombat, which hands control back to
 * the controller.
 */
using System.Collections.Generic;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Views;
using Nortevik.Localization;
using NowhereProphet.Progress;
using UnityEngine.Events;
using System.Text;

namespace NowhereProphet.Conflict.Views
{
    public class ConflictPrepView : AbstractParentScreenController, IInputResponder
    {
        [Header("Enemy Intel")]
        [SerializeField] private TextMeshProUGUI enemyName;
        [SerializeField] private TextMeshProUGUI enemyType;
        [SerializeField] private TextMeshProUGUI enemyDesc;

        [Header("Enemy Pog")]
        [SerializeField] private Image enemyPortrait;
        [SerializeField] private TextMeshProUGUI enemyHealth;
        [SerializeField] private TextMeshProUGUI enemyArmor;
        [SerializeField] private TextMeshProUGUI enemyMomentum;
        [SerializeField] private LayoutGroup enemyBuffs;

        [Header("Player Pog")]
        [SerializeField] private Image playerPortrait;
        [SerializeField] private TextMeshProUGUI playerHealth;
        [SerializeField] private TextMeshProUGUI playerArmor;
        [SerializeField] private TextMeshProUGUI playerMomentum;
        [SerializeField] private LayoutGroup playerBuffs;

        [Header("Start Button")]
        [SerializeField] private Color enemyBarColor;
        [SerializeField] private Color playerBarColor;
        [SerializeField] private Image colorStripe;
        [SerializeField] private Graphic firstPlayerBG;
        [SerializeField] private Image firstPlayerIcon;
        [SerializeField] private TextMeshProUGUI firstPlayerHint;

        [Header("Convoy Deck Stats")]
        [SerializeField] private Button convoyDeckBtn;
        [SerializeField] private TextMeshProUGUI woundedInDeck;
        [SerializeField] private TextMeshProUGUI newFollowers;
        [SerializeField] private TextMeshProUGUI conovyDeckSize;

        [Header("Leader Deck Stats")]
        [SerializeField] private Button leaderDeckBtn;
        [SerializeField] private TextMeshProUGUI newItems;
        [SerializeField] private TextMeshProUGUI canLevelUp;
        [SerializeField] private TextMeshProUGUI leaderDeckSize;

        [Header("Misc")]
        [SerializeField] private BoardBuffView buffPrefab;

        private ConflictController controller;
        private FactionDatabase factionDatabase;

        public void Init(ConflictController controller)
        {
            this.controller = controller;
            factionDatabase = Nortevik.ScriptableObjectDatabase.DatabaseFactory.Instance.GetForGame<FactionDatabase>(string.Empty);
            gameObject.SetActive(false);
        }

        protected override TopBarView.ShowMode GetTopBarViewMode() {
            return TopBarView.ShowMode.Hidden;
        }

        public override void OnCreate(ScreenParams screenParams)
        {
            base.OnCreate(screenParams);
            // This is the only call to UpdateView here, so the view shows the data as it was at
            // creation.
            UpdateView(controller.GetData());
        }

        public override void OnShown(ScreenParams screenParams)
        {
            base.OnShown(screenParams);
            // Shows the conflict_prep tutorial help every time the screen is shown, not only when
            // it is created.
            ShowHelp();
        }

        private void ShowHelp()
        {
            TutorialManager.ShowHelp("conflict_prep", false);
        }

        private void UpdateView(ConflictData data)
        {
            FactionData factionData = factionDatabase.GetFactionData(data.TriggerData.faction);
            // Side 1 is the enemy, so its leader supplies all of the enemy intel and stats.
            Leader leader = data.GetLeader(1);
            bool isPlayerTurn = data.IsPlayerActive();

            enemyName.text = Localizer.Get(leader.GetDisplayName());
            enemyType.text = GetEnemyTypeText(leader.level, leader.enemyType);
            enemyDesc.text = Localizer.Get(leader.GetDescription());
            enemyPortrait.sprite = leader.GetImage();
            enemyHealth.text = leader.Health.ToString();
            enemyArmor.text = leader.Armor.ToString();
            // The active side moves first, so the enemy gets first-player momentum only when it is
            // not the player's turn.
            enemyMomentum.text = GetMomentumText(!isPlayerTurn);
            ShowBuffs(enemyBuffs, leader.boardBuffs, data.GetDefaultEnemyBuffCount());

            playerPortrait.sprite = ConvoyHolder.Instance.prophet.GetPortrait(PortraitData.Action.IDLE);
            playerHealth.text = ConvoyHolder.Instance.prophet.GetDamagedHitpoints().ToString();
            playerArmor.text = ConvoyHolder.Instance.prophet.GetArmor().ToString();
            playerMomentum.text = GetMomentumText(isPlayerTurn);
            List<BoardBuff> playerBuffList = ConvoyHolder.Instance.prophet.GetConflictBoardBuffs();
            int numTempBuffs = ConvoyHolder.Instance.prophet.GetTemporaryBuffCount();
            // ShowBuffs treats the first count-minus-temporary entries as innate and the next ones
            // as temporary. For example, 5 buffs with 2 temporary gives 3 innate followed by 2
            // temporary.
            int numNormalBuffs = playerBuffList.Count - numTempBuffs;
            // Preloaded buffs are appended after both counts, so ShowBuffs marks them as scenario
            // buffs.
            if (data.GetPreloadedPlayerBuffs() != null)
            {
                playerBuffList.AddRange(data.GetPreloadedPlayerBuffs());
            }
            ShowBuffs(playerBuffs, playerBuffList, numNormalBuffs, numTempBuffs);

            colorStripe.color = isPlayerTurn ? playerBarColor : enemyBarColor;
            firstPlayerBG.color = isPlayerTurn ? playerBarColor : enemyBarColor;
            // On the player's turn a null override falls back to the image's own sprite; on the
            // enemy's turn the faction image is shown.
            firstPlayerIcon.overrideSprite = isPlayerTurn ? null : factionData.image;
            firstPlayerHint.text = LocaStrings.MulliganTurnStart(data.GetActiveSide());

            ShowDeckStat(woundedInDeck, ConvoyHolder.Instance.GetNumWoundedInDeck());
            ShowDeckStat(newFollowers, ConvoyHolder.Instance.GetNumNewFollowers());
            ShowDeckStat(newItems, ConvoyHolder.Instance.GetNewEquipmentCount());
            // Shows the maximum possible level-ups, or 0 when the prophet cannot level up, which
            // hides the label.
            ShowDeckStat(canLevelUp, ConvoyHolder.Instance.prophet.CanLevelUp() ? ConvoyHolder.Instance.prophet.GetMaxPossibleLevelUps() : 0);
        }

        private void ShowDeckStat(TextMeshProUGUI textMesh, int count)
        {
            // Zero or negative counts hide the label, but the text is still updated.
            textMesh.gameObject.SetActive(count > 0);
            textMesh.text = count.ToString();
        }

        private void ShowBuffs(LayoutGroup layoutGroup, List<BoardBuff> buffs, int numNormalBuffs,  int numTempBuffs = 0)
        {
            // Turns the temporary count into a cumulative bound. For example, with numNormalBuffs
            // 3 and numTempBuffs 2, indices 0–2 are Innate, 3–4 Temporary, and 5 onward Scenario.
            // For the enemy row numTempBuffs is 0, so every buff past the default enemy count is
            // Scenario.
            numTempBuffs += numNormalBuffs;
            Buff.Source buffSource;

            foreach (Transform t in layoutGroup.transform)
            {
                // Unity defers Destroy to the end of the frame, so removing children while
                // iterating the transform does not disturb the loop.
                Destroy(t.gameObject);
            }

            for (int i = 0; i < buffs.Count; i++)
            {
                if (i < numNormalBuffs)
                {
                    buffSource = Buff.Source.Innate;
                }
                else if (i < numTempBuffs)
                {
                    buffSource = Buff.Source.Temporary;
                }
                else
                {
                    buffSource = Buff.Source.Scenario;
                }

                AddBuff(layoutGroup, buffs[i], buffSource);
            }
        }

        private void AddBuff(LayoutGroup layoutGroup, BoardBuff buff, Buff.Source buffSource) {
            BoardBuffView buffView = Instantiate(buffPrefab);
            buffView.transform.SetParent(layoutGroup.transform);
            // SetParent keeps world placement by default, so scale and local position are reset to
            // fit the layout.
            buffView.transform.localScale = Vector3.one;
            buffView.transform.localPosition = Vector3.zero;

            buffView.Init();
            buffView.SetBuff(buff);
            buffView.gameObject.SetActive(true);
            // The colour depends on the buff source and on whether the linked buff asset is
            // critical.
            buffView.buffImage.color = Config.GetBuffSourceColor(buffSource, buff.buffLink.Asset.isCritical);

            // Innate buffs keep the prefab's tooltip; all other buffs get a description that
            // includes their source, if a TooltipTrigger is present.
            if (buffSource != Buff.Source.Innate) {
                TooltipTrigger tooltip = buffView.GetComponent<TooltipTrigger>();
                if (tooltip != null) {
                    tooltip.text = buff.GetTooltipDescription(true, true, buffSource);
                }
            }
        }

        private string GetMomentumText(bool isFirst)
        {
            int maxMomentum = Config.GetStartingMomentumMax(isFirst);
            int startingMomentum = Config.GetStartingMomentum(isFirst);
            // For example, a starting value of 2 and a maximum of 4 gives "2/4".
            return startingMomentum + "/" + maxMomentum;
        }

        private string GetEnemyTypeText(int level, EnemyType enemyType)
        {
            // Joins the localized level word, the level number and the localized enemy type,
            // separated by single spaces.
            StringBuilder builder = new StringBuilder();
            builder.Append(LocaStrings.level);
            builder.Append(" ");
            builder.Append(level);
            builder.Append(" ");
            builder.Append(LocaStrings.GetEnemyType(enemyType));
            return builder.ToString();
        }

        private void OnEnable()
        {
            // Input arrives only while the object is enabled, and OnDisable removes the
            // registration.
            InputHelper.RegisterResponder(this, InputHelper.Button.Input);
        }

        private void OnDisable()
        {
            InputHelper.DeRegisterResponder(this);
        }

        public void ButtonEvent(InputHelper.Button buttons)
        {
            // Hotkeys are ignored while the screen manager is locked or an overlay is open.
            if (ScreenManager.IsLocked()) {
                return;
            }

            if (!ScreenManager.Instance.HasActiveOverlay())
            {
                // Only the first matching flag acts, in the order convoy, leader, end turn.
                // Invoking onClick runs the same listeners as a real click.
                if (buttons.HasFlag(InputHelper.Button.ViewConvoy))
                {
                    convoyDeckBtn.onClick.Invoke();
                }
                else if (buttons.HasFlag(InputHelper.Button.ViewLeader))
                {
                    leaderDeckBtn.onClick.Invoke();
                }
                else if (buttons.HasFlag(InputHelper.Button.EndTurn))
                {
                    StartCombat();
                }
            }
        }

        public void StartCombat()
        {
            // Both the end-turn hotkey and any direct caller finish preparation through the
            // controller.
            controller.EndPrep();
        }
    }
}
