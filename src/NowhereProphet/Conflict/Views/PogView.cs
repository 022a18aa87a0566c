/*
 * Shows a board unit token. SetColor tints the background, the outline and all three spike images
 * from Config by side. SetMirrored flips everything under mirrorRoot by setting its x scale to −1.
 * SetSpikes shows or hides each spike image on its own flag.
 */
using UnityEngine;
using UnityEngine.UI;

namespace NowhereProphet.Conflict.Views {

public class PogView : MonoBehaviour {
   public Image portrait;

   [SerializeField] private Image background;
   [SerializeField] private Image outline;
   [SerializeField] private RectTransform mirrorRoot;

   [Header("Spikes")]
   [SerializeField] private Image frontlineSpikes; //Unit is the first in its row
   [SerializeField] private Image attackSpikes; //Unit can attack from its position
   [SerializeField] private Image attackableSpikes; //Unit can be attacked at its position


   public void SetPortrait(Sprite sprite) {
      portrait.sprite = sprite;
   }

   public void SetPortraitColor(Color color) {
      portrait.color = color;
   }

   // side -1 is neutral (obstacles)
   public void SetColor(int side) {
      background.color = Config.GetPogBGColor(side);
      outline.color = Config.GetPogOutlineColor(side);

      // The spikes always share the outline colour of the side.
      Color spikeColor = Config.GetPogOutlineColor(side);
      frontlineSpikes.color = spikeColor;
      attackSpikes.color = spikeColor;
      attackableSpikes.color = spikeColor;
   }

   public void SetMirrored(bool mirrored) {
      mirrorRoot.localScale = new Vector3(mirrored ? -1 : 1, 1, 1);
   }

   /// <summary>
   /// The three flags are independent, so any mix of spikes can show.
   /// </summary>
   public void SetSpikes(bool isFrontline, bool isInAttackPos, bool isInAttackablePos) {
      frontlineSpikes.gameObject.SetActive(isFrontline);
      attackSpikes.gameObject.SetActive(isInAttackPos);
      attackableSpikes.gameObject.SetActive(isInAttackablePos);
   }
}

} // namespace NowhereProphet.Conflict.Views
