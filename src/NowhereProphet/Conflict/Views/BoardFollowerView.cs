/*
 * Displays one board follower as a pog: attack and health numbers, action, wound and taunt
 * indicators, a keyword icon, pooled status effects, and spawn, pain, kill and move animations.
 * SetFollower binds a follower both ways, because the follower's view points back here. It also
 * subscribes to the follower's health and attack change events, so those numbers refresh on their
 * own. UpdateView redraws everything else from the data, and OnEnable also runs it. Status effects
 * live in a dictionary keyed by prefab path, so each path is shown at most once, and RemoveFX
 * hands them all back to the pool when the follower is swapped or killed. Placement is not done
 * here: UpdatePosition raises doUpdatePosition for a listener to move the token.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using NowhereProphet.Conflict.Commands;
using NowhereProphet.FX;

namespace NowhereProphet.Conflict.Views {

public class BoardFollowerView : BoardTokenView {
#region Inspector Members
   /// <summary>
   /// The follower being drawn. It is not serialized, so it exists only after SetFollower assigns
   /// it.
   /// </summary>
   [System.NonSerializedAttribute, HideInInspector]
   private BoardFollower data;
   
   [SerializeField] private TMPro.TextMeshProUGUI attack;
   [SerializeField] private TMPro.TextMeshProUGUI health;
   
   [SerializeField] private PogView pogView;
   [SerializeField] private CanvasGroupFader fader;
   
   [Header("State View")]
   [SerializeField] private Image hasAction; //Indicator for action (exhausted)
   [SerializeField] private Image isWounded; //Indicator for limited turn as wounded
   
   /// <summary>
   /// UpdateWounds indexes this by the follower's wound count, clamped to the last entry; negative
   /// counts use the first entry.
   /// </summary>
   [SerializeField] private Sprite[] woundSprites;
   
   [SerializeField] private Image taunt; //Indicator for potential taunt override sprite
   [SerializeField] private Sprite tauntFull; //Taunt sprite is used when we can be attacked, otherwise none
   
   [SerializeField] private MaskableGraphic iconBG;
   [SerializeField] private Image icon; //icon to show keyword & filler

   [SerializeField] private NowhereProphet.Views.TooltipFollowerTrigger tooltip;
#endregion

   /// <summary>
   /// Active status effect instances keyed by prefab path. It is null until the first AddStatusFX
   /// and is set back to null by RemoveFX.
   /// </summary>
   private Dictionary<string, FXCommunicator> statusFX;


   /// <summary>
   /// Raised by UpdatePosition with the follower and the instant flag; this view never positions
   /// itself.
   /// </summary>
   public event System.Action<BoardFollower, bool> doUpdatePosition;


//=======================================================================
// PROPERTIES
//=======================================================================
#region Properties
   public override BoardToken baseData => data;
#endregion


//=======================================================================
// PUBLIC METHODS
//=======================================================================
#region Public Methods
   public BoardFollower GetData() => data;
   
   /// <summary>
   /// Returns at once when the same follower is already bound. It does not call UpdateView itself.
   /// The fader is shown or hidden instantly depending on whether a follower remains.
   /// </summary>
   public void SetFollower(BoardFollower follower) {
      if (data == follower) {
         return;
      }

      if (data != null) {
         data.view = null;
      }

      // RemoveFX and RemoveListeners must run while data still holds the old follower.
      // RemoveListeners unsubscribes through data, so swapping first would leave the old
      // follower's events calling this view.
      RemoveFX();
      RemoveListeners();

      data = follower;

      if (follower != null) {
         follower.view = this;
         AddListeners();
      }

      if (data != null) {
         fader.Show(true);
      }
      else {
         fader.Hide(true);
      }
   }


   /// <summary>
   /// Redraws instantly whenever the object becomes active. UpdateView returns early when no
   /// follower is bound.
   /// </summary>
   void OnEnable() {
      UpdateView(true);
   }


   private void RemoveListeners() {
      if (data == null) {
         return;
      }

      data._health.onValueChanged -= UpdateHealth;
      data._attack.onValueChanged -= UpdateAttack;
   }

   private void AddListeners() {
      if (data == null) {
         return;
      }

      data._health.onValueChanged += UpdateHealth;
      data._attack.onValueChanged += UpdateAttack;
   }


   #region Updates
   /// <summary>
   /// Returns when there is no follower or the object is inactive in the hierarchy, so a hidden
   /// view keeps stale visuals until OnEnable runs this again.
   /// </summary>
   public void UpdateView(bool instant = false) {
      if (data == null || !gameObject.activeInHierarchy) {
         return;
      }

      pogView.SetPortrait(data.GetImage());
      pogView.SetPortraitColor(data.GetImageColor());

      // Obstacles use side -1 for their colour, the same choice TriggerSpawn makes for the spawn
      // effect.
      pogView.SetColor(data.IsObstacle() ? -1 : data.ownerSide);

      // A follower on any side other than 0 mirrors the pog and flips the action indicator
      // horizontally.
      pogView.SetMirrored(data.Pos.side != 0);
      hasAction.rectTransform.localScale = new Vector3(data.Pos.side == 0 ? 1 : -1, 1, 1);

      UpdateTooltip();
      // Both handlers ignore their change argument, so 0 is passed here.
      UpdateHealth(data.Health, 0);
      UpdateAttack(data._attack.Value, 0);
      UpdateAttackState();
      UpdateExhausted(instant);
      UpdateWounds();
      UpdateTaunt(instant);
      UpdatePosition(instant);
      UpdateKeywordIcons();

      // Repeated calls add no duplicates, because AddStatusFX only reactivates an effect whose
      // path is already in the dictionary.
      AddInitialKeywordFX();
   }

   private void UpdateTooltip() {
   }

   /// <summary>
   /// A value of zero, or a follower that cannot attack, takes the "none" colour before any
   /// comparison. Otherwise the colour compares against startAttack. For example, with a
   /// startAttack of 2, a value of 3 shows the reward colour, 1 shows the damaged colour and 2
   /// shows white.
   /// </summary>
   private void UpdateAttack(int value, int change) {
      attack.text = value.ToString();

      if (value == 0 || !data.canAttack) {
         attack.color = Config.colorFollowerAttackNone;
      }
      else if (value > data.startAttack) {
         attack.color = Config.rewardColor;
      }
      else if (value < data.startAttack) {
         attack.color = Config.colorFollowerHealthDamaged;
      }
      else {
         attack.color = Color.white;
      }
   }

   public void UpdateAttackState() =>
      pogView.SetSpikes(data.IsFrontline, data.IsInAttackPos, data.IsInAttackablePos);

   /// <summary>
   /// The number can be white or the reward colour only at full health. For example, with a
   /// startHealth of 3 buffed to a MaxHealth of 5, a health of 5 shows the reward colour and 4
   /// shows the damaged colour.
   /// </summary>
   public void UpdateHealth(int value, int change) {
      health.text = value.ToString();

      if (value == data.MaxHealth) {
         health.color = (value > data.startHealth)
            ? Config.rewardColor : Color.white;
      }
      else {
         health.color = Config.colorFollowerHealthDamaged;
      }
   }

   /// <summary>
   /// The indicator is visible while the follower can still act; the instant flag has no effect
   /// here.
   /// </summary>
   public void UpdateExhausted(bool instant = false) =>
      hasAction.gameObject.SetActive(data.CanAct());

   /// <summary>
   /// The indicator is hidden at zero wounds. For example, 3 wounds with two sprites clamps to
   /// index 1.
   /// </summary>
   private void UpdateWounds() {
      isWounded.gameObject.SetActive(data.followerWounds != 0);

      if (data.followerWounds < 0) {
         isWounded.sprite = woundSprites[0];
      }
      else {
         isWounded.sprite = woundSprites[Mathf.Clamp(data.followerWounds, 0, woundSprites.Length - 1)];
      }
   }

   /// <summary>
   /// changeActive is read before SetActive so it can tell when taunt was just gained. When the
   /// follower is attackable, it shows the full sprite in the owner's outline colour; otherwise
   /// there is no override sprite and the tint is half-transparent black. The show animation and
   /// sound play only when not instant and either the indicator just appeared or forceAnim is set.
   /// Losing taunt just hides the indicator.
   /// </summary>
   public void UpdateTaunt(bool instant = false, bool forceAnim = false) {
      bool taunting = data.HasKeyword(Keywords.Taunt);
      var changeActive = taunting != taunt.gameObject.activeSelf;

      taunt.gameObject.SetActive(taunting);

      if (taunting) {
         bool taunted = data.IsInAttackablePos;

         taunt.overrideSprite = taunted ? tauntFull : null;
         taunt.color = taunted ? Config.GetPogOutlineColor(data.ownerSide) : new Color(0, 0, 0, 0.5f);

         if (!instant && (changeActive || forceAnim)) {
            var anim = taunt.GetComponent<Animation>();

            if (anim != null) {
               anim.Play("TauntShow", PlayMode.StopAll);

               SoundManager.PlaySfx("KeywordTauntGain");
            }
         }
      }
   }


   public void UpdatePosition(bool instant) {
      doUpdatePosition?.Invoke(data, instant);
   }
   #endregion

   #region Keywords
   /// <summary>
   /// Both the icon and its background hide whenever no special-ability sprite applies.
   /// </summary>
   public void UpdateKeywordIcons() {
      var sprite = GetSpecialAbilitySprite();

      iconBG.gameObject.SetActive(sprite != null);
      icon.gameObject.SetActive(sprite != null);

      icon.sprite = sprite;
   }

   /// <summary>
   /// Counts up to three kinds of ability: any buff, a keyword that has a sprite, and responder
   /// status. Any two or more give the "multiple" icon. Otherwise the priority is keyword sprite,
   /// then responder subtype, then buff, which also uses the "multiple" icon. A responder matching
   /// none of the three subtype checks falls through to null.
   /// </summary>
   private Sprite GetSpecialAbilitySprite() {
      if (!data.HasSpecialAbility()) {
         return null;
      }

      bool hasBuff = data.HasAnyBuff();
      bool hasReactiveKeyword = data.IsResponder();

      Sprite followerActiveKeyword;

      // A keyword only counts toward the total when SpriteDirectory returns a sprite for the
      // follower's keywords.
      if (data.HasAnyKeyword()) {
         followerActiveKeyword = SpriteDirectory.GetFollowerKeyword(data.GetKeywords());
      }
      else {
         followerActiveKeyword = null;
      }

      int numAbilities = (hasBuff ? 1 : 0)
                         + (followerActiveKeyword != null ? 1 : 0)
                         + (hasReactiveKeyword ? 1 : 0);

      if (numAbilities > 1) {
         return SpriteDirectory.Get("FollowerIcons/icon_keyword_multiple");
      }

      if (followerActiveKeyword != null) {
         return followerActiveKeyword;
      }
      else if (hasReactiveKeyword) {
         if (data.IsRevengeResponder()) {
            return SpriteDirectory.Get("FollowerIcons/icon_responder_revenge");
         }
         else if (data.IsInciteResponder()) {
            return SpriteDirectory.Get("FollowerIcons/icon_responder_incite");
         }
         else if (data.IsMiscResponder()) {
            return SpriteDirectory.Get("FollowerIcons/icon_responder_generic");
         }
      }
      else if (hasBuff) {
         return SpriteDirectory.Get("FollowerIcons/icon_keyword_multiple");
      }

      return null;
   }

   #endregion


   /// <summary>
   /// Sets the portrait to the warning colour, then fades it back to white over 0.25 seconds;
   /// amount does not change the effect.
   /// </summary>
   public void TriggerPainAnim(int amount) {
      pogView.portrait.canvasRenderer.SetColor(Config.warningColor);
      pogView.portrait.CrossFadeColor(Color.white, 0.25f, false, false);
   }

   /// <summary>
   /// Sets the view's alpha to 0, then places a pooled spawn effect as the last sibling of this
   /// view's parent at the same position. The effect is at half scale and mirrored for sides other
   /// than 0. FadeIn runs 0.75 seconds later, and the effect is returned so the caller can track
   /// it.
   /// </summary>
   public GameObject TriggerSpawn() {
      fader.SetAlpha(0);

      var spawnFX = PrefabPoolManager.Get(FXDictionary.FXname.POG_SPAWN);

      spawnFX.transform.SetParent(transform.parent);
      spawnFX.transform.SetAsLastSibling();

      spawnFX.transform.localScale = new Vector3(data.Pos.side == 0 ? 1 : -1, 1, 1) * 0.5f;
      spawnFX.transform.position = transform.position;

      FXFollowerSpawn followerFX = spawnFX.GetComponent<FXFollowerSpawn>();
      followerFX.SetColorSide(data.IsObstacle() ? -1 : data.ownerSide);

      spawnFX.SetActive(true);

      AddInitialKeywordFX();

      Invoke(nameof(FadeIn), 0.75f);

      return spawnFX;
   }

   /// <summary>
   /// Each effect is added instantly. Stun is read from a flag, not from a keyword.
   /// </summary>
   private void AddInitialKeywordFX() {
      if (data.HasKeyword(Keywords.Stealth)) {
         AddStatusFX("FX/StatusFX/Stealth", true);
      }
      if (data.HasKeyword(Keywords.Barrier)) {
         AddStatusFX("FX/StatusFX/Barrier", true);
      }
      if (data.HasKeyword(Keywords.Shielded)) {
         AddStatusFX("FX/StatusFX/Shielded", true);
      }
      if (data.isStunned) {
         AddStatusFX("FX/StatusFX/Stun", true);
      }
   }

   /// <summary>
   /// Called by TriggerSpawn after a delay. forceAnim replays the taunt show animation even when
   /// the indicator was already active.
   /// </summary>
   public void FadeIn() {
      fader.Show(false);
      UpdateTaunt(forceAnim: true);
   }


   /// <summary>
   /// The flash is skipped when the icon is not visible in the hierarchy.
   /// </summary>
   public void TriggerKeywordIcon(float duration = 0.5f) {
      if (!icon.gameObject.activeInHierarchy) {
         return;
      }

      icon.canvasRenderer.SetColor(Config.positiveColor);
      icon.CrossFadeColor(Color.white, duration, false, false);
   }

   /// <summary>
   /// If the path is already present, the effect is reactivated and returned without calling Show
   /// again. Otherwise a pooled instance is used; if no pooled object or FXCommunicator is found,
   /// nothing is added. Each stored path maps to exactly one instance.
   /// </summary>
   public void AddStatusFX(string fxPrefabName, bool instant = false) {
      FXCommunicator fxInstance = null;

      if (statusFX == null) {
         // Capacity is 1 because only stack a couple effects no more
         statusFX = new Dictionary<string, FXCommunicator>(1);
      }
      else if (statusFX.TryGetValue(fxPrefabName, out fxInstance)) {
         fxInstance.gameObject.SetActive(true);
         return;
      }

      if (fxInstance == null) {
         var pooledFX = PrefabPoolManager.Get(fxPrefabName);
         if (pooledFX != null) {
            fxInstance = pooledFX.GetComponent<FXCommunicator>();
         }
         else {
            fxInstance = null;
         }
      }

      if (fxInstance == null) {
         return;
      }

      fxInstance.transform.SetParent(transform);
      // Inserts the effect ahead of the action indicator among this view's children, so it renders
      // beneath that indicator.
      fxInstance.transform.SetSiblingIndex(hasAction.transform.GetSiblingIndex() - 1);

      fxInstance.transform.localScale = Vector3.one;
      fxInstance.transform.localPosition = Vector3.zero;

      fxInstance.gameObject.SetActive(true);
      statusFX.Add(fxPrefabName, fxInstance);

      FXFollowerStatus followerStatus = fxInstance.GetComponent<FXFollowerStatus>();

      if (followerStatus != null) {
         followerStatus.Show(instant);
      }
      else {
         fxInstance.gameObject.SetActive(true);
      }
   }

   /// <summary>
   /// Unless instant, an effect with FXFollowerStatus runs its hide animation; every other case
   /// returns the effect to the pool at once. The entry is removed either way, so a later
   /// AddStatusFX fetches a fresh pooled instance.
   /// </summary>
   public void RemoveStatusFX(string fxPrefabName, bool instant = false) {
      if (statusFX == null) {
         return;
      }

      if (statusFX.TryGetValue(fxPrefabName, out var fxInstance)) {
         if (!instant) {
            FXFollowerStatus followerStatus = fxInstance.GetComponent<FXFollowerStatus>();

            if (followerStatus != null) {
               followerStatus.Hide(instant);
            }
            else {
               fxInstance.OnReturnToPool();
            }
         }
         else {
            fxInstance.OnReturnToPool();
         }

         statusFX.Remove(fxPrefabName);
      }
   }


   /// <summary>
   /// Fades the view out with animation, but returns the status effects to the pool immediately.
   /// </summary>
   public void TriggerKill() {
      fader.Hide(false);
      RemoveFX();
   }
   
   /// <summary>
   /// Clearing the reference makes the next AddStatusFX build a new dictionary.
   /// </summary>
   private void RemoveFX() {
      if (statusFX != null) {
         foreach (var fx in statusFX) {
            fx.Value.OnReturnToPool();
         }

         statusFX = null;
      }
   }

   /// <summary>
   /// StopAllCoroutines cancels a move already in progress so two tweens do not fight; it also
   /// stops any other coroutine on this component.
   /// </summary>
   public void TriggerMoveAnim(Vector3 targetPos) {
      StopAllCoroutines();

      SoundManager.PlaySfx("UnitMove");

      StartCoroutine(MoveFollower(targetPos));
   }

   /// <summary>
   /// Tweens over 0.3 seconds: x eases out, y eases in and out, and z stays at its start value. The
   /// Ease arguments are time, start, delta and duration. The final assignment snaps to the exact
   /// target, including its z.
   /// </summary>
   IEnumerator MoveFollower(Vector3 targetPos) {
      float time = 0;
      Vector3 startPos = transform.position;
      Vector3 posDelta = targetPos - transform.position;

      Easing easing = Easing.Get();

      while (time < 0.3f) {
         transform.position = new Vector3(
            easing.Ease(Easing.Type.OUT_QUAD, time, startPos.x, posDelta.x, 0.3f),
            easing.Ease(Easing.Type.INOUT_QUAD, time, startPos.y, posDelta.y, 0.3f),
            startPos.z
         );

         time += Time.deltaTime;
         yield return null;
      }

      transform.position = targetPos;
   }
#endregion


}

} // namespace NowhereProphet.Conflict.Views
