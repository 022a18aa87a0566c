/*
 * Tweens a Transform's local rotation from startRotation by rotationDelta with the chosen easing.
 * The Euler angles are eased as a vector and converted to a quaternion each frame.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace NowhereProphet.FX
{
    public class FXTransformRotate : FXBase
    {
        [SerializeField] private bool setStartPosOnInit;
        [SerializeField] private Transform target;

        public Easing.Type easeType;
        Easing ease;

        public Vector3 startRotation = Vector3.zero;

        /// <summary>
        /// The delta is added to the start angles, so the default turns a quarter turn, 90 degrees,
        /// about z.
        /// </summary>
        [FormerlySerializedAs("targetRotation")]
        public Vector3 rotationDelta = new Vector3(0, 0, 90);

        public override void Init()
        {
            ease = Easing.Get();

            enabled = true;

            if (setStartPosOnInit)
            {
                target.localRotation = Quaternion.Euler(startRotation);
            }

        }

        public override void DeInit()
        {
            ease = null;

            enabled = false;
        }

        public override void DoAnim(float time, float duration)
        {
            if (time < duration)
            {
                // Easing the Euler angles rather than the quaternion lets a delta over 180 degrees
                // spin the long way round.
                target.localRotation = Quaternion.Euler(ease.VectorTween(easeType, time, startRotation, rotationDelta, duration));
            }
            else
            {
                target.localRotation = Quaternion.Euler(startRotation + rotationDelta);
                enabled = false;
            }
        }
    }
}
