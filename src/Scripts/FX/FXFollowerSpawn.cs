/*
 * Recolors the two gradients of a follower spawn effect to match a field side, with both colors
 * taken from Config. The pog gradient gets the side's outline color on color keys 1 and 2. The
 * portrait gradient gets its background color on key 0. Key times and alpha keys stay as they
 * were.
 */
using NowhereProphet.Conflict;
using UnityEngine;

namespace NowhereProphet.FX
{
    /**
     * Usage: Put on gameObjects for follower spawning visuals
     */
    public class FXFollowerSpawn : MonoBehaviour
    {
        [SerializeField]
        private FXGraphicColorGradient pogColorFX;
        [SerializeField]
        private FXGraphicColorGradient portraitColorFX;

        /**
         * Called via UnityEvent
         * Sets visuals based on side of field (from respective Config)
         */
        public void SetColorSide(int side)
        {
            SetColor(Config.GetPogOutlineColor(side), Config.GetPogBGColor(side));
        }

        /**
         * Sets color 
         */
        private void SetColor(Color pogColor, Color portraitColor)
        {
            // Gradient.colorKeys hands out a copy, so the edited array takes effect only once it
            // is passed back through SetKeys.
            pogColorFX.gradient.SetKeys(GetGradientKeyColorReplaced(pogColor, pogColorFX.gradient.colorKeys, 1, 2), pogColorFX.gradient.alphaKeys);
            portraitColorFX.gradient.SetKeys(GetGradientKeyColorReplaced(portraitColor, portraitColorFX.gradient.colorKeys, 0), portraitColorFX.gradient.alphaKeys);
        }

        private GradientColorKey[] GetGradientKeyColorReplaced(Color color, GradientColorKey[] source, params int[] indices)
        {
            GradientColorKey[] result = new GradientColorKey[source.Length];

            for (int i = 0; i < source.Length; i++)
            {
                result[i] = source[i];
                // An index past the end of source never matches and is ignored; with three keys
                // and indices 1 and 2, key 0 keeps its color.
                for (int j = 0; j < indices.Length; j++)
                {
                    if (indices[j] == i)
                    {
                        result[i].color = color;
                        break;
                    }
                }
            }
            return result;
        }
    }

}
