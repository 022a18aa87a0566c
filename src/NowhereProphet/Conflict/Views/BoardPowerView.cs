/*
 * Shows a leader power slot as an icon with a tooltip and a usability tint, and hides its
 * GameObject while no power is bound. SetPower binds both ways through power.view and blocks
 * raycasts unless a power is present. UpdateView then refreshes the tooltip, icon and tint. The
 * highlight overrides add the background outline on top of the base class outline. The background
 * is hoverable only while the slot is targetable but not interactive.
 */
using UnityEngine;
using UnityEngine.UI;
using NowhereProphet.Views;

namespace NowhereProphet.Conflict.Views {

public class BoardPowerView : BoardTokenView {


#region Inspector Members
   [SerializeField] private SimpleOutline background;
   [SerializeField] private Image icon;
   [SerializeField] private TooltipTrigger toolTip;

   [Header("Cost")]
   [SerializeField] private TMPro.TextMeshProUGUI cost;
   [SerializeField] private MaskableGraphic costBox;

   [Header("Ammo")]
   [SerializeField] private TMPro.TextMeshProUGUI ammo;
   [SerializeField] private MaskableGraphic ammoBox;
#endregion

   [System.NonSerialized]
   private BoardPower data;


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
   public void SetPowerPosition(int pos) {
      // -1 centres the slot. Slot 0 sits 20 units down, and slots 1 and 2 sit 60 units left and
      // right; any other value leaves the position unchanged.
      if (pos == -1) {
         rectTrans.anchoredPosition = new Vector2(0, 0);

         return;
      }

      switch (pos) {
         case 0:
            rectTrans.anchoredPosition = new Vector2(0, -20);
            break;
         case 1:
            rectTrans.anchoredPosition = new Vector2(-60, 0);
            break;
         case 2:
            rectTrans.anchoredPosition = new Vector2(60, 0);
            break;
         default:
            break;
      }
   }

   /// <summary>
   /// Binds without an owner.
   /// </summary>
   public void SetPower(BoardPower power) {
      SetPower(null, power);
   }

   public void SetPower(Leader owner, BoardPower power) {
      // Skips only when this power is already bound in both directions; passing null always
      // rebinds.
      if (data == power && power != null && power.view != null && power.view == this) {
         return;
      }

      SetData(owner, power);

      SetInteractable(data != null);
   }

   /// <summary>
   /// UpdateView runs before power.view is set, and with a null power it deactivates the object.
   /// </summary>
   void SetData(Leader owner, BoardPower power) {
      if (data != null) {
         data.view = null;
      }

      data = power;

      UpdateView();

      if (power == null) {
         return;
      }

      power.view = this;
   }

   public void UpdateView() {
      if (data == null) {
         gameObject.SetActive(false);
         return;
      }

      gameObject.SetActive(true);

      UpdateTooltip();
      UpdateIcon();
      UpdateUsability();
   }

   private void UpdateTooltip() {
      if (data == null) {
         toolTip.text = null;
      }
      else {
         toolTip.text = data.GetTooltip();
      }
   }

   private void UpdateIcon() {
      icon.sprite = data != null ? data.GetImage() : null;
   }

   /// <summary>
   /// The icon greys out when no power is bound, the power is exhausted or the leader is not
   /// refreshed. The background's disabled colour depends on exhaustion alone.
   /// </summary>
   public void UpdateUsability() {
      if (data == null || data.isExhausted || !data.isLeaderRefreshed) {
         icon.color = Color.grey;
      }
      else {
         icon.color = Color.white;
      }

      if (data != null && data.isExhausted) {
         background.SetDisabledColor(Config.cardCostDisabled);
      }
      else {
         background.SetDisabledColor(Config.pogDefaultBackgroundColor);
      }
   }

   public override void Init() {
      base.Init();

      background.SetHoverable(false, true);
   }

   /// <summary>
   /// Only the base outline follows show; the background is always made non-hoverable and unhovered
   /// here.
   /// </summary>
   public override void ShowAsInteractable(bool show) {
      base.ShowAsInteractable(show);

      background.SetHoverable(false, true);
      background.SetHovered(false);
   }

   public override void ShowAsTarget(bool selected) {
      base.ShowAsTarget(selected);

      // The background becomes hoverable only when the slot is a target and not interactive.
      background.SetHoverable(isTargetable && !isInteractive, true);
   }

   public override void ShowAsActive(bool selected) {
      base.ShowAsActive(selected);

      background.MarkAsActive(selected);
   }

   /// <summary>
   /// Hover reaches the background only while the slot is interactive or targetable.
   /// </summary>
   protected override void SetHovered(bool show) {
      base.SetHovered(show);

      if (isInteractive || isTargetable) {
         background.SetHovered(show);
      }
   }
#endregion


}

} // namespace NowhereProphet.Conflict.Views
