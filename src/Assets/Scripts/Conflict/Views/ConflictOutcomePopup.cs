/*
 * Presents the result of a conflict. It shows a coloured header and title, convoy stat changes,
 * losses and reward cards, then a continue or close button that raises onAcceptOutcome. Callers
 * set the outcome and call ShowChanges, ShowLosses and ShowRewards before the screen is shown,
 * because those calls set the flags OnStartShow reads to decide which sections animate in. The
 * reveal runs header, then outcomes if any, then the button, and EndTurn input is accepted only
 * once the button shows. Reward cards that can open a popup send clicks to equipment, valuables,
 * follower or battery detail overlays.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using NowhereProphet.Convoy;
using System.Collections.Generic;
using System;
using NowhereProphet.Travel;
using System.Text;
using NowhereProphet.Travel.Views;
using NowhereProphet.Convoy.Views;
using NowhereProphet.FX;
using System.Collections;

namespace NowhereProphet.Conflict.Views
{
  public class ConflictOutcomePopup : ConflictPopup, IInputResponder
  {
    /// <summary>
    /// AcceptOutcome only raises this event; closing the popup is left to subscribers.
    /// </summary>
    public event Action<ConflictOutcomePopup> onAcceptOutcome;

    // Outcome Header

    [Header("Header")]
    [SerializeField]
    private RectTransform titleHolder = null;
    [SerializeField]
    private Image headerBG = null;
    [SerializeField]
    private TextMeshProUGUI outcomeText = null;

    [Header("Stats & Losses")]
    [SerializeField]
    private GameObject rewardsHeader = null;
    [SerializeField]
    private GameObject lossHeader = null;
    [SerializeField]
    private TextMeshProUGUI statChangeText = null;
    [SerializeField]
    private TextMeshProUGUI lossText = null;

    // Battle Rewards

    [Header("Button Cards")]
    [SerializeField]
    private LayoutGroup rewardCardLayout = null;
    [SerializeField]
    private RewardCardView rewardCardPrefab = null;
    [SerializeField]
    private ValuablesDetailsView valuablesDetailsPopup = null;
    [SerializeField]
    private FollowerRewardDetailsPopup followerDetailsPopup = null;

    // Button
    [Header("Button")]
    [SerializeField]
    private TextMeshProUGUI closeButtonText = null;

    [Header("Style Data")]
    [SerializeField]
    private Color stripeVictory = default;
    [SerializeField]
    private Color stripeDefeat = default;

    [Header("Animation")]
    [SerializeField]
    private FXController animHeader = null;
    [SerializeField]
    private FXController animOutcomes = null;
    [SerializeField]
    private FXController animButton = null;

    /// <summary>
    /// The section flags below are set by the Show* and SetHelpState calls and read when the screen
    /// is shown.
    /// </summary>
    private ConflictOutcome outcome;
    private bool killBlessing;
    private bool hasStatChanges;
    private bool hasRewardCards;
    private bool hasLosses;

    private List<RewardCardView> rewardCardButtons = new List<RewardCardView>();

    public override bool IsPopup
    { get { return true; } }

    /// <summary>
    /// All three animated groups start inactive so OnStartShow can reveal them in sequence.
    /// </summary>
    public override void OnCreate(ScreenParams screenParams)
    {
      base.OnCreate(screenParams);
      animHeader.gameObject.SetActive(false);
      animOutcomes.gameObject.SetActive(false);
      animButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Coroutine that waits for the header animation's duration before switching the section
    /// headers. A result with only losses shows the loss header and not the rewards header. The
    /// outcomes group is skipped when there are no stat changes, rewards or losses, and the button
    /// appears last.
    /// </summary>
    public override IEnumerator OnStartShow(ScreenParams screenParams, AnimationParams animParams)
    {
      animHeader.gameObject.SetActive(true);
      yield return new WaitForSeconds(animHeader.GetDuration());
      rewardsHeader.gameObject.SetActive(hasStatChanges || hasRewardCards);
      lossHeader.gameObject.SetActive(hasLosses);
      if (hasStatChanges || hasRewardCards || hasLosses)
      {
        animOutcomes.gameObject.SetActive(true);
        yield return new WaitForSeconds(animOutcomes.GetDuration());
      }
      animButton.gameObject.SetActive(true);
    }
    public override void OnShown(ScreenParams screenParams)
    {
      base.OnShown(screenParams);
      ShowHelp();
    }

    /// <summary>
    /// No help is shown after a loss. Otherwise the blessing help appears only when SetHelpState
    /// was given true.
    /// </summary>
    public void ShowHelp()
    {
      if (outcome == ConflictOutcome.Loss)
      {
        return;
      }

      if (killBlessing)
      {
        Progress.TutorialManager.ShowHelp("conflict_blessed");
      }
    }

    /// <summary>
    /// Sets the header text, colours and button label, then plays the win or lose sound.
    /// WinSurrender gets its own header text but the win colours and sound.
    /// </summary>
    public void SetOutcome(ConflictOutcome outcome)
    {
      this.outcome = outcome;
      outcomeText.text = GetHeaderText(outcome);
      outcomeText.color = GetHeaderColor(outcome);
      headerBG.color = GetBGColor(outcome);
      closeButtonText.text = GetButtonText(outcome);

      SoundManager.PlaySfx(GetSFXName(outcome));
    }


    /// <summary>
    /// A final outcome places the title at -250 instead of -50.
    /// </summary>
    public void SetAsFinalOutcome(bool isFinal)
    {
      if (isFinal)
      {
        titleHolder.anchoredPosition = new Vector2(0, -250);
      }
      else
      {
        titleHolder.anchoredPosition = new Vector2(0, -50);
      }

    }


    public void SetHelpState(bool killBlessing)
    {
      this.killBlessing = killBlessing;
    }

    private Color GetBGColor(ConflictOutcome outcome)
    {
      if (outcome == ConflictOutcome.Loss)
      {
        return stripeDefeat;
      }
      else
      {
        return stripeVictory;
      }
    }

    private Color GetHeaderColor(ConflictOutcome outcome)
    {
      if (outcome == ConflictOutcome.Loss)
      {
        return Config.warningColor;
      }
      else
      {
        return Config.positiveColor;
      }
    }

    /// <summary>
    /// Any outcome other than Loss and WinSurrender uses the win text.
    /// </summary>
    private string GetHeaderText(ConflictOutcome outcome)
    {
      switch (outcome)
      {
        case ConflictOutcome.Loss:
          return LocaStrings.conflictOutcomeLose;
        case ConflictOutcome.WinSurrender:
          return LocaStrings.conflictOutcomeSurrender;
        default:
          return LocaStrings.conflictOutcomeWin;
      }
    }

    private string GetSFXName(ConflictOutcome outcome)
    {
      if (outcome == ConflictOutcome.Loss)
      {
        return "ConflictLose";
      }
      else
      {
        return "ConflictWin";
      }
    }

    private string GetButtonText(ConflictOutcome outcome)
    {
      if (outcome == ConflictOutcome.Loss)
      {
        return LocaStrings.close;
      }
      else
      {
        return LocaStrings.textContinue;
      }
    }

    /// <summary>
    /// A null or empty list hides the line. Experience is written as "+" with the count and the
    /// localized stat name; every other stat uses its icon description; entries are comma
    /// separated. Example: Experience +5 then one other change gives "+5 &lt;experience name&gt;,
    /// &lt;icon text&gt;".
    /// </summary>
    public void ShowChanges(List<ConvoyStatChange> changes)
    {
      hasStatChanges = (changes != null) && (changes.Count > 0);
      statChangeText.gameObject.SetActive(hasStatChanges);
      if (!hasStatChanges)
      {
        return;
      }
      var sb = new StringBuilder();
      for (int i = 0; i < changes.Count; i++)
      {
        if (i > 0)
        {
          sb.Append(", ");
        }
        if (changes[i].stat == ConvoyStat.Experience)
        {
          sb.Append("+");
          sb.Append(changes[i].change);
          sb.Append(" ");
          sb.Append(LocaStrings.GetNameForConvoyStat(ConvoyStat.Experience));
        }
        else
        {
          sb.Append(changes[i].GetIconDescription(true));
        }
      }
      statChangeText.text = sb.ToString();
    }

    /// <summary>
    /// Any non-zero value shows the line, and ", " is added only when a later part follows.
    /// opsHealth is negated for the replacement text, wounds are written as a plain count and dead
    /// as a negative count. Example: opsHealth 0, numWounds 2, numDead 1 gives "2 &lt;wounds
    /// icon&gt;, -1 &lt;followers icon&gt;".
    /// </summary>
    public void ShowLosses(int opsHealth, int numWounds, int numDead)
    {
      hasLosses = (opsHealth != 0) || (numWounds != 0) || (numDead != 0);
      lossText.gameObject.SetActive(hasLosses);
      if (!hasLosses)
      {
        return;
      }
      var sb = new StringBuilder();
      if (opsHealth != 0)
      {
        sb.Append(LocaStrings.GetNumReplacedForConvoyStat(-opsHealth, ConvoyStat.OperatorHealth));
        if (numWounds != 0 || numDead != 0)
        {
          sb.Append(", ");
        }
      }
      if (numWounds != 0)
      {
        sb.Append(numWounds);
        sb.Append(" ");
        sb.Append(LocaStrings.GetIconForConvoyStat(ConvoyStat.FollowerWounds));
        if (numDead != 0)
        {
          sb.Append(", ");
        }
      }
      if (numDead != 0)
      {
        sb.Append("-");
        sb.Append(numDead);
        sb.Append(" ");
        sb.Append(LocaStrings.GetIconForConvoyStat(ConvoyStat.Followers));
      }
      lossText.text = sb.ToString();
    }

    public void ShowRewards(List<RewardCard> rewards)
    {
      hasRewardCards = (rewards != null) && (rewards.Count > 0);
      rewardCardLayout.gameObject.SetActive(hasRewardCards);
      if (hasRewardCards)
      {
        ShowRewardCardViews(rewards);
      }
    }

    /// <summary>
    /// FillList receives the view list by reference, and the loop then walks that list. Only views
    /// whose card can open a popup get an outline and a click handler; the others stay plain and do
    /// nothing when clicked here.
    /// </summary>
    private void ShowRewardCardViews(List<RewardCard> cardSource)
    {
      rewardCardLayout.FillList(ref rewardCardButtons, rewardCardPrefab, cardSource);

      for (int i = 0; i < rewardCardButtons.Count; i++)
      {
        if (rewardCardButtons[i].LinkedObject != null && rewardCardButtons[i].LinkedObject.CanHavePopup())
        {
          rewardCardButtons[i].ShowOutline(true);
          rewardCardButtons[i].onCardSelected += HandleOnRewardCardSubmit;
        }
        else
        {
          rewardCardButtons[i].ShowOutline(false);
        }
      }
    }

    private void HandleOnRewardCardSubmit(RewardCardView view)
    {
      ShowCargoDetailsPopup(view.LinkedObject);
    }

    /// <summary>
    /// Marks the card as opened before choosing a popup. Equipment uses the shared
    /// EquipmentDetailsPopup instance, while valuables, followers and batteries each get a fresh
    /// popup from a prefab. Stat-change cards other than batteries, and any other type, only get
    /// the opened mark.
    /// </summary>
    private void ShowCargoDetailsPopup(RewardCard card)
    {
      card.isOpened = true;
      if (card.type == RewardCard.Type.Equipment)
      {
        ShowEquipmentDetails(card.equipment);
      }
      else if (card.type == RewardCard.Type.Valuables)
      {
        ShowValuablesDetails(card.valuable);
      }
      else if (card.type == RewardCard.Type.Follower)
      {
        ShowFollowerDetails(card);
      }
      else if (card.type == RewardCard.Type.StatChange && card.statChange.stat == ConvoyStat.Batteries)
      {
        ShowBatteryDetails(card);
      }
    }

    private void ShowEquipmentDetails(Equipment cargo)
    {
      EquipmentDetailsPopup.instance.gameObject.SetActive(true);
      EquipmentDetailsPopup.instance.SetEquipment(cargo, false);
      ScreenManager.TriggerShowOverlay(EquipmentDetailsPopup.instance);
    }

    private void ShowValuablesDetails(Valuable cargo)
    {
      var popup = Instantiate(valuablesDetailsPopup);
      popup.gameObject.SetActive(true);
      popup.SetCargo(cargo);
      ScreenManager.TriggerShowOverlay(popup);
    }

    private void ShowFollowerDetails(RewardCard card)
    {
      var popup = Instantiate(followerDetailsPopup);
      popup.gameObject.SetActive(true);
      popup.SetRewardCard(card);
      ScreenManager.TriggerShowOverlay(popup);
    }

    private void ShowBatteryDetails(RewardCard card)
    {
      var popup = Instantiate(valuablesDetailsPopup);
      popup.gameObject.SetActive(true);
      popup.SetAsBattery(card.statChange.change);
      ScreenManager.TriggerShowOverlay(popup);
    }

    public void AcceptOutcome()
    {
      if (onAcceptOutcome != null)
      {
        onAcceptOutcome(this);
      }
    }

    /// <summary>
    /// Listens for EndTurn input only while the popup is enabled.
    /// </summary>
    void OnEnable()
    {
      InputHelper.RegisterResponder(this, InputHelper.Button.EndTurn);
    }
    void OnDisable()
    {
      InputHelper.DeRegisterResponder(this);
    }

    /// <summary>
    /// Ignored while the screen manager is locked. EndTurn accepts the outcome only once the button
    /// animation group is active, which happens after the reveal sequence ends.
    /// </summary>
    public void ButtonEvent(InputHelper.Button buttons)
    {
      if (ScreenManager.IsLocked())
      {
        return;
      }
      if (buttons.HasFlag(InputHelper.Button.EndTurn))
      {
        if (animButton.gameObject.activeSelf) 
        {
          AcceptOutcome();
        }
      }
    }
  }
}
