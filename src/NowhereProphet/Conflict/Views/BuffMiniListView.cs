/*
 * Lays out a follower's powers, buffs and a single combined armor/health bonus entry as children
 * of a layout group. Existing views are reused, and new ones are instantiated only when a list
 * grows. Views are never destroyed: surplus power views get a null power and surplus buff views
 * are hidden. ShowPower(s) and ShowBuffs only record hasPower and hasBuff, and the object's
 * visibility changes when UpdateVisibility reads them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Conflict;
using NowhereProphet.Conflict.Views;

namespace NowhereProphet.Conflict.Views {



public class BuffMiniListView : MonoBehaviour {
#region Inspector Members
   [SerializeField] protected LayoutGroup layoutParent;
   /// <summary>
   /// Sibling index where the first power view goes, which leaves earlier children of the layout
   /// parent in front.
   /// </summary>
   [SerializeField] private int startChildIndex;

   [FormerlySerializedAs("skillViewPrefab")]
   [SerializeField] protected Convoy.Views.PowerBaseView powerViewPrefab;
   [SerializeField] protected BuffTravelView buffViewPrefab;
#endregion

   private BuffTravelView buffViewStats;

   protected List<Convoy.Views.PowerBaseView> powerViews = new List<Convoy.Views.PowerBaseView>();
   protected List<BuffTravelView> buffViews = new List<BuffTravelView>();

   private bool hasPower;
   private bool hasBuff;


//=======================================================================
// PUBLIC METHODS
//=======================================================================
#region Public Methods
   public void Hide() {
      gameObject.SetActive(false);
   }

   public void UpdateVisibility() {
      gameObject.SetActive(hasBuff || hasPower);
   }

   //------- Powers -------//
   public void ShowPower(AssetPrototypes.Power power) {
      hasPower = power != null;

      // Uses a single slot. The loop runs at least once, so slot 0 gets the power, created if no
      // view exists yet, and any extra views are cleared with null.
      for (int i = 0; i < Mathf.Max(powerViews.Count, 1); i++) {
         if (i < powerViews.Count && i < 1) {
            powerViews[i].SetPower(power, 1);
         }
         else if (i < 1) {
            CreatePowerView(power);
         }
         else {
            powerViews[i].SetPower(null, 1);
         }
      }
   }

   /// <summary>
   /// Same reuse pattern as ShowPower, across the whole list. For example, 3 views and 1 power
   /// update view 0 and clear views 1 and 2.
   /// </summary>
   public void ShowPowers(List<AssetPrototypes.Power> powers) {
      hasPower = powers.Count > 0;

      for (int i = 0; i < Mathf.Max(powerViews.Count, powers.Count); i++) {
         if (i < powerViews.Count && i < powers.Count) {
            powerViews[i].SetPower(powers[i], 1);
         }
         else if (i < powers.Count) {
            CreatePowerView(powers[i]);
         }
         else {
            powerViews[i].SetPower(null, 1);
         }
      }
   }

   //------- Buffs -------//
   public void ShowBuffs(List<BoardBuff> buffs, int healthBonus, int armorBonus, int numTemporaryBuffs = 0) {
      // Only positive bonuses mark the list as having buffs; negative or zero bonuses do not.
      hasBuff = buffs.Count > 0 || healthBonus > 0 || armorBonus > 0;

      UpdateBuffList(buffs, numTemporaryBuffs);
      UpdateBonus(armorBonus, healthBonus);
   }
#endregion


//=======================================================================
// PRIVATE METHODS
//=======================================================================
#region Private Methods
   private void UpdateBonus(int armorBonus, int healthBonus) {
      // The bonus view is created once, on first need, and is then reused. When both bonuses are
      // zero it is hidden rather than destroyed.
      if (armorBonus == 0 && healthBonus == 0) {
         if (buffViewStats != null) {
            buffViewStats.gameObject.SetActive(false);
         }

         return;
      }

      if (buffViewStats == null) {
         // It is created with a null buff, which BuffDetailsView ignores; SetAsArmorHealthBuff
         // fills it in next.
         buffViewStats = CreateBuffView(null, false, Buff.Source.Innate);
      }

      buffViewStats.gameObject.SetActive(true);
      buffViewStats.SetAsArmorHealthBuff(armorBonus, healthBonus);
   }

   /// <summary>
   /// Innate buffs are expected first, with the last numTemporaryBuffs entries temporary. For
   /// example, 5 buffs with 2 temporary gives a maxInnate of 3, so indices 3 and 4 use the
   /// Temporary source. Views beyond the buff count are hidden.
   /// </summary>
   protected void UpdateBuffList(List<BoardBuff> buffs, int numTemporaryBuffs) {
      int maxInnate = buffs.Count - numTemporaryBuffs;
      var source = Buff.Source.Innate;

      for (int i = 0; i < Mathf.Max(buffViews.Count, buffs.Count); i++) {
         if (i == maxInnate) {
            source = Buff.Source.Temporary;
         }

         if (i < buffViews.Count && i < buffs.Count) {
            buffViews[i].SetBuff(buffs[i], source);
         }
         else if (i < buffs.Count) {
            CreateBuffView(buffs[i], true, source);
         }
         else {
            buffViews[i].Hide();
         }
      }
   }

   private Convoy.Views.PowerBaseView CreatePowerView(AssetPrototypes.Power power) {
      var skillView = Instantiate(powerViewPrefab);

      skillView.transform.SetParent(layoutParent.transform);
      skillView.transform.localPosition = Vector3.zero;
      skillView.transform.localScale = Vector3.one;

      // Inserting at startChildIndex plus the current count keeps power views in order, ahead of
      // the buff views.
      skillView.transform.SetSiblingIndex(startChildIndex + powerViews.Count);

      skillView.SetPower(power, 1);

      powerViews.Add(skillView);

      return skillView;
   }

   /// <summary>
   /// Buff views tracked in the list stay at the end of the layout. The untracked bonus view is
   /// moved to sit right after the power views.
   /// </summary>
   private BuffTravelView CreateBuffView(BoardBuff buff, bool addToList, Buff.Source source) {
      var buffView = Instantiate(buffViewPrefab);

      buffView.transform.SetParent(layoutParent.transform);
      buffView.transform.localPosition = Vector3.zero;
      buffView.transform.localScale = Vector3.one;

      buffView.SetBuff(buff, source);

      if (addToList) {
         buffViews.Add(buffView);
      }
      else {
         buffView.transform.SetSiblingIndex(startChildIndex + powerViews.Count);
      }

      return buffView;
   }
#endregion


}

} // namespace NowhereProphet.Conflict.Views
