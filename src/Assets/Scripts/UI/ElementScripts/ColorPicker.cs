/*
 * Exposes UI colours as inspector fields: white for focus and the rest seeded from Config's
 * palette. Color is a struct, so each field holds its own copy of the Config value taken when the
 * component is created.
 */
using UnityEngine;

namespace NowhereProphet
{
    public class ColorPicker : MonoBehaviour
    {
        public Color focusedColor = Color.white;

        public Color positiveColor = Config.positiveColor;
        public Color positiveColorDark = Config.positiveColorDark;
        public Color warningColor = Config.warningColor;
        public Color warningColorDark = Config.warningColorDark;
        public Color pogDefaultOutlineColor = Config.pogDefaultOutlineColor;
        public Color pogDefaultBackgroundColor = Config.pogDefaultBackgroundColor;
        public Color freeActionColor = Config.rewardColor;
    }
}
