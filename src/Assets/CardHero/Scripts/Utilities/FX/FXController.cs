/*
 * Plays a list of FXBase effects together over totalDuration and reports progress through an
 * optional communicator. StartAnim initialises every effect, schedules the resolved and done
 * callbacks, and starts a coroutine that advances time each frame. On each frame, every effect
 * that is still enabled and past its delay receives DoAnim with the time measured from that delay.
 * At the end the controller asks the communicator to return it to the pool and de-initialises
 * every effect. Disabling the object cancels callbacks that have not yet fired.
 */
using NowhereProphet.Conflict.Commands;
using System.Collections;
using UnityEngine;

namespace NowhereProphet.FX
{
    // A small FXPlayer that can handle a linear sequence of Things.

    public class FXController : MonoBehaviour
    {
        [Space]

        [SerializeField] private FXCommunicator communicator;

        [Header("FX Components")]
        [HideInInspector]
        [SerializeField]
        private FXCall[] effects;
        [SerializeField] private bool startOnEnable = true;

        /// <summary>
        /// A negative value means that callback is never scheduled.
        /// </summary>
        [SerializeField] private float timeToResolve = -1;
        [SerializeField] private float timeToDone = 0.5f;
        [SerializeField] private float totalDuration = 1f;

        private void OnEnable()
        {
            if (startOnEnable)
            {
                StartAnim();
            }
        }

        public void StartAnim()
        {
            // Activating the object runs OnEnable, which calls StartAnim again now that the object
            // is active.
            if (startOnEnable && !gameObject.activeSelf)
            {
                // OnEnable starts the animation once the object becomes active
                gameObject.SetActive(true);
                return;
            }

            if (communicator != null)
            {
                if (timeToResolve >= 0)
                {
                    // Invoke finds the method by its string name, so renaming CallResolved or
                    // CallDone breaks these calls silently.
                    Invoke("CallResolved", timeToResolve);
                }

                if (timeToDone >= 0)
                {
                    Invoke("CallDone", timeToDone);
                }
            }


            //Initialize all effects
            for (int i = 0; i < effects.Length; i++)
            {
                effects[i].fx.Init();
            }

            gameObject.SetActive(true);

            // Stopping first lets a repeated StartAnim restart from time zero instead of running
            // two timelines.
            StopAllCoroutines();
            StartCoroutine(DoAnim());
        }

        private void OnDisable()
        {
            CancelInvoke();
        }


        private IEnumerator DoAnim()
        {

            float time = 0;
            while (time < totalDuration)
            {
                // Time advances before effects are sampled, so the first frame already receives
                // one frame's deltaTime.
                time += Time.deltaTime;
                for (int i = 0; i < effects.Length; i++)
                {
                    // Effects switch themselves off when they finish. An effect whose delay plus
                    // duration exceeds totalDuration is de-initialised before reaching its end
                    // state.
                    if (effects[i].fx.enabled && time >= effects[i].delay)
                    {
                        effects[i].fx.DoAnim(time - effects[i].delay, effects[i].duration);
                    }
                }

                yield return null;
            }

            if (communicator != null)
            {
                CallReturnToPool();
            }

            //Deinitialize all effects
            for (int i = 0; i < effects.Length; i++)
            {
                effects[i].fx.DeInit();
            }
        }

        private void CallResolved()
        {
            communicator.OnEffectResolved();
        }

        private void CallDone()
        {
            communicator.OnEffectDone();
        }

        private void CallReturnToPool()
        {
            communicator.OnReturnToPool();
        }

        //Local Struct
        [System.Serializable]
        public struct FXCall
        {
            public FXBase fx;
            public float delay;
            public float duration;
        }

        public float GetDuration()
        {
            return totalDuration;
        }
    }
}
