/*
 * Turns the player's pointer and button input into conflict commands and plays back the AI's moves
 * on the battle screen. BoardTokenView's static drag, drop, hover and click events, the no-target
 * widget, the background and InputHelper all feed a small state machine (currentState plus
 * currentTargetingMode). Legality is checked on the way in, and the chosen action goes to the
 * ConflictController through calls such as DoPlayCard, DoFollowerMove and DoUsePower. The
 * targeting fields (draggedToken, draggingLeader, currentTargetInfo, currentTarget) are filled by
 * StartTokenTargeting and emptied by EndCardTargeting. currentHighlights is shared between pattern
 * previews and mulligan selection. The expected call order is Init, then InitData, then the
 * screen's OnCreate, OnStartShow and OnShown; OnHidden ends with CleanUpView.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NowhereProphet.AssetPrototypes;
using NowhereProphet.AssetPrototypes.Effects;
using NowhereProphet.Conflict.AI;
using NowhereProphet.Conflict.Commands;
using NowhereProphet.Progress;
using NowhereProphet.Travel;
using NowhereProphet.Travel.Views;
using NowhereProphet.Views;
using Nortevik.Stats;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace NowhereProphet.Conflict.Views {

  public class ConflictView : AbstractParentScreenController, IInputResponder {

    /// <summary>
    /// The view's own interaction mode, kept apart from the conflict's ConflictState. SetState runs
    /// exit work only when leaving Targeting and entry work only when entering Idle; the other
    /// values just block input paths that require Idle or Targeting.
    /// </summary>
    private enum ConflictViewState {
      Idle,
      Preview,
      Targeting,
      Mulligan,
      Outcome
    }

    /// <summary>
    /// Drag resolves the action on drop. Click keeps the token selected after the first click, and
    /// Update moves the arrow to the mouse until a second click picks a target or a right click
    /// cancels.
    /// </summary>
    private enum TargetingMode {
      None,
      Drag,
      Click
    }

    [NonSerialized]
    private ConflictData state;
    [NonSerialized]
    private ConflictController controller;


    private const ScreenMessageView.MessageType illegalHintType = ScreenMessageView.MessageType.Warning;
    private ConflictViewState currentState = ConflictViewState.Idle;
    /// <summary>
    /// When true, the upper UI is invisible and lets raycasts through so the battlefield can be
    /// inspected during the mulligan; Cancel then toggles it back instead of confirming.
    /// </summary>
    private bool mulliganShowBattlefield;
    private TargetingMode currentTargetingMode = TargetingMode.None;

    /// <summary>
    /// The leader that acts for the token being targeted, set in StartTokenTargeting and read by
    /// TryToSelectTarget and the controller calls; null outside Targeting.
    /// </summary>
    [NonSerialized]
    private Leader draggingLeader;
    [NonSerialized]
    private BoardToken draggedToken;
    /// <summary>
    /// Built from the dragged token's target info when targeting starts; its targetList, pattern
    /// and usePatternFromFollower drive the highlights until EndCardTargeting clears it.
    /// </summary>
    [NonSerialized]
    private ViewTargetInfo currentTargetInfo;
    /// <summary>
    /// The token currently under the pointer while targeting, so OnPointerExit reacts only when the
    /// pointer leaves that same token.
    /// </summary>
    [NonSerialized]
    private BoardToken currentTarget;
    /// <summary>
    /// Used twice: during targeting it holds the tokens lit by a pattern preview, and during the
    /// mulligan it holds the hand cards chosen for replacement, which ConfirmMulligan reads.
    /// </summary>
    [NonSerialized]
    private List<BoardToken> currentHighlights = new List<BoardToken>();

    /// <summary>
    /// Reset at the start of each targeting and set when a target is accepted; HideTargetArrow
    /// reads it to choose the confirmed or the canceled hide animation.
    /// </summary>
    private bool successfulAction = false;

    public CanvasGroup upperViewCanvasGroup;
    [Header("Background")]
    public TerrainImage background;
    public SimpleClickView backgroundClicker;
    private WeatherFX weatherFX;

    [Header("Sides")]
    public SideViewManager playerSideView;
    public SideViewManager enemySideView;

    [Header("Popups & Prefabs")]
    public GameObject yourTurnIndicator;
    public TextMeshProUGUI yourTurnDetails;
    public ConflictOutcomePopup outcomePopup;
    public ConflictActionHistory actionHistory;

    [Header("Mulligan")]
    public GameObject mulliganStart;
    public GameObject mulliganDarken;
    public TextMeshProUGUI mulliganHintText;
    public AnchoredPositionTransition playerHands;

    [Header("Buttons")]
    public DropWidgetNoTarget noTargetWidget;
    public ConflictPhaseButton conflictPhaseButton;
    public Button pauseButton;

    [Header("Targeting")]
    public TargetingArrow targetingArrow;

    /// <summary>
    /// How long an AI card play stays on screen before it runs, in seconds; a value of zero or less
    /// makes ShowAIPlayCard wait until any input.
    /// </summary>
    private float enemyCardDuration = 1f;

    // #####################################
    // PUBLIC
    // #####################################

    public void Init(ConflictController controller) {
      // The controller must be set before OnCreate, because OnCreate calls SaveFullGame on it
      // right away.
      this.controller = controller;
      gameObject.SetActive(false);

      actionHistory.Init();
      mulliganStart.gameObject.SetActive(false);
      mulliganDarken.gameObject.SetActive(false);

      // The AI card duration keeps its default of one second unless the player preference exists.
      if(PlayerPrefs.HasKey("enemyCardSpeed")) {
        enemyCardDuration = PlayerPrefs.GetFloat("enemyCardSpeed");
      }
    }

    /// <summary>
    /// Must run before OnCreate, which builds the starting views from the state set here. A null
    /// argument is only logged, and the method carries on.
    /// </summary>
    public void InitData(ConflictData data) {
      if(data == null) {
        Debug.LogError("Conflict View Created but Data is NULL");
      }
      state = data;

      // Destroy potential camp background here
      CampBackgroundView.Hide();

      // Side index 0 is the player and 1 is the enemy everywhere in this class, for example in
      // HighlightInteractables(0, ...) and GetLeader(1).
      playerSideView.Init(state, 0);
      enemySideView.Init(state, 1);

      conflictPhaseButton.Init(state);

      SetupBackground(state.TriggerData, state.CurrentWeather);

      // Power views are interactable only when the conflict allows scrapping, the same flag
      // HighlightInteractables checks before it touches power views.
      playerSideView.EnablePowers(data.CanScrap);

      noTargetWidget.SetInteractable(false);
    }

    /// <summary>
    /// The weather effect is created first so its background color can tint the terrain. Without
    /// trigger data the terrain falls back to Savannah, and without an effect the tint is white.
    /// </summary>
    private void SetupBackground(RouteTriggerData triggerData, string weather) {
      weatherFX = GetWeatherFX(state.CurrentWeather);

      background.SetImage(triggerData != null ? triggerData.terrainType : TerrainType.Savannah);
      background.SetColor(weatherFX != null ? weatherFX.GetBGColor() : Color.white);
    }

    /// <summary>
    /// Returns null when the combatWeatherDisabled preference is non-zero or no prefab exists under
    /// FX/WeatherFX for the name. A null name loads SoftWind.
    /// </summary>
    private WeatherFX GetWeatherFX(string name) {
      if(PlayerPrefs.GetInt("combatWeatherDisabled") != 0) {
        return null;
      }

      if(name == null) {
        name = "SoftWind";
      }

      WeatherFX prefab = Resources.Load<WeatherFX>("FX/WeatherFX/" + name);
      if(prefab == null) {
        return null;
      }

      // The instance sits beside the background under the same parent and is centered. Half the
      // time it is mirrored horizontally, and a zero sizeDelta makes its rect equal its anchor
      // area.
      WeatherFX effect = Instantiate(prefab);
      effect.transform.SetParent(background.transform.parent);
      effect.transform.localPosition = Vector3.zero;
      if(UnityEngine.Random.value < 0.5f) {
        effect.transform.localScale = Vector3.one;
      } else {
        effect.transform.localScale = new Vector3(-1, 1, 1);
      }
      RectTransform rect = effect.transform as RectTransform;
      rect.sizeDelta = Vector2.zero;
      effect.gameObject.SetActive(true);
      return effect;
    }

    /// <summary>
    /// Releases event links on the phase button and side views only while state is set, then clears
    /// state, so a second call skips that part. It also resets every targeting and mulligan field
    /// so the next conflict starts in Idle with no highlights.
    /// </summary>
    public void CleanUpView() {
      if(state != null) {
        conflictPhaseButton.Deinit(state);
        playerSideView.Cleanup(state);
        enemySideView.Cleanup(state);
        state = null;
      }
      if(weatherFX != null) {
        Destroy(weatherFX.gameObject);
      }

      mulliganShowBattlefield = false;
      draggingLeader = null;
      draggedToken = null;
      currentTargetInfo = null;
      currentTarget = null;

      currentHighlights.Clear();

      currentState = ConflictViewState.Idle;

      actionHistory.Clear();
    }

    // #####################################
    // INTERNAL LOGIC
    // #####################################

    void OnEnable() {
      // These are static events shared by all token views, so each subscription is removed in
      // OnDisable; otherwise a disabled view would keep reacting to board input.
      BoardTokenView.onStartDrag += OnStartDrag;
      BoardTokenView.onDroppedOn += OnDropped;
      BoardTokenView.onDrag += OnDrag;
      BoardTokenView.onStopDrag += OnStopDrag;

      BoardTokenView.onPointerEnter += OnPointerEnter;
      BoardTokenView.onPointerExit += OnPointerExit;
      BoardTokenView.onPointerClick += OnPointerClick;

      backgroundClicker.onClicked += OnCanvasClicked;

      conflictPhaseButton.onButtonClicked += HandleOnPhaseButtonClicked;

      // The turn-change handler is attached only if state was already set when the object became
      // enabled.
      if(state != null) {
        state.onTurnChanged += StartTurn;
      }

      noTargetWidget.onDroppedOn += HandleOnNoTargetWidgetDroppedOn;
      noTargetWidget.onClicked += HandleOnNoTargetWidgetClicked;
      noTargetWidget.onPointerEnter += HandleOnNoTargetWidgetPointerEnter;
      noTargetWidget.onPointerExit += HandleOnNoTargetWidgetPointerExit;

      InputHelper.RegisterResponder(this, InputHelper.Button.None);
    }

    private void OnDisable() {
      BoardTokenView.onStartDrag -= OnStartDrag;
      BoardTokenView.onDroppedOn -= OnDropped;
      BoardTokenView.onDrag -= OnDrag;
      BoardTokenView.onStopDrag -= OnStopDrag;

      BoardTokenView.onPointerEnter -= OnPointerEnter;
      BoardTokenView.onPointerExit -= OnPointerExit;
      BoardTokenView.onPointerClick -= OnPointerClick;

      backgroundClicker.onClicked -= OnCanvasClicked;

      conflictPhaseButton.onButtonClicked -= HandleOnPhaseButtonClicked;

      if(state != null) {
        state.onTurnChanged -= StartTurn;
      }

      noTargetWidget.onDroppedOn -= HandleOnNoTargetWidgetDroppedOn;
      noTargetWidget.onClicked -= HandleOnNoTargetWidgetClicked;
      noTargetWidget.onPointerEnter -= HandleOnNoTargetWidgetPointerEnter;
      noTargetWidget.onPointerExit -= HandleOnNoTargetWidgetPointerExit;

      InputHelper.DeRegisterResponder(this);
    }

    /// <summary>
    /// Setting the current state again does nothing. Leaving Targeting always ends the targeting,
    /// whatever the new state is. Entering Idle refreshes the interactable highlights but leaves
    /// the phase button alone.
    /// </summary>
    private void SetState(ConflictViewState newState) {
      if(currentState == newState) {
        return;
      }

      ConflictViewState lastState = currentState;
      currentState = newState;

      switch(lastState) {
        case ConflictViewState.Targeting:
          EndCardTargeting();
          break;
      }

      switch(newState) {
        case ConflictViewState.Idle:
          ShowRemainingActions(false);
          break;
      }
    }

    protected override TopBarView.ShowMode GetTopBarViewMode() {
      return TopBarView.ShowMode.Hidden;
    }

    public override void OnCreate(ScreenParams screenParams) {
      base.OnCreate(screenParams);

      // The game is saved as soon as the conflict screen is created.
      controller.SaveFullGame(false);

      upperViewCanvasGroup.alpha = 1;

      // Starting views are built from the state given in InitData, so InitData must have run
      // first.
      playerSideView.BuildStartingViews(state, 0);
      enemySideView.BuildStartingViews(state, 1);
      yourTurnIndicator.SetActive(false);
      HideRemainingActions();

      CampBackgroundView.Hide();
    }

    /// <summary>
    /// One frame passes before follower positions are updated, and both grids are updated before
    /// the base show animation starts.
    /// </summary>
    public override IEnumerator OnStartShow(ScreenParams screenParams, AnimationParams animParams) {
      yield return null;
      playerSideView.gridView.UpdateAllFollowerPositions(true);
      enemySideView.gridView.UpdateAllFollowerPositions(true);
      yield return StartCoroutine(base.OnStartShow(screenParams, animParams));
    }

    public override void OnShown(ScreenParams screenParams) {
      base.OnShown(screenParams);

      ShowFirstHelp();
      // If the conflict is already in its outcome state when the screen appears, the outcome popup
      // opens at once.
      if(state.CurrentState == ConflictState.ConflictOutcome) {
        ShowOutcomePopup(state.CurrentOutcome);
      }
    }

    public override void OnHidden(ScreenParams screenParams) {
      base.OnHidden(screenParams);
      CleanUpView();
    }

    // =================================
    // ACTION INTERACTABLES
    // =================================

    public void ShowRemainingActions(bool updateButton = true) {
      bool noMoreActions = false;
      if(state.IsPlayerActive()) {
        noMoreActions = HighlightInteractables(0, true);
      }
      if(updateButton) {
        UpdatePhaseButton(noMoreActions);
      }
    }

    /// <summary>
    /// Only changes the button during the player's action phase. A queued next turn wins over "last
    /// action", which wins over idle; for example, with nothing left to do but a turn already
    /// queued, the button shows the queued look.
    /// </summary>
    private void UpdatePhaseButton(bool noMoreActions) {
      if(!state.IsPlayerActive()) {
        return;
      }

      if(state.CurrentState != ConflictState.ActionPhase) {
        return;
      }

      bool isNextTurnQeueued = controller.IsNextTurnQeueued();
      if(isNextTurnQeueued) {
        conflictPhaseButton.MarkAsQueuedAction();
      } else if(noMoreActions) {
        conflictPhaseButton.MarkAsLastAction();
      } else {
        conflictPhaseButton.MarkAsIdle();
      }
    }

    public void HideRemainingActions() {
      HideRemainingActions(null);
    }

    /// <summary>
    /// The ignored token keeps whatever highlight it has, so the token being dragged is not
    /// switched off while everything else is.
    /// </summary>
    public void HideRemainingActions(BoardToken ignoreToken, bool AsIllegalTarget = false) {
      HighlightInteractables(0, false, ignoreToken);
    }

    /// <summary>
    /// Goes through four groups in turn: every follower on the board, the hand of the convoy deck,
    /// the hand of the leader deck, and the leader's power views when scrapping is allowed. Each
    /// gets ShowAsInteractable(show and usable). Followers of the other side are always set
    /// non-interactable, and tokens without a view are skipped. It returns true only when show is
    /// true and nothing was usable. For example, one follower that can act gives false, and show
    /// false always gives false.
    /// </summary>
    private bool HighlightInteractables(int side, bool show, BoardToken ignoreToken = null) {
      Leader leader = state.GetLeader(side);

      List<BoardFollower> activeFollowers = state.GetAllFollowers();
      bool noMoreActions = true;
      bool interactable;
      for(int i = 0; i < activeFollowers.Count; i++) {
        if(activeFollowers[i] == ignoreToken || activeFollowers[i].baseView == null) {
          continue;
        }
        interactable = show && activeFollowers[i].ownerSide == side && activeFollowers[i].CanAct();
        activeFollowers[i].baseView.ShowAsInteractable(interactable);
        if(interactable && noMoreActions) {
          noMoreActions = false;
        }
      }

      CardDeck deck = state.GetConvoyDeck(side);
      for(int i = 0; i < deck.handCards.Count; i++) {
        if(deck.handCards[i] == ignoreToken || deck.handCards[i].baseView == null) {
          continue;
        }
        interactable = show && leader.CanUse(deck.handCards[i]);
        deck.handCards[i].baseView.ShowAsInteractable(interactable);
        if(noMoreActions && interactable) {
          noMoreActions = false;
        }
      }

      deck = state.GetLeaderDeck(side);
      for(int i = 0; i < deck.handCards.Count; i++) {
        if(deck.handCards[i] == ignoreToken || deck.handCards[i].baseView == null) {
          continue;
        }
        interactable = show && leader.CanUse(deck.handCards[i]);
        deck.handCards[i].baseView.ShowAsInteractable(interactable);
        if(noMoreActions && interactable) {
          noMoreActions = false;
        }
      }

      // Power views are skipped entirely when scrapping is off, and power slots with no data are
      // left untouched.
      if(state.CanScrap && leader.sideView.powerViews != null) {
        for(int i = 0; i < leader.sideView.powerViews.Length; i++) {
          if(leader.sideView.powerViews[i].baseData == null) {
            continue;
          }
          interactable = show && leader.CanUse(leader.sideView.powerViews[i].baseData);
          leader.sideView.powerViews[i].ShowAsInteractable(interactable);
          if(noMoreActions && interactable) {
            noMoreActions = false;
          }
        }
      }

      return show && noMoreActions;
    }

    // =================================
    // TARGETING
    // =================================

    // Can not be declared as C# function in event system
    private bool IsDragLegal(BoardTokenView token, bool isLegalDrag) {
      // Only the player's own token whose data still points back at this view may start targeting,
      // and only in the action phase while the view is Idle.
      if(state.CurrentState != ConflictState.ActionPhase || currentState != ConflictViewState.Idle) {
        return false;
      }
      if(token.baseData.ownerSide != 0) {
        return false;
      }
      if(token.baseData.baseView != token) {
        return false;
      }

      // Make sure played card is in hand (in case of double clicks)
      BoardCard card = token.baseData as BoardCard;
      if(card != null) {
        CardDeck deck = state.GetDeck(card);
        if(deck != null && !deck.handCards.Contains(card)) {
          Debug.LogWarning("Trying to drag a card that is not in the hand anymore!");
          return false;
        }

        // When the view reports the drag as illegal, a card may still be picked up for scrapping
        // if its leader is refreshed and its draw pile is not empty; only then does the card view
        // start its drag animation.
        Leader owner = state.GetLeader(card);
        bool hasScrapMomentum = false;
        if(!isLegalDrag) {
          hasScrapMomentum = owner.isRefreshed && deck.drawPile.Count > 0;
          // Only animate the card when actually enabling the scrap option
          if(hasScrapMomentum) {
            card.view.SetDragging(true);
          }
        }

        // Shows the card's cost on the momentum display while it is picked up; EndCardTargeting
        // sets it back to zero.
        owner.view.momentum.MarkConsumption(card.GetCost());

        // For a drag the view calls legal, hasScrapMomentum stays false and the result rests on
        // CanPayCard alone.
        return hasScrapMomentum || owner.CanPayCard(card);
      }

      // Anything that is not a card needs the view to call the drag legal. Followers must also be
      // neither exhausted nor obstacles, and powers must be usable by their owner's leader.
      if(!isLegalDrag) {
        return false;
      }

      // Only start if the follower can do an action
      BoardFollower follower = token.baseData as BoardFollower;
      if(follower != null) {
        return !follower.isExhausted && !follower.IsObstacle();
      }

      BoardPower power = token.baseData as BoardPower;
      if(power != null) {
        Leader owner = state.GetLeader(power.ownerSide);
        return owner.CanUse(power);
      }

      return false;
    }

    /// <summary>
    /// The mode is stored before SetState because leaving Targeting later resets it. Resetting
    /// successfulAction makes a cancel show the canceled arrow. The dragged token is lit as active
    /// while every other interactable highlight is turned off.
    /// </summary>
    private void StartTokenTargeting(Leader owner, BoardToken token, TargetingMode mode) {
      currentTargetingMode = mode;

      SetState(ConflictViewState.Targeting);

      successfulAction = false;

      draggingLeader = owner;
      draggedToken = token;
      draggedToken.baseView.ShowAsActive(true);
      HideRemainingActions(draggedToken, true);

      ViewTargetInfo viewInfo = GetTargetInfo(draggedToken);
      // A token with no target info leaves currentTargetInfo null, and ShowLegalTargets then shows
      // nothing at all, including scrap powers and the no-target widget.
      currentTargetInfo = viewInfo != null ? new ViewTargetInfo(viewInfo) : null;
      ShowLegalTargets(true);

      targetingArrow.SetStartPos(token.baseView.transform.position, TargetingArrow.PointerType.Attack);
      targetingArrow.Show();
    }

    /// <summary>
    /// The same code lights and unlights targets, so EndCardTargeting calling it with false
    /// reverses what StartTokenTargeting showed. Attack markers are only added here and never
    /// removed.
    /// </summary>
    private void ShowLegalTargets(bool highlight) {
      if(currentTargetInfo == null) {
        return;
      }
      for(int i = 0; i < currentTargetInfo.targetList.Count; i++) {
        if(currentTargetInfo.targetList[i].baseView == null) {
          continue;
        }
        currentTargetInfo.targetList[i].baseView.ShowAsTarget(highlight);
      }

      BoardCard card = draggedToken as BoardCard;
      BoardPower power = draggedToken as BoardPower;
      if(card != null) {
        // Allow scrapping in normal state, but when targeting only if not exhausted and only in the action phase
        if(draggingLeader.isRefreshed && draggingLeader.ownerSide == 0 && state.CanScrap) {
          for(int i = 0; i < draggingLeader.boardPowers.Count; i++) {
            if(draggingLeader.boardPowers[i].IsScrapPower() && !draggingLeader.boardPowers[i].isExhausted) {
              draggingLeader.boardPowers[i].view.ShowAsTarget(highlight);
            }
          }
        }

        // Non drag card can be discarded onto the NoTargetWidget
        if(draggingLeader.ownerSide == 0 && card.HasNoManualTarget()) {
          noTargetWidget.SetInteractable(highlight);
        }

        if(highlight) {
          HighlighAttackMarkers(null, card);
        }
        return;
      }

      // Powers get no attack markers; at most they enable the no-target widget when they need no
      // manual target.
      if(power != null) {
        if(draggingLeader.ownerSide == 0 && power.HasNoManualTarget()) {
          noTargetWidget.SetInteractable(highlight);
        }
        return;
      }

      if(highlight) {
        BoardFollower follower = draggedToken as BoardFollower;
        if(follower != null) {
          HighlighAttackMarkers(follower, null);
        }
      }
    }

    /// <summary>
    /// Marks the grid of the attacker's own side for a board follower that can attack, or for a
    /// follower card whose card data can attack. Any other card or token returns without marking.
    /// </summary>
    private void HighlighAttackMarkers(BoardFollower follower, BoardCard card) {
      int ownerSide;
      bool hasSniper;

      if(follower != null) {
        if(!follower.CanAttack()) {
          return;
        }
        ownerSide = follower.ownerSide;
        hasSniper = follower.HasKeyword(Keywords.Sniper);
      } else if(card != null) {
        CardFollower followerCard = card.GetCard() as CardFollower;
        if(followerCard == null || !followerCard.canAttack) {
          return;
        }
        ownerSide = card.ownerSide;
        hasSniper = followerCard.keywords.HasFlag(Keywords.Sniper);
      } else {
        return;
      }

      Grid grid = state.GetGrid(ownerSide);
      // Per row, slots whose x is below the first follower's x, or the whole row when it has no
      // follower, get the Frontline marker. The remaining slots get Sniper when the attacker has
      // Sniper, otherwise Cover only on the slot right after a Cover front follower. Example with
      // width 3 and the first follower at x 1 with Cover: x 0 is Frontline, x 1 gets nothing, x 2
      // is Cover.
      for(int y = 0; y < grid.Height; y++) {
        BoardFollower front = state.GetFirstFollowerInRow(grid.OnwerSide, y);
        for(int x = 0; x < grid.Width; x++) {
          if(front == null || front.Pos.x > x) {
            grid.GetSlot(x, y).view.ShowAttackMarker(SlotView.MarkerType.Frontline);
            continue;
          }

          // If it can attack, the target must be sniper, cover (next slot infront of a cover unit) or the target itself
          if(hasSniper) {
            grid.GetSlot(x, y).view.ShowAttackMarker(SlotView.MarkerType.Sniper);
          } else if(front != null && x == front.Pos.x + 1 && front.HasKeyword(Keywords.Cover)) {
            grid.GetSlot(x, y).view.ShowAttackMarker(SlotView.MarkerType.Cover);
          }
        }
      }

      // Blast could hit the leader
      if(follower != null && follower.HasKeyword(Keywords.Blast) && follower.CanAttack()) {
        grid = state.GetGrid(state.GetOpposingSide(ownerSide));
        for(int y = 0; y < grid.Height; y++) {
          for(int x = 0; x < grid.Width; x++) {
            grid.GetSlot(x, y).view.ShowAttackMarker(SlotView.MarkerType.Blast);
          }
        }
      }
    }

    /// <summary>
    /// Cards and powers ask their own targeting rules with their owner's leader. A follower gets
    /// its combined attack and move targets from the state, and any other token type gives null.
    /// </summary>
    private ViewTargetInfo GetTargetInfo(BoardToken token) {
      BoardCard card = token as BoardCard;
      if(card != null) {
        return card.GetTargetInfo(state, state.GetLeader(card));
      }

      BoardPower power = token as BoardPower;
      if(power != null) {
        return power.GetTargetInfo(state, state.GetLeader(power.ownerSide));
      }

      BoardFollower follower = token as BoardFollower;
      if(follower != null) {
        return state.GetFollowerAttackMoveTargets(follower, true, true);
      }

      return null;
    }

    /// <summary>
    /// Converts the screen point into a world point on the plane of the first child Canvas's
    /// RectTransform, so the arrow tip tracks the pointer on that canvas. Outside Targeting it does
    /// nothing.
    /// </summary>
    private void UpdateTargetingArrow(Vector3 pos, Camera camera) {
      if(currentState != ConflictViewState.Targeting) {
        return;
      }

      var conflictCanvas = GetComponentInChildren<Canvas>();
      RectTransform rectTrans = conflictCanvas.GetComponent<RectTransform>();
      Vector3 actualPos;
      RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTrans, pos, camera, out actualPos);
      targetingArrow.SetTargetPos(actualPos);
    }

    /// <summary>
    /// With pattern None it stops unless a follower pattern was asked for and the dragged token is
    /// a follower. A null target previews the dragged effect from a fixed GridPos rather than a
    /// slot, as the no-target widget preview does. Otherwise it takes the follower's pattern, then
    /// the effect source's target definition, then the bare pattern around the target's position.
    /// </summary>
    private void HighlightGridPattern(BoardToken target, TargetPattern pattern, bool usePatternFromFollower = false) {
      BoardFollower follower = usePatternFromFollower ? draggedToken as BoardFollower : null;

      if(pattern == TargetPattern.None) {
        if(!usePatternFromFollower || follower == null) {
          return;
        }
      }

      List<BoardToken> tokens;
      IEffectSource effectSource = draggedToken as IEffectSource;
      if(target == null) {
        tokens = state.GetPatternTargets(draggedToken, new GridPos(0, -1, -1), effectSource.GetTargetDefinition(), null);
      } else if(usePatternFromFollower && follower != null) {
        tokens = state.GetFollowerPatternTargets(follower, target);
      } else if(follower == null && effectSource != null) {
        tokens = state.GetPatternTargets(draggedToken, target.Pos, effectSource.GetTargetDefinition(), target);
      } else {
        tokens = state.GetPatternTargets(target.Pos, pattern, target);
      }

      // The list is replaced on each call, and every token in it is expected to have a view.
      currentHighlights.Clear();
      for(int i = 0; i < tokens.Count; i++) {
        tokens[i].baseView.ShowAsPatternTarget(true);
        currentHighlights.Add(tokens[i]);
      }
    }

    private void DeHighlightGridPattern() {
      if(currentHighlights == null) {
        return;
      }
      for(int i = 0; i < currentHighlights.Count; i++) {
        if(currentHighlights[i].baseView != null) {
          currentHighlights[i].baseView.ShowAsPatternTarget(false);
        }
      }
      currentHighlights.Clear();
    }

    /// <summary>
    /// The scrap case is checked before CanUse, so a refreshed leader can scrap a card it could not
    /// pay for, matching what IsDragLegal let through. successfulAction is set before SetState so
    /// the targeting end hides the arrow with the right animation. Every path returns to Idle, a
    /// failed one included.
    /// </summary>
    private void TryToSelectTarget(BoardToken target) {
      if(currentState != ConflictViewState.Targeting) {
        return;
      }

      BoardPower targetPower = target as BoardPower;
      if(draggingLeader.isRefreshed && draggedToken is BoardCard && targetPower != null && targetPower.IsScrapPower()) {
        // Player refreshed and can scrap and has power => Scrap a card for momentum (special case)
        controller.DoUsePower(draggingLeader, targetPower, (BoardCard)draggedToken);
        successfulAction = true;
      } else if(draggingLeader.CanUse(draggedToken)) {
        successfulAction = TriggerTargetAction(target);
      } else {
        ShowIllegalTargetEndMessage(target);
      }

      SetState(ConflictViewState.Idle);
    }

    /// <summary>
    /// Dispatches on the dragged token's type. A follower dropped on a slot of its own side moves,
    /// and on any other slot or damageable token it attacks. Any other target for a follower
    /// returns false so the action counts as not done.
    /// </summary>
    private bool TriggerTargetAction(BoardToken target) {
      BoardCard card = draggedToken as BoardCard;
      if(card != null) {
        controller.DoPlayCard(draggingLeader, card, target);
        return true;
      }

      BoardFollower follower = draggedToken as BoardFollower;
      if(follower != null) {
        if(target is GridSlot) {
          if(target.Pos.side == follower.ownerSide) {
            controller.DoFollowerMove(draggingLeader, follower, target as GridSlot);
          } else {
            controller.DoFollowerAttack(draggingLeader, follower, target);
          }
        } else if(target is IBoardTokenDamageable) {
          controller.DoFollowerAttack(draggingLeader, follower, target);
        } else {
          return false;
        }
        return true;
      }

      BoardPower power = draggedToken as BoardPower;
      if(power != null) {
        controller.DoUsePower(draggingLeader, power, target);
        return true;
      }

      return false;
    }

    /// <summary>
    /// ShowLegalTargets and the momentum reset read draggedToken and draggingLeader, so they must
    /// run before those fields are cleared below.
    /// </summary>
    private void EndCardTargeting() {
      currentTargetingMode = TargetingMode.None;

      DeHighlightGridPattern();

      if(draggedToken != null && draggedToken.baseView != null) {
        draggedToken.baseView.ShowAsActive(false);
      }
      ShowLegalTargets(false);

      HideTargetArrow();

      // Undoes the cost preview that IsDragLegal set on the momentum display.
      if(draggedToken is BoardCard) {
        Leader owner = state.GetLeader(draggedToken.ownerSide);
        owner.view.momentum.MarkConsumption(0);
      }

      draggedToken = null;
      draggingLeader = null;
      currentTarget = null;
      currentTargetInfo = null;

      ShowRemainingActions(false);
    }

    private void HideTargetArrow() {
      if(successfulAction) {
        targetingArrow.HideConfirmed();
      } else {
        targetingArrow.HideCanceled();
      }
    }

    /// <summary>
    /// Picks the overload by runtime type; tokens that are neither follower, card nor power show no
    /// message.
    /// </summary>
    private void ShowIllegalTargetStartMessage(BoardToken token) {
      BoardFollower follower = token as BoardFollower;
      if(follower != null) {
        ShowIllegalTargetStartMessage(follower);
        return;
      }
      BoardCard card = token as BoardCard;
      if(card != null) {
        ShowIllegalTargetStartMessage(card);
        return;
      }
      BoardPower power = token as BoardPower;
      if(power != null) {
        ShowIllegalTargetStartMessage(power);
        return;
      }
    }

    /// <summary>
    /// Only the first matching reason is shown: obstacle, then stunned, then unable to act.
    /// </summary>
    private void ShowIllegalTargetStartMessage(BoardFollower follower) {
      if(follower == null) {
        return;
      }
      if(follower.IsObstacle()) {
        ScreenManager.ShowMessage(LocaStrings.messageConflictUnitIsObstacle, ScreenMessageView.MessageType.Warning);
      } else if(follower.isStunned) {
        ScreenManager.ShowMessage(LocaStrings.messageConflictUnitIsStunned, ScreenMessageView.MessageType.Warning);
      } else if(!follower.CanAct()) {
        ScreenManager.ShowMessage(LocaStrings.messageConflictUnitIsExhausted, ScreenMessageView.MessageType.Warning);
      }
    }

    /// <summary>
    /// The only start-time reason for a card is missing momentum, which also makes the player's
    /// momentum display flash.
    /// </summary>
    private void ShowIllegalTargetStartMessage(BoardCard card) {
      if(card == null) {
        return;
      }

      Leader owner = state.GetLeader(card);
      if(!owner.CanPayCard(card)) {
        ScreenManager.ShowMessage(LocaStrings.messageConflictCardNoMomentum, ScreenMessageView.MessageType.Warning);
        playerSideView.leaderView.AlertMomentum();
      }
    }

    /// <summary>
    /// An exhausted power is reported before an exhausted leader; a power that fails for any other
    /// reason shows nothing.
    /// </summary>
    private void ShowIllegalTargetStartMessage(BoardPower power) {
      if(power == null) {
        return;
      }
      if(power.isExhausted) {
        ScreenManager.ShowMessage(LocaStrings.messageConflictPowerExhausted, ScreenMessageView.MessageType.Warning);
      } else if(!state.GetLeader(power.ownerSide).isRefreshed) {
        ScreenManager.ShowMessage(LocaStrings.messageConflictLeaderExhausted, ScreenMessageView.MessageType.Warning);
      }
    }



    /// <summary>
    /// Messages depend on the dragged token, not on the target; for dragged powers nothing is
    /// shown.
    /// </summary>
    private void ShowIllegalTargetEndMessage(BoardToken token) {
      BoardFollower follower = draggedToken as BoardFollower;
      if(follower != null) {
        ShowIllegalTargetEndMessage(follower, token);
        return;
      }
      BoardCard card = draggedToken as BoardCard;
      if(card != null) {
        ShowIllegalTargetEndMessage(card, token);
        return;
      }
    }

    /// <summary>
    /// Explains the first matching reason a follower's drop was refused. Targets that are not a
    /// follower, leader or slot get a generic message, and a drop on an occupied slot stays silent.
    /// </summary>
    private void ShowIllegalTargetEndMessage(BoardFollower follower, BoardToken target) {
      if(follower == null) {
        return;
      }

      BoardFollower targetFollower = target as BoardFollower;
      Leader targetLeader = target as Leader;
      GridSlot targetSlot = target as GridSlot;

      if(targetFollower == null && targetLeader == null && targetSlot == null) {
        ScreenManager.ShowMessage(LocaStrings.messageConflictUnitIllegalTarget, ScreenMessageView.MessageType.Warning);
        return;
      }

      if(targetSlot != null) {
        if(state.IsSlotOccupied(targetSlot)) {
          return;
        }
        if(!follower.CanMove()) {
          ScreenManager.ShowMessage(LocaStrings.messageConflictUnitMoveNone, ScreenMessageView.MessageType.Warning);
        } else if(targetSlot.ownerSide != follower.ownerSide) {
          ScreenManager.ShowMessage(LocaStrings.messageConflictUnitMoveEnemySlot, ScreenMessageView.MessageType.Warning);
        }
      } else if(target.ownerSide != draggedToken.ownerSide || (targetFollower != null && targetFollower.IsObstacle())) {
        // Attacking enemies
        if(!follower.CanAttack()) {
          ScreenManager.ShowMessage(LocaStrings.messageConflictUnitAttackNone, ScreenMessageView.MessageType.Warning);
        } else if(!follower.IsInAttackPos) {
          ScreenManager.ShowMessage(LocaStrings.messageConflictUnitAttackNotFirst, ScreenMessageView.MessageType.Warning);
        } else if(targetLeader != null && state.HasSideTauntInFront(target.ownerSide)) {
          ScreenManager.ShowMessage(LocaStrings.messageConflictUnitAttackTauntLeader, ScreenMessageView.MessageType.Warning);
        } else if(targetFollower != null && state.HasSideTauntInFront(targetFollower.Pos.side)) {
          ScreenManager.ShowMessage(LocaStrings.messageConflictUnitAttackTauntUnit, ScreenMessageView.MessageType.Warning);
        } else if(targetFollower != null && targetFollower.HasKeyword(Keywords.Stealth)) {
          ScreenManager.ShowMessage(LocaStrings.messageConflictUnitAttackTargetStealth, ScreenMessageView.MessageType.Warning);
        } else if(targetFollower != null && !targetFollower.IsInAttackablePos) {
          ScreenManager.ShowMessage(LocaStrings.messageConflictUnitAttackTargetNotFirst, ScreenMessageView.MessageType.Warning);
        }
      } else if(targetFollower != null) {
        ScreenManager.ShowMessage(LocaStrings.messageConflictUnitAttackNotOwn, ScreenMessageView.MessageType.Warning);
        // Attacking leader can not be an issue, since the target will only be the opposing leader
      } else if(targetLeader != null) {
        ScreenManager.ShowMessage(LocaStrings.messageConflictUnitAttackNotSelf, ScreenMessageView.MessageType.Warning);
      }
    }

    /// <summary>
    /// Missing momentum is reported first. An unrefreshed leader dropping onto a power gets the
    /// leader-exhausted message because scrapping needs a refreshed leader; every other refusal
    /// gets the generic illegal-target message.
    /// </summary>
    private void ShowIllegalTargetEndMessage(BoardCard card, BoardToken target) {
      if(card == null) {
        return;
      }

      Leader owner = state.GetLeader(card);
      if(!owner.CanPayCard(card)) {
        ScreenManager.ShowMessage(LocaStrings.messageConflictCardNoMomentum, ScreenMessageView.MessageType.Warning);
        playerSideView.leaderView.AlertMomentum();
        return;
      }

      if(!owner.isRefreshed && target is BoardPower) {
        // Unrefreshed leader is not allowed to target cards
        ScreenManager.ShowMessage(LocaStrings.messageConflictLeaderExhausted, ScreenMessageView.MessageType.Warning);
      } else {
        ScreenManager.ShowMessage(LocaStrings.messageConflictCardIllegalTarget, ScreenMessageView.MessageType.Warning);
      }
    }

    // =================================
    // MULLIGAN
    // =================================

    public void ShowMulliganStart() {
      // Darkens the board and moves the hands from position A to B; ConfirmMulligan moves them
      // back.
      mulliganDarken.SetActive(true);
      playerHands.TransitFromAToB();
    }

    /// <summary>
    /// Every card in the player's hands from both decks is marked interactable, and the hint names
    /// the side that will start.
    /// </summary>
    public void ShowMulliganActions() {
      mulliganStart.SetActive(true);
      mulliganHintText.text = LocaStrings.mulliganHint + "\n" + LocaStrings.MulliganTurnStart(state.GetActiveSide());
      List<BoardCard> cards = state.GetHandCards(DeckType.Both, 0);
      for(int i = 0; i < cards.Count; i++) {
        cards[i].baseView.ShowAsInteractable(true);
      }
    }

    // Can not be declared as C# function in event system
    public void ConfirmMulligan() {
      if(controller.IsCommandHandlerBusy()) {
        return;
      }
      List<BoardCard> mulliganCards = new List<BoardCard>();
      for(int i = 0; i < currentHighlights.Count; i++) {
        BoardCard card = currentHighlights[i] as BoardCard;
        currentHighlights[i].baseView.ShowAsActive(false);
        if(card != null) {
          mulliganCards.Add(card);
        }
      }
      currentHighlights.Clear();
      controller.ResolveMulligan(mulliganCards);
      mulliganStart.SetActive(false);
      mulliganDarken.SetActive(false);
      playerHands.TransitFromBToA();
    }

    /// <summary>
    /// Hides the upper UI with alpha 0 and stops it from blocking raycasts, so the battlefield
    /// underneath can be clicked; calling it again restores both.
    /// </summary>
    public void ToggleMulliganOverlay() {
      mulliganShowBattlefield = !mulliganShowBattlefield;
      upperViewCanvasGroup.alpha = mulliganShowBattlefield ? 0f : 1f;
      upperViewCanvasGroup.blocksRaycasts = !mulliganShowBattlefield;
    }

    // =================================
    // TURN AND STATE CHANGES
    // =================================

    // Hide any player hints at the start or the turn
    public void StartConflict(bool isFirstStart) {
      HideRemainingActions();

      if(isFirstStart) {
        SoundManager.PlaySfx("ConflictStart");
      }
    }

    public void EndTurn(int side) {
      HideRemainingActions();
    }

    /// <summary>
    /// Handles onTurnChanged. On the enemy's turn the indicator is hidden and nothing else happens.
    /// On TurnsTaken 1 the indicator shows without details and the method returns before
    /// highlighting actions. Later turns show a fixed +1 momentum text and highlight the remaining
    /// actions with the phase button updated.
    /// </summary>
    public void StartTurn(int numTurns) {
      if(!state.IsPlayerActive()) {
        yourTurnIndicator.gameObject.SetActive(false);
        return;
      }
      yourTurnIndicator.gameObject.SetActive(true);
      SoundManager.PlaySfx("TurnStart");

      if(state.TurnsTaken == 1) {
        yourTurnDetails.gameObject.SetActive(false);
        return;
      }

      if(state.TurnsTaken > 1) {
        yourTurnDetails.gameObject.SetActive(true);
      }
      string momentumChange = "+" + 1 + "<style=momentum>";

      yourTurnDetails.SetText(momentumChange);

      ShowRemainingActions(true);
    }

    /// <summary>
    /// Entering Outcome also ends any targeting still open. Stat changes and rewards are passed as
    /// null on a loss, while losses are always shown.
    /// </summary>
    public void ShowOutcomePopup(ConflictOutcome outcome) {
      SetState(ConflictViewState.Outcome);

      int outcomeDamage = controller.GetOutcomeDamage();
      int outcomeFollowerWoundsSelf = controller.GetOutcomeFollowerWounds(false);
      int outcomeFollowerWoundsEnemy = controller.GetOutcomeFollowerWounds(true);

      ConflictOutcomePopup popup = Instantiate(outcomePopup);
      popup.gameObject.SetActive(true);
      popup.SetOutcome(outcome);
      popup.SetAsFinalOutcome(state.IsFinalBoss());
      popup.ShowChanges(outcome != ConflictOutcome.Loss ? state.ConflictStatChanges : null);
      popup.ShowLosses(outcomeDamage, outcomeFollowerWoundsSelf, outcomeFollowerWoundsEnemy);
      popup.ShowRewards(outcome != ConflictOutcome.Loss ? state.ConflictRewards : null);

      // The popup is an instance, so the handler removes itself on accept before the conflict
      // ends.
      popup.onAcceptOutcome += HandleOnAcceptOutcomePopup;

      popup.SetHelpState(state.HasGainedKillBlessing());

      SoundManager.PlaySfx("UIWindowOpen");
      ScreenManager.TriggerShowOverlay(popup);
      if(weatherFX != null) {
        weatherFX.EnableSound(false);
      }
    }

    /// <summary>
    /// Accepting the popup is the only shown path that calls EndConflict.
    /// </summary>
    private void HandleOnAcceptOutcomePopup(ConflictOutcomePopup popup) {
      popup.onAcceptOutcome -= HandleOnAcceptOutcomePopup;

      controller.EndConflict();
    }

    // =================================
    // HELP
    // =================================

    private void ShowFirstHelp() {
      if(state.IsPlayerActive() && TutorialManager.IsHelpEnabled()) {
        TutorialManager.ShowHelp(GetFirstHelpName());
      }
    }

    /// <summary>
    /// Returns the first unseen tutorial in a fixed order. The scrap tutorial needs scrapping
    /// allowed and no scrapped card in this game's stats, and the powers tutorial needs the
    /// player's leader to have more than one power.
    /// </summary>
    private string GetFirstHelpName() {
      // First check generic tutorial stuff
      if(!TutorialManager.HasSeenTutorial("conflict_basics")) {
        return "conflict_basics";
      }
      if(!TutorialManager.HasSeenTutorial("conflict_deck")) {
        return "conflict_deck";
      }
      if(state.CanScrap && !TutorialManager.HasSeenTutorial("conflict_scrap") && GameStats.GetInt(GameStatsScope.Game, "ConflictCardsScrapped") == 0) {
        return "conflict_scrap";
      }
      if(state.CanScrap && !TutorialManager.HasSeenTutorial("conflict_powers") && state.GetLeader(0).boardPowers.Count > 1) {
        return "conflict_powers";
      }

      if(!TutorialManager.HasSeenTutorial("conflict_positioning")) {
        return "conflict_positioning";
      }

      return null;
    }

    /// <summary>
    /// Help is offered only while the view is Idle, so it never interrupts targeting or the
    /// outcome.
    /// </summary>
    public void ShowHelp() {
      if(currentState != ConflictViewState.Idle) {
        return;
      }
      if(TutorialManager.IsHelpEnabled()) {
        TutorialManager.ShowHelp(GetHelpName());
      }
    }

    /// <summary>
    /// On the player's turn it suggests unit basics, then attacking when a follower can attack, is
    /// not exhausted and is in attack position. It suggests attacking the leader only from turn 7
    /// on, with the enemy at full health and no taunt in front of side 1. On the enemy's turn it
    /// suggests taunt when an enemy taunt follower is attackable. Either turn may end with unit
    /// death when a named player follower of type Followers is dead. Otherwise it returns null.
    /// </summary>
    private string GetHelpName() {
      // First check generic tutorial stuff
      if(state.IsPlayerActive()) {
        if(!TutorialManager.HasSeenTutorial("conflict_unit") && state.GetAllFollowersByOwner(0).Count > 0) {
          return "conflict_unit";
        }
        if(!TutorialManager.HasSeenTutorial("conflict_attack")) {
          List<BoardFollower> followers = state.GetAllFollowersByOwner(0);
          for(int i = 0; i < followers.Count; i++) {
            if(followers[i].CanAttack() && !followers[i].isExhausted && followers[i].IsInAttackPos) {
              return "conflict_attack";
            }
          }
        }

        if(!TutorialManager.HasSeenTutorial("conflict_attackleader")) {
          Leader enemy = state.GetLeader(1);
          if(state.TurnsTaken >= 7 && enemy.Health == enemy.startingHealth && !state.HasSideTauntInFront(1)) {
            List<BoardFollower> followers = state.GetAllFollowersByOwner(0);
            for(int i = 0; i < followers.Count; i++) {
              if(followers[i].CanAttack() && !followers[i].isExhausted && followers[i].IsInAttackPos) {
                return "conflict_attackleader";
              }
            }
          }
        }
      } else {
        // Taunt for enemy, if the player has time to think
        if(!TutorialManager.HasSeenTutorial("conflict_taunt")) {
          List<BoardFollower> followers = state.GetAllFollowersByOwner(1);
          for(int i = 0; i < followers.Count; i++) {
            if(followers[i].HasKeyword(Keywords.Taunt) && followers[i].IsInAttackablePos) {
              return "conflict_taunt";
            }
          }
        }
      }

      if(!TutorialManager.HasSeenTutorial("conflict_unitdeath")) {
        List<BoardFollower> graveyard = state.GetAllDeadFollowers();
        for(int i = 0; i < graveyard.Count; i++) {
          if(graveyard[i].ownerSide == 0 && graveyard[i].IsUnitType(UnitType.Followers) && graveyard[i].followerName != null) {
            return "conflict_unitdeath";
          }
        }
      }

      return null;
    }

    /// <summary>
    /// Returns true when the hint was shown, and HandleOnPhaseButtonClicked then does not end the
    /// turn on that press.
    /// </summary>
    private bool ShowEndTurnHelp() {
      if(TutorialManager.IsHelpEnabled() && !TutorialManager.HasSeenTutorial("conflict_unitmoves")) {
        List<BoardFollower> followers = state.GetAllFollowers();
        for(int i = 0; i < followers.Count; i++) {
          if(followers[i].ownerSide == 0 && followers[i].CanAct()) {
            return TutorialManager.ShowHelp("conflict_unitmoves");
          }
        }
      }
      return false;
    }

    /// <summary>
    /// The same call opens and closes the action history, filling it from the state's log when
    /// opening.
    /// </summary>
    public void ShowActionHistory() {
      if(actionHistory.IsShowing()) {
        actionHistory.Hide();
      } else {
        actionHistory.ShowHistory(state.GetLog());
      }
    }

    public void StopTargeting() {
      if(currentState != ConflictViewState.Idle) {
        SetState(ConflictViewState.Idle);
      }
    }

    // =================================
    // UPDATE FUNCTIONS
    // =================================

    void Update() {
      if(state == null) {
        return;
      }
      state.TimePlayed += Time.deltaTime;

      // Handle sticky clicked cards
      if(currentTargetingMode == TargetingMode.Click && state.IsPlayerActive()) {
        UpdateTargetingArrow(EventSystem.current.currentInputModule.input.mousePosition, Camera.main);
      }
    }

    // =================================
    // CALLBACK LISTENERS
    // =================================

    public void ButtonEvent(InputHelper.Button buttons) {
      if(buttons.HasFlag(InputHelper.Button.Cancel)) {
        if(state.CurrentState == ConflictState.MulliganSelect) {
          if(mulliganShowBattlefield) {
            ToggleMulliganOverlay();
          } else {
            ConfirmMulligan();
          }
        } else if(state.CurrentState == ConflictState.ActionPhase && currentState == ConflictViewState.Targeting && state.IsPlayerActive()) {
          SetState(ConflictViewState.Idle);
        } else if(actionHistory.IsShowing()) {
          actionHistory.Hide();
        } else {
          pauseButton.onClick.Invoke();
        }
      } else if(buttons.HasFlag(InputHelper.Button.EndTurn)) {
        HandleOnPhaseButtonClicked();
      } else if(buttons.HasFlag(InputHelper.Button.Pause)) {
        pauseButton.onClick.Invoke();
      }
    }

    /// <summary>
    /// A background click during the player's targeting cancels it, and that click shows no click
    /// effect.
    /// </summary>
    private void OnCanvasClicked(PointerEventData eventData) {
      if(state.CurrentState == ConflictState.ActionPhase && currentState == ConflictViewState.Targeting && state.IsPlayerActive()) {
        SetState(ConflictViewState.Idle);
      } else if(eventData.pointerId >= -1) { // -1 = Keyboard and Mouse, 0+ = touches
        background.ShowBGClickFX(eventData);
      }
    }

    /// <summary>
    /// Any targeting is ended first. During the mulligan the button confirms it, and in the action
    /// phase it ends the player's turn unless an end-turn hint was shown.
    /// </summary>
    private void HandleOnPhaseButtonClicked() {
      if(!state.IsPlayerActive()) {
        return;
      }

      if(currentState != ConflictViewState.Idle) {
        SetState(ConflictViewState.Idle);
      }

      if(state.CurrentState == ConflictState.MulliganSelect) {
        ConfirmMulligan();
      } else if(state.CurrentState == ConflictState.ActionPhase) {
        if(ShowEndTurnHelp()) {
          return;
        }
        controller.DoEndTurn(state.GetLeader(0));
      }
    }

    /// <summary>
    /// Acts only during click targeting on the player's turn; a right click cancels and any other
    /// button uses no target.
    /// </summary>
    private void HandleOnNoTargetWidgetClicked(PointerEventData eventData, bool interactable) {
      if(currentTargetingMode == TargetingMode.Click && state.IsPlayerActive()) {
        if(eventData.button == PointerEventData.InputButton.Right) {
          SetState(ConflictViewState.Idle);
        } else {
          DoNoTarget();
        }
      }
    }

    /// <summary>
    /// The drop counterpart of the click handler, and it acts only during drag targeting.
    /// </summary>
    private void HandleOnNoTargetWidgetDroppedOn(PointerEventData eventData, bool interactable) {
      if(currentTargetingMode == TargetingMode.Drag && state.IsPlayerActive()) {
        DoNoTarget();
      }
    }

    /// <summary>
    /// Cards and powers without a manual target are resolved with their owner's leader as the
    /// target; dragged followers are ignored.
    /// </summary>
    private void DoNoTarget() {
      if(draggedToken is BoardCard || draggedToken is BoardPower) {
        TryToSelectTarget(state.GetLeader(draggedToken.ownerSide));
      }
    }

    private void HandleOnNoTargetWidgetPointerEnter(PointerEventData eventData) {
      if(state.IsPlayerActive()) {
        ShowNoTargetPreview(true);
      }
    }

    private void HandleOnNoTargetWidgetPointerExit(PointerEventData eventData) {
      if(state.IsPlayerActive()) {
        ShowNoTargetPreview(false);
      }
    }

    /// <summary>
    /// Only for cards: hovering the widget colors the arrow positive and previews the pattern with
    /// no target, and leaving it undoes both.
    /// </summary>
    private void ShowNoTargetPreview(bool showPreview) {
      if(currentState != ConflictViewState.Targeting) {
        return;
      }
      BoardCard card = draggedToken as BoardCard;
      if(card == null) {
        // Currently only cards are supported
        return;
      }

      if(!showPreview) {
        targetingArrow.ResetLineColor();
        DeHighlightGridPattern();
      } else {
        targetingArrow.OverrideLineColor(Config.positiveColor);
        HighlightGridPattern(null, currentTargetInfo.pattern);
      }
    }

    /// <summary>
    /// Repeats the gate checks of IsDragLegal and adds the player-turn check before starting drag
    /// targeting with the active leader.
    /// </summary>
    public void OnStartDrag(BoardTokenView token, PointerEventData eventData, bool legalDrag) {
      if(state.CurrentState != ConflictState.ActionPhase || currentState != ConflictViewState.Idle || token.baseData.ownerSide != 0 || !state.IsPlayerActive()) {
        return;
      }

      if(IsDragLegal(token, legalDrag)) {
        StartTokenTargeting(state.GetActiveLeader(), token.baseData, TargetingMode.Drag);
      } else {
        ShowIllegalTargetStartMessage(token.baseData);
      }
    }

    /// <summary>
    /// UpdateTargetingArrow ignores calls outside Targeting, so drags that started no targeting
    /// move nothing.
    /// </summary>
    public void OnDrag(BoardTokenView token, PointerEventData eventData) {
      // Clicked targeting will always update
      if(currentTargetingMode == TargetingMode.Drag || !state.IsPlayerActive()) {
        UpdateTargetingArrow(eventData.position, eventData.pressEventCamera);
      }
    }

    /// <summary>
    /// Raised by the view that was dropped on; legalTarget is that view's own verdict, and a
    /// refused drop shows the reason instead.
    /// </summary>
    public void OnDropped(BoardTokenView token, PointerEventData eventData, bool legalTarget) {
      if(currentTargetingMode != TargetingMode.Drag || !state.IsPlayerActive()) {
        return;
      }

      if(legalTarget) {
        TryToSelectTarget(token.baseData);
      } else {
        ShowIllegalTargetEndMessage(token.baseData);
      }
    }

    /// <summary>
    /// When a drop already selected a target, the view is Idle and this does nothing. A drop on
    /// empty space is cancelled here, and the arrow hides with the canceled animation.
    /// </summary>
    public void OnStopDrag(BoardTokenView token, PointerEventData eventData) {
      if(state.IsPlayerActive()) {
        SetState(ConflictViewState.Idle);
      }
    }

    /// <summary>
    /// Only views that call themselves targetable become the current target, turn the arrow
    /// positive and get a pattern preview.
    /// </summary>
    private void OnPointerEnter(BoardTokenView view, PointerEventData eventData) {
      if(currentState != ConflictViewState.Targeting || !state.IsPlayerActive()) {
        return;
      }
      if(view.IsTargetable()) {
        currentTarget = view.baseData;
        targetingArrow.OverrideLineColor(Config.positiveColor);
        // Highlight if AoE and leader for now
        HighlightGridPattern(view.baseData, currentTargetInfo.pattern, currentTargetInfo.usePatternFromFollower);
      }
    }

    private void OnPointerExit(BoardTokenView view, PointerEventData eventData) {
      // Only for targeting mode
      if(currentState != ConflictViewState.Targeting || !state.IsPlayerActive()) {
        return;
      }

      // Only response if the card was the target (if pointer exit delays pointer enter by a bit)
      if(view.baseData == currentTarget) {
        currentTarget = null;
        targetingArrow.ResetLineColor();
        DeHighlightGridPattern();
      }
    }

    /// <summary>
    /// During the mulligan, a click toggles the card on either side's turn; non-card tokens become
    /// null and are ignored. In the player's action phase, a click on an own token while Idle
    /// starts click targeting. In click targeting, a right click cancels and a left click on a
    /// legal target selects it. A click on an enemy token while Idle does nothing.
    /// </summary>
    private void OnPointerClick(BoardTokenView token, bool legalDrag, bool legalTarget, PointerEventData eventData) {
      if(state.CurrentState == ConflictState.MulliganSelect) {
        ToggleCardForMulligan(token.baseData as BoardCard);
        return;
      }
      if(state.CurrentState == ConflictState.ActionPhase && state.IsPlayerActive()) {
        if(currentState == ConflictViewState.Idle && token.baseData.ownerSide == 0) {
          if(IsDragLegal(token, legalDrag)) {
            StartTokenTargeting(state.GetActiveLeader(), token.baseData, TargetingMode.Click);
          } else {
            ShowIllegalTargetStartMessage(token.baseData);
          }
        } else if(currentState == ConflictViewState.Targeting && currentTargetingMode == TargetingMode.Click) {
          if(eventData.button == PointerEventData.InputButton.Right) {
            // Cancel current drag
            SetState(ConflictViewState.Idle);
          } else if(legalTarget) {
            TryToSelectTarget(token.baseData);
          } else {
            ShowIllegalTargetEndMessage(token.baseData);
          }
        }
      }
    }

    // #####################################
    // LISTENERS MULLIGAN
    // #####################################

    // Can not be declared as C# function in event system
    private void ToggleCardForMulligan(BoardCard card) {
      if(card == null) {
        return;
      }

      bool isSelected = !currentHighlights.Contains(card);

      bool hasEnoughInDeck = true;
      if(isSelected) {
        int numInDeck = 1;
        for(int i = 0; i < currentHighlights.Count; i++) {
          BoardCard mulliganCard = currentHighlights[i] as BoardCard;
          if(mulliganCard != null && mulliganCard.deckType == card.deckType) {
            numInDeck++;
          }
        }
        hasEnoughInDeck = state.GetDeck(card).drawPile.Count >= numInDeck;
      }

      if(!hasEnoughInDeck) {
        ScreenManager.ShowMessage(LocaStrings.messageConflictMulliganNoCardsLeft, ScreenMessageView.MessageType.Warning);
        return;
      }

      // Selected cards are turned with TurnToFront(false) over 0.3 seconds and deselecting turns
      // them back with true; the active highlight follows the same toggle.
      if(isSelected) {
        currentHighlights.Add(card);
        card.view.ShowAsActive(true);
        card.view.cardAnimator.TurnToFront(false, 0.3f);
      } else {
        currentHighlights.Remove(card);
        card.view.ShowAsActive(false);
        card.view.cardAnimator.TurnToFront(true, 0.3f);
      }
    }

    // #####################################
    // AI CONTROLLER
    // #####################################

    public void ShowAIAction(AIMove move, Command command) {
      if(!move.IsLegalMove() || command == null) {
        return;
      }

      switch(move.moveType) {
        default:
          controller.RunAICommand(move, command);
          break;
        case ConflictAction.ActionType.PlayCard:
          StartCoroutine(ShowAIPlayCard(move, command as ActionPlayCard));
          break;
        case ConflictAction.ActionType.FollowerMove:
          StartCoroutine(ShowFollowerMove(move, command as ActionMoveFollower));
          break;
        case ConflictAction.ActionType.FollowerAttack:
          StartCoroutine(ShowFollowerAttack(move, command as ActionStartAttack));
          break;
      }
    }

    /// <summary>
    /// Shows an arrow from the follower to the target slot for one second, or until any input
    /// arrives, then hides the highlight and runs the command.
    /// </summary>
    private IEnumerator ShowFollowerMove(AIMove move, ActionMoveFollower command) {
      GridSlot target = state.GetSlot(command.targetPos);
      targetingArrow.SetStartPos(command.follower.baseView.transform.position, TargetingArrow.PointerType.Attack);
      targetingArrow.Show(false);
      targetingArrow.SetTargetPos(target.baseView.transform.position);
      target.baseView.ShowAsTarget(true);

      float time = 0;
      float duration = 1f;
      bool skipWait = false;
      // Input ends the wait on the next frame, so a skipped preview still lasts one extra frame.
      while((time < duration) && !skipWait) {
        if(!skipWait && InputHelper.AnyInputDown) {
          skipWait = true;
        }
        time += Time.deltaTime;
        yield return null;
      }

      targetingArrow.HideConfirmed();
      target.baseView.ShowAsTarget(false);
      controller.RunAICommand(move, command);
    }

    /// <summary>
    /// Same timing as the move preview, with the arrow pointing from the attacker to the attacked
    /// token.
    /// </summary>
    private IEnumerator ShowFollowerAttack(AIMove move, ActionStartAttack command) {
      targetingArrow.SetStartPos(command.attacker.baseView.transform.position, TargetingArrow.PointerType.Attack);
      targetingArrow.Show(false);
      targetingArrow.SetTargetPos(command.target.baseView.transform.position);
      command.target.baseView.ShowAsTarget(true);

      float time = 0;
      float duration = 1f;
      bool skipWait = false;
      while((time < duration) && !skipWait) {
        if(!skipWait && InputHelper.AnyInputDown) {
          skipWait = true;
        }
        time += Time.deltaTime;
        yield return null;
      }

      targetingArrow.HideConfirmed();
      command.target.baseView.ShowAsTarget(false);
      controller.RunAICommand(move, command);
    }

    /// <summary>
    /// A command whose card or card view is missing is logged and never run. Otherwise, after a
    /// fixed half second, the arrow is drawn only for cards that need a manual target, while the
    /// pattern and target highlight are always shown.
    /// </summary>
    private IEnumerator ShowAIPlayCard(AIMove move, ActionPlayCard command) {
      if(command.card == null || command.card.view == null) {
        Debug.LogWarning("AI is trying to play card " + command.card + " but no card or view found");
        yield break;
      }

      // Preview the card (so that Art of War does not trigger when playing)
      command.card.view.TriggerPreviewAnim(true);

      yield return new WaitForSeconds(0.5f);

      if(!command.card.HasNoManualTarget()) {
        targetingArrow.SetStartPos(command.card.baseView.transform.position, TargetingArrow.PointerType.Attack);
        targetingArrow.Show(false);
        targetingArrow.SetTargetPos(command.target.baseView.transform.position);
      }
      HighlightGridPattern(command.target, command.card.GetTargetDefinition().targetPattern);
      command.target.baseView.ShowAsTarget(true);
      bool skipWait = false;
      
      float time = 0;
      // With enemyCardDuration at zero or below the time check is bypassed, so the preview waits
      // until the player presses any input.
      while((enemyCardDuration <= 0f || (time < enemyCardDuration)) && !skipWait) {
        if(!skipWait && InputHelper.AnyInputDown) {
          skipWait = true;
        }
        time += Time.deltaTime;
        yield return null;
      }

      // Highlights are removed before the command runs.
      targetingArrow.HideConfirmed();
      DeHighlightGridPattern();
      command.target.baseView.ShowAsTarget(false);
      controller.RunAICommand(move, command);
    }
  }
}
