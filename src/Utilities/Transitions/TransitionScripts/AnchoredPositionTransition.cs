/*
 * Moves a RectTransform's anchored position between positionA and positionB, using the duration
 * and easing set for each direction, then fires onTransitionDone with the end state.
 */
using System.Collections;
using UnityEngine;

// Transitions the anchored position of the RectTransform between A and B
[RequireComponent(typeof(RectTransform))]
public class AnchoredPositionTransition : AbstractTransition
{
	public Vector2 positionA = Vector2.zero;
	public Vector2 positionB = Vector2.one;

	private RectTransform rectTransform;

	protected override void OnEnable()
	{
		base.OnEnable();
		rectTransform = (RectTransform)transform;
		// Each enable jumps straight to the initial state, without an animation.
		rectTransform.anchoredPosition = initialItem == AOrB.A ? positionA : positionB;
	}

	public override void TransitFromAToB()
	{
		StartTransit(positionA, positionB, durationFromAToB, easingFromAToB, AOrB.B);
	}

	public override void TransitFromBToA()
	{
		StartTransit(positionB, positionA, durationFromBToA, easingFromBToA, AOrB.A);
	}

	private void StartTransit(Vector2 fromPosition, Vector2 toPosition, float duration, Easing.Type easingType, AOrB endItem)
	{
		rectTransform = (RectTransform)transform;
		// Coroutines can't run on an inactive object, so the position jumps to the end and
		// onTransitionDone is not fired.
		if (gameObject.activeInHierarchy)
		{
			// A running transit is stopped and never fires its event. The new one starts from the
			// fixed start position, not from the current one.
			StopAllCoroutines();
			StartCoroutine(DoTransit(fromPosition, toPosition, duration, easingType, endItem));
		}
		else
		{
			rectTransform.anchoredPosition = toPosition;
		}
	}

	private IEnumerator DoTransit(Vector2 fromPosition, Vector2 toPosition, float duration, Easing.Type easingType, AOrB endItem)
	{
		float time = 0f;
		while (time <= duration)
		{
			rectTransform.anchoredPosition = easing.VectorTween(easingType, time, fromPosition, toPosition - fromPosition, duration);
			time += Time.deltaTime;
			yield return null;
		}
		// The last frame can pass duration, so the exact end position is set here.
		rectTransform.anchoredPosition = toPosition;
		FireOnTransitionDone(endItem);
	}
}
