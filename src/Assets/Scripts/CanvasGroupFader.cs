/*
 * Fades the alpha of its CanvasGroup over time by coroutine. Show activates the object and fades
 * to 1, while Hide fades to 0 but leaves the object active. A zero duration, an instant call or an
 * inactive object sets the alpha at once, and each new fade or SetAlpha stops the one running.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class CanvasGroupFader : MonoBehaviour
{
	public float durationTurnOn = 0.3f;
	public float durationTurnOff = 0.3f;

	private CanvasGroup group;

	private CanvasGroup Group
	{
		get
		{
			if (group == null)
			{
				group = GetComponent<CanvasGroup>();
			}
			return group;
		}
	}

	public void Show(bool instant = false)
	{
		gameObject.SetActive(true);
		FadeTo(1f, instant ? 0f : durationTurnOn);
	}

	public void Hide(bool instant = false)
	{
		FadeTo(0f, instant ? 0f : durationTurnOff);
	}

	public void SetAlpha(float alpha)
	{
		StopAllCoroutines();
		Group.alpha = alpha;
	}

	private void FadeTo(float alpha, float duration)
	{
		if (duration <= 0f || !gameObject.activeInHierarchy)
		{
			SetAlpha(alpha);
			return;
		}

		StopAllCoroutines();
		StartCoroutine(DoFade(alpha, duration));
	}

	private IEnumerator DoFade(float alpha, float duration)
	{
		float startAlpha = Group.alpha;
		float time = 0f;

		// The first frame writes the start alpha, and the loop exits before the exact target, so
		// the target is written after it.
		while (time < duration)
		{
			Group.alpha = Mathf.Lerp(startAlpha, alpha, time / duration);
			time += Time.deltaTime;
			yield return null;
		}

		Group.alpha = alpha;
	}
}
