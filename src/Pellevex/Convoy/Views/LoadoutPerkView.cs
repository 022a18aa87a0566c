/*
 * Shows one loadout perk: its localized name and description, its image, and a background tinted
 * by whether it is unlocked. It also fills an optional progress bar and a tooltip. The
 * one-argument SetPerk passes perkIndex -1, which counts as unlocked, hides the progress bar and
 * leaves unlock stats out of the tooltip. Name, description, image, background and progress bar
 * are each null-checked, so a prefab may leave any of them out.
 */
using NowhereProphet.AssetPrototypes;
using NowhereProphet.Views;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
namespace NowhereProphet.Convoy.Views {
    public class LoadoutPerkView : MonoBehaviour {

        [SerializeField]
        TextMeshProUGUI displayName;
        [SerializeField]
        TextMeshProUGUI description;
        [SerializeField]
        Image background;
        [SerializeField]
        Image image;
        [SerializeField]
        Image progressBar;
        [SerializeField]
        TooltipTrigger tooltip;

        [SerializeField]
        bool showProgressInTooltip = true;

        /// <summary>
        /// Hide component.
        /// </summary>
        public void HidePerk() {
            gameObject.SetActive( false );
        }

        public void SetPerk( LoadoutPerk perk ) {
            SetPerk( perk, -1, 0, 0 );
        }

        public void SetPerk( LoadoutPerk perk, int perkIndex, uint perkStatValue, float progress ) {
            gameObject.SetActive( true );
            // Unlocked when progress reaches 1 or no index is given; progress 0.5 at index 2 is
            // locked.
            bool unlocked = progress >= 1f || perkIndex < 0;
            string perkName = Nortevik.Localization.Localizer.Get( perk.displayName );
            string perkDescription = Nortevik.Localization.Localizer.Get( perk.description );

            if (displayName != null) {
                displayName.text = perkName;
            }
            if (description != null) {
                description.text = perkDescription;
            }
            if (image != null) {
                image.sprite = perk.perkImage;
                // The image tint changes only when a background exists: black when unlocked, white
                // otherwise.
                if ( background != null ) {
                    image.color = unlocked ? Color.black : Color.white;
                }
            }
            if (background != null) {
                background.color = unlocked ? Config.positiveColor : Config.positiveColorDark;
            }
            if ( progressBar != null ) {
                // With an index, the bar shows only while progress is below 1, and it fills to
                // progress, so 0.4 fills 40 percent.
                if ( perkIndex >= 0 ) {
                    progressBar.gameObject.SetActive( progress < 1f );
                    progressBar.fillAmount = progress;
                } else {
                    progressBar.gameObject.SetActive( false );
                }
            }

            UpdateTooltip( perk, perkIndex, perkName, perkDescription, perkStatValue );
        }

        void UpdateTooltip( LoadoutPerk perk, int perkIndex, string perkName, string perkDescription, uint perkStatValue ) {
            //Convert to string
            var builder = new StringBuilder();
            builder.Append( "<b>" );
            builder.Append( perkName );
            builder.Append( "</b>" );
            builder.Append( "\n" );
            builder.Append( perkDescription );
            // Unlock stats are added only when enabled and when the index falls within
            // Config.convoyPerkUnlockValues. Example: index 1 with a value of 3 and a target of 10
            // appends the stat label and "3 / 10" in a new paragraph.
            if ( showProgressInTooltip && perkIndex >= 0 && perkIndex < Config.convoyPerkUnlockValues.Length ) {
                builder.Append( "\n\n" );
                builder.Append( LocaStrings.GetLoadoutPerkUnlockStat( perkIndex ) );
                builder.Append( " " );
                builder.Append( perkStatValue );
                builder.Append( " / " );
                builder.Append( Config.convoyPerkUnlockValues[perkIndex] );
            }
            tooltip.text = builder.ToString();
        }
    }
}
