/*
 * Defines the Init, per-frame DoAnim and DeInit steps that the controller drives for each effect.
 */
using UnityEngine;

namespace NowhereProphet.FX
{
    public abstract class FXBase : MonoBehaviour
    {
        public abstract void Init();
        public abstract void DeInit();
        public abstract void DoAnim(float time, float duration);
    }
}
