/*
 * Shows one buff as an icon with a rich-text description. The buff comes either from a BoardBuff,
 * tinted by its source, or as a summary of armor and health stat bonuses.
 */
using UnityEngine;
using UnityEngine.UI;

namespace NowhereProphet.Conflict.Views {

using NowhereProphet.AssetPrototypes;

public class BuffDetailsView : BuffTravelView {
   [SerializeField] private Image buffIcon;
   [SerializeField] private TMPro.TextMeshProUGUI descriptionText;

   [Header("Item Stat display as Buff")]
   [SerializeField] private Sprite armorIcon;
   [SerializeField] private Sprite healthIcon;
   [SerializeField] private Sprite mixedIcon;


//=======================================================================
// PUBLIC METHODS
//=======================================================================
#region Public Methods
    public override void SetBuff(BoardBuff buff,  Buff.Source source = Buff.Source.Innate) {
      // A null buff leaves the view exactly as it was, without hiding it.
      if (buff == null) {
         return;
      }
      
      gameObject.SetActive(true);

      ShowImage(buff, source);
      UpdateText(buff, source);
   }

   #region BuffLight
   public override void SetAsArmorHealthBuff(int numArmor, int numHealth) {
      // Zero health shows the armor icon, zero armor shows the health icon, and both nonzero shows
      // the mixed icon. If both are zero, the armor icon is shown.
      buffIcon.sprite = (numHealth == 0)? armorIcon : ((numArmor == 0)? healthIcon : mixedIcon);
      buffIcon.color = Color.white;

      descriptionText.text = "<b>" + LocaStrings.StaticBuffArmorHealthName(numArmor,numHealth) 
         + "</b>\n" 
         + LocaStrings.StaticBuffArmorHealthDescription(numArmor,numHealth);
   }

   public override void Hide() {
      gameObject.SetActive(false);
   }
   #endregion
#endregion


//=======================================================================
// PRIVATE
//=======================================================================
#region Private Methods
   private void ShowImage(BoardBuff buff,  Buff.Source source) {
      buffIcon.sprite = buff.GetImage();

      // The tint depends on the source and on whether the buff's asset is marked critical.
      buffIcon.color = Config.GetBuffSourceColor(source, buff.buffLink.Asset.isCritical);
   }

   private void UpdateText(BoardBuff buff, Buff.Source source) {
      descriptionText.text = buff.GetTooltipDescription( true,false,source);
   }
#endregion


}

} // namespace NowhereProphet.Conflict.Views
