/*
 * Holds a weather effect's background color and optional looping sound, which EnableSound starts
 * or stops; with no sound assigned, EnableSound does nothing.
 */
using UnityEngine;

namespace NowhereProphet.Conflict.Views
{
    public class WeatherFX : MonoBehaviour
    {
        [SerializeField] ConstantSound sound = null;
        [SerializeField] Color backgroundColor = Color.white;

        public Color GetBGColor()
        {
            return backgroundColor;
        }

        public void EnableSound(bool enabled)
        {
            if (sound == null)
                return;

            if (enabled)
                sound.PlaySound();
            else
                sound.StopSound();
        }
    }
}
