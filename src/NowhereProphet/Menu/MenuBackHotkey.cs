/*
 * Makes the Cancel input click the Button on this GameObject and play its click sound, listening
 * only while enabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace NowhereProphet.Menu
{
    public class MenuBackHotkey : MonoBehaviour, IInputResponder
    {
        private void OnEnable()
        {
            InputHelper.RegisterResponder(this, InputHelper.Button.Cancel);
        }

        private void OnDisable()
        {
            InputHelper.DeRegisterResponder(this);
        }

        public void ButtonEvent(InputHelper.Button buttons)
        {
            if (buttons.HasFlag(InputHelper.Button.Cancel)) {
                // Expects a Button and a SelectableSFX on the same GameObject, fetched on each
                // press.
                Button button = GetComponent<Button>();
                button.onClick.Invoke();

                SelectableSFX sfx = GetComponent<SelectableSFX>();
                // The sound is triggered directly with null event data, since no pointer event
                // exists.
                sfx.OnPointerClick(null);
            }
        }
    }
}
