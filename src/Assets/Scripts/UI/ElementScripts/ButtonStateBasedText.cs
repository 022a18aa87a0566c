/*
 * Shows one of two texts on a label depending on whether the button is interactable. The check
 * runs only in OnEnable, so changes to interactability while enabled do not update the label. With
 * no button assigned, the text is left untouched.
 */
using UnityEngine;
using UnityEngine.UI;

namespace NowhereProphet.Temp
{
    public class ButtonStateBasedText : MonoBehaviour
    {
        public Button button;
        public Text text;
        [Multiline] public string textActive;
        [Multiline] public string textInactive;

        void OnEnable()
        {
            if (button == null)
            {
                return;
            }

            if (button.IsInteractable())
            {
                text.text = textActive;
            }
            else
            {
                text.text = textInactive;
            }
        }
    }
}
