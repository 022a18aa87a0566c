/*
 * Sets its own GameObject's active state before, during and after its time window.
 */
using UnityEngine;

namespace NowhereProphet.FX
{
    public class FXGameObjectActive : FXBase
    {
        [SerializeField] private bool isOnBefore;
        [SerializeField] private bool isOnDuring = true;
        [SerializeField] private bool isOnAfter;

        public override void Init()
        {

            enabled = true;

            gameObject.SetActive(isOnBefore);
        }

        public override void DeInit()
        {
            enabled = false;
        }

        public override void DoAnim(float time, float duration)
        {
            if (time < duration)
            {
                // The controller checks the component's enabled flag, not activeSelf, so DoAnim
                // keeps running even after this hides the object.
                gameObject.SetActive(isOnDuring);
            }
            else
            {
                gameObject.SetActive(isOnAfter);
                enabled = false;
            }
        }
    }
}
