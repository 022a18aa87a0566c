/*
 * Init must run first, because it fetches the ScrollRect and the easing helper that the other
 * methods use. Scroll eases from the current position over duration. When the object is inactive,
 * Scroll jumps at once through SetTo, because coroutines cannot start then.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

// Moves a ScrollRect to a normalized position, at once or eased over time.
[RequireComponent(typeof(ScrollRect))]
public class ScrollRectTweener : MonoBehaviour
{
	public float duration = 0.5f;
	public Easing.Type easingType = Easing.Type.OUT_QUAD;

	private ScrollRect scrollRect;
	private Easing easing;

	public void Init()
	{
		scrollRect = GetComponent<ScrollRect>();
		easing = Easing.Get();
	}

	public Rect GetContentRect()
	{
		return scrollRect.content.rect;
	}

	public void SetTo(Vector2 normalizedPosition)
	{
		// Stops a running ease and any scroll inertia, so neither overwrites the new position on a
		// later frame.
		StopAllCoroutines();
		scrollRect.StopMovement();
		scrollRect.normalizedPosition = normalizedPosition;
	}

	public void Scroll(Vector2 normalizedPosition)
	{
		if (!gameObject.activeInHierarchy)
		{
			SetTo(normalizedPosition);
			return;
		}

		StopAllCoroutines();
		scrollRect.StopMovement();
		StartCoroutine(DoScroll(scrollRect.normalizedPosition, normalizedPosition));
	}

	private IEnumerator DoScroll(Vector2 from, Vector2 to)
	{
		float time = 0f;
		while (time < duration)
		{
			scrollRect.normalizedPosition = easing.VectorTween(easingType, time, from, to - from, duration);
			time += Time.deltaTime;
			yield return null;
		}
		// Sets the exact end position, because the loop exits before time reaches duration.
		scrollRect.normalizedPosition = to;
	}
}
