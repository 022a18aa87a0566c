/*
 * Spawns one pooled effect on each anchor transform, one after another with a randomized pause.
 * Order follows the positions array or a shuffle of it. The communicator is signalled on fixed
 * timers that run independently of the spawns. The timers all start in StartAnim, and disabling
 * the object cancels them.
 */
using NowhereProphet.Conflict.Commands;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace NowhereProphet.FX
{
	/**
	 * Usage: Attach to gameObjects
	 * Spawns one effect at each of the positions, in random or given order.
	 */
	public class FXMultiFXSpawner : MonoBehaviour
	{
        [Space]
		[SerializeField]
		private FXCommunicator communicator;

        [SerializeField]
        private float timePerAnimDeviation;
		[SerializeField]
		private Transform[] positions;
        [SerializeField]
        private FXDictionary.FXname fxType;
        [SerializeField]
        private GameObject fxPrefab;

        [SerializeField]
        private bool startOnEnable = true;
        [SerializeField]
        private float timeToResolve = -1;
        [SerializeField]
        private float timeToDone = 0.5f;
        [SerializeField]
        private float totalDuration = 1f;

        [Space]
		[SerializeField]
		private float timePerAnim = 0.1f;
        [SerializeField]
		private bool randomOrder = true;


        private void OnEnable()
		{
			if (startOnEnable)
			{
				StartAnim();
			}
		}

        public void StartAnim()
        {
            // With startOnEnable set, activating the object runs OnEnable, which calls back into
            // StartAnim; returning here keeps the timers and coroutine from starting twice.
            if (startOnEnable && !gameObject.activeSelf)
            {
                // OnEnable starts the animation once the object becomes active
                gameObject.SetActive(true);
                return;
            }

            // A negative time skips that callback, so with the default timeToResolve of -1
            // OnEffectResolved is never sent; without a communicator no timers start at all.
            // Invoke finds methods by string name, so the Call methods must keep their names.
            if (communicator != null)
            {
                if (timeToResolve >= 0)
                {
                    Invoke("CallResolved", timeToResolve);
                }
                if (timeToDone >= 0)
                {
                    Invoke("CallDone", timeToDone);
                }
                if (totalDuration >= 0)
                {
                    Invoke("CallReturnToPool", totalDuration);
                }
            }
            gameObject.SetActive(true);

            StopAllCoroutines();
            StartCoroutine(DoAnim());
        }
        private void OnDisable()
		{
			CancelInvoke();
		}

		private IEnumerator DoAnim()
		{
			List<int> sequence = new List<int>(positions.Length);

			for (int i = 0; i < positions.Length; i++)
			{
				sequence.Add(i);
			}

			if (randomOrder)
			{
				sequence.Shuffle();
			}

			for (int i = 0; i < positions.Length; i++)
			{
                StartFXAsChild(positions[sequence[i]]);

                // The pause is timePerAnim plus a random share of timePerAnimDeviation, e.g. 0.1 +
                // 0.5 × 0.2 = 0.2 seconds.
                yield return new WaitForSeconds(timePerAnim + Random.value * timePerAnimDeviation);
			}
		}

        /**
         * Sets up FX on desired position with desired scale.
         */
        private void StartFXAsChild(Transform parent)
        {
            GameObject go;
            // An assigned fxPrefab takes priority over fxType.
            if (fxPrefab != null)
            {
                go = PrefabPoolManager.Get(fxPrefab);
            }
            else
            {
                go = PrefabPoolManager.Get(fxType);
            }
            go.transform.SetParent(parent);
            // Local position and scale are reset so the instance sits on the anchor at unit scale,
            // whatever transform it had before.
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            go.gameObject.SetActive(true);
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
    }
}
