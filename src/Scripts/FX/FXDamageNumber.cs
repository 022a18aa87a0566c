/*
 * Floats a signed number upward and fades it out over two seconds. Timers signal the communicator:
 * OnEffectDone after onDoneDelay and OnReturnToPool after duration.
 */
using NowhereProphet.Conflict.Commands;
using UnityEngine;
using TMPro;
using System.Collections;
using UnityEngine.UI;

namespace NowhereProphet.FX
{
    public class FXDamageNumber : MonoBehaviour
	{
		[SerializeField]
		private FXCommunicator communicator;
		[SerializeField]
		private TextMeshProUGUI number;

		private const float duration = 2;
		private const float fadeDelay = 1.5f;
		[SerializeField]
		private float onDoneDelay = 0.5f;


		public void StartAnim(int value)
		{
			if (value > 0)
			{
				number.text = "+" + value;
			}
			else
			{
				number.text = value + "";
			}
			// Invoke finds the method by its string name, so renaming CallDone or CallReturnToPool
			// silently stops these callbacks; disabling the object cancels both.
			Invoke("CallDone", onDoneDelay);
			Invoke("CallReturnToPool", duration);
	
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
			Easing ease = Easing.Get();
			bool fading = false;
            float time = 0;

			// Restores full alpha at once, since a previous run ends faded to zero.
			number.CrossFadeAlpha(1, 0, false);

			while (time < duration)
			{
				time += Time.deltaTime;

				number.rectTransform.anchoredPosition = new Vector2(0, ease.Ease(Easing.Type.OUT_CIRCULAR, 0, 180, time / 2));

				if (!fading && time >= fadeDelay)
                {
					fading = true;
					// The fade covers whatever is left of the two seconds, e.g. crossing fadeDelay
					// at 1.52 s gives a 0.48 s fade.
					number.CrossFadeAlpha(0, duration - time, false);
                }

				yield return null;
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
	}
}
