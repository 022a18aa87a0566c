/*
 * Button linked to an Operator that labels itself with the operator's name, localized class and
 * level. It forwards submit and click events, together with that operator, to subscribers. The
 * label is redrawn after each link change, event and selection change. It is red when selected and
 * black otherwise, and shows grey empty text when no operator is linked.
 */
using NowhereProphet.Views;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
namespace NowhereProphet.Convoy.Views {

    public class OperatorButton : LinkedObjectButton<Operator> {

        public TextMeshProUGUI text;
        bool isSelected;

        public event System.Action<Operator, BaseEventData> onOperatorButtonSubmit;
        public event System.Action<Operator, PointerEventData> onOperatorButtonClicked;

        public override void SetLinkedObject( Operator newObject ) {
            base.SetLinkedObject( newObject );
            UpdateButton();
        }

        public override void OnSubmit( BaseEventData eventData ) {
            if ( onOperatorButtonSubmit != null ) {
                onOperatorButtonSubmit( LinkedObject, eventData );
            }
            UpdateButton();
        }

        public override void OnPointerClick( PointerEventData eventData ) {
            if ( onOperatorButtonClicked != null ) {
                onOperatorButtonClicked( LinkedObject, eventData );
            }
            UpdateButton();
        }

        void UpdateButton() {
            if ( LinkedObject == null ) {
                text.color = Color.grey;
                text.text = LocaStrings.empty;
            } else {
                // Two lines: the name, then the class and level in parentheses.
                text.text = LinkedObject.name + "\n(" + Nortevik.Localization.Localizer.Get( LinkedObject.operatorClass.Asset.className ) + " " + LinkedObject.Level.Value + ")";
                if ( isSelected ) {
                    text.color = Color.red;
                } else {
                    text.color = Color.black;
                }
            }
        }

        public void SetSelected( bool state ) {
            // No redraw when the selection state is unchanged.
            if ( isSelected == state ) {
                return;
            }
            isSelected = state;
            UpdateButton();
        }
    }
}
