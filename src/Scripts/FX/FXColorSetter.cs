using UnityEngine;
using UnityEngine.UI;

namespace NowhereProphet.FX
{
    /**
    * Usage: Put on gameObjects with Graphics that should change color dynamically
    */
    public class FXColorSetter : MonoBehaviour
    {
        [SerializeField]
        private Graphic[] targets;

        /**
         * Called via Unity UI Event
         */
        public void SetColor(Color color)
        {
            // Every target gets the same color; an empty array changes nothing.
            for (int i = 0; i < targets.Length; i++)
            {
                targets[i].color = color;
            }
        }
    }
}
