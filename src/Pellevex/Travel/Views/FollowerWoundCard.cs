/*
 * Selectable card that sums up a group of followers by wound value, showing a name, an image, a
 * count and an icon. A click or a submit raises onCardSelected with the stored value. SetCard with
 * a count of 0 instead clears and hides the card and stores -1 as its value.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using NowhereProphet.Views;
namespace NowhereProphet.Travel.Views {

    public class FollowerWoundCard : MonoBehaviour, IPointerClickHandler, ISubmitHandler {
        [SerializeField]
        SimpleOutline outline;

        public int wounds;
        [SerializeField]
        TextMeshProUGUI cardName;
        [SerializeField]
        UnityEngine.UI.Image cardImage;
        [SerializeField]
        TextMeshProUGUI valueText;
        [SerializeField]
        UnityEngine.UI.Image valueIcon;

        public Sprite iconFollower;
        public Sprite iconWounds;

        public Sprite imageDeath;
        public Sprite imageWounds;
        public Sprite imageHeal;
        public Sprite imageBless;

        public event Action<int> onCardSelected;

        public void SetCard( int count, int wounds ) {
            if ( count == 0 ) {
                this.wounds = -1;
                cardImage.sprite = null;
                cardName.text = null;
                valueText.text = null;
                valueIcon.sprite = null;
                ShowOutline( false );
                gameObject.SetActive( false );
                return;
            }

            this.wounds = wounds;
            cardName.text = LocaStrings.FollowerWoundCardName( wounds );
            cardImage.sprite = GetImage( wounds );
            valueText.text = count.ToString();
            // The follower icon is used for values above 1 or below 0; values 0 and 1 show the
            // wound icon.
            valueIcon.sprite = ( wounds > 1 || wounds < 0 ) ? iconFollower : iconWounds;
            ShowOutline( true );
            gameObject.SetActive( true );
        }

        /// <summary>
        /// Picks the image by value: 2 gives death, 0 heal and any negative value bless. Every
        /// other value, such as 1, gets the wound image.
        /// </summary>
        Sprite GetImage( int wounds ) {
            if ( wounds == 2 ) {
                return imageDeath;
            }
            if ( wounds == 0 ) {
                return imageHeal;
            }
            if ( wounds < 0 ) {
                return imageBless;
            }
            return imageWounds;
        }

        public void ShowOutline( bool state ) {
            outline.EnableOutline( state );
        }

        public void ResetOutline() {
            outline.SetHovered( false );
        }

        public void MarkAsActive( bool active ) {
            outline.MarkAsActive( active );
        }

        /// <summary>
        /// Submit and pointer click raise the same event with the stored value.
        /// </summary>
        public void OnSubmit( BaseEventData eventData ) {
            if ( onCardSelected != null ) {
                onCardSelected( wounds );
            }
        }

        public void OnPointerClick( PointerEventData eventData ) {
            if ( onCardSelected != null ) {
                onCardSelected( wounds );
            }
        }
    }
}
