/*
 * Moves the object's localPosition between positionA and positionB along an Easing curve. It uses
 * the durations, curves and starting side inherited from AbstractTransition, and reports the side
 * it reached through FireOnTransitionDone.
 */
using System;
using System.Collections;
using UnityEngine;

public class TransformPositionTransition : AbstractTransition {

	public Vector3 positionA = Vector3.zero;
	public Vector3 positionB = Vector3.one;
	
	protected override void OnEnable() {
		base.OnEnable();
		// initialize the position of the transform to be at its initial value
		transform.localPosition = initialItem == AOrB.A? positionA : positionB;
	}

	public override void TransitFromAToB() {
		StopAllCoroutines ();
		StartCoroutine (DoTransit (positionA, positionB, durationFromAToB, easingFromAToB, AOrB.B));
	}

	public override void TransitFromBToA() {
		StopAllCoroutines ();
		StartCoroutine (DoTransit (positionB, positionA, durationFromBToA, easingFromBToA, AOrB.A));
	}

	/// <summary>
	/// Same as the parameterless version but with the given duration; the A-to-B curve is kept.
	/// </summary>
	public void TransitFromAToB(float customDuration) {
		StopAllCoroutines ();
		StartCoroutine (DoTransit (positionA, positionB, customDuration, easingFromAToB, AOrB.B));
	}
	
	public void TransitFromBToA(float customDuration) {
		StopAllCoroutines ();
		StartCoroutine (DoTransit (positionB, positionA, customDuration, easingFromBToA, AOrB.A));
	}

	/// <summary>
	/// Each call restarts from the fixed fromPosition, not from the current position. A transition
	/// cut off by StopAllCoroutines never fires the done callback.
	/// </summary>
	IEnumerator DoTransit(Vector3 fromPosition, Vector3 toPosition, float duration, Easing.Type easingType, AOrB endItem) {
		float time = 0f;
		while (time <= duration) {
			transform.localPosition = easing.VectorTween (easingType, time, fromPosition, toPosition - fromPosition, duration);
			time += Time.deltaTime;
			yield return null;
		}
		// final assignment ensures a value no exceeding the target position
		transform.localPosition = toPosition;
		FireOnTransitionDone (endItem);
	}
}
