/*
 * StartAnim and StopAnim share a base scale, captured the first time either one runs. Because it
 * is captured only once, a restart in mid-pulse still scales around the original size and not
 * around the current one.
 */
using System.Collections;
using UnityEngine;

// Pulses the scale of its transform along a sine wave while animating.
public class SinScale : MonoBehaviour
{
	public float amplitude = 0.1f;
	public float frequency = 2f;
	public float stopDuration = 0.2f;

	private Vector3 baseScale = Vector3.one;
	private bool hasBaseScale;

	public void StartAnim()
	{
		StoreBaseScale();
		StopAllCoroutines();
		if (gameObject.activeInHierarchy)
			StartCoroutine(DoPulse());
	}

	public void StopAnim(bool instant)
	{
		StoreBaseScale();
		StopAllCoroutines();
		// Inactive objects cannot run coroutines, so they snap back to the base scale at once.
		if (instant || !gameObject.activeInHierarchy)
			transform.localScale = baseScale;
		else
			StartCoroutine(DoReset());
	}

	private void StoreBaseScale()
	{
		if (hasBaseScale)
			return;
		baseScale = transform.localScale;
		hasBaseScale = true;
	}

	private IEnumerator DoPulse()
	{
		float time = 0f;
		while (true)
		{
			time += Time.deltaTime;
			// With amplitude 0.1 and frequency 2, the scale swings between 0.9 and 1.1 times the
			// base twice per second.
			transform.localScale = baseScale * (1f + amplitude * Mathf.Sin(time * frequency * 2f * Mathf.PI));
			yield return null;
		}
	}

	private IEnumerator DoReset()
	{
		Vector3 startScale = transform.localScale;
		float time = 0f;
		while (time < stopDuration)
		{
			// Lerps from wherever the pulse stopped, so the return always takes stopDuration
			// whatever the current scale.
			transform.localScale = Vector3.Lerp(startScale, baseScale, time / stopDuration);
			time += Time.deltaTime;
			yield return null;
		}
		transform.localScale = baseScale;
	}
}
