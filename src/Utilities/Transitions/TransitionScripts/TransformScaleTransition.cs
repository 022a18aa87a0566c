using System;
using UnityEngine;

/// <summary>
/// Transitions the current transform  from one to another scale
/// If the end value is reached an event gets fired an can be used for caller callbacks
/// </summary>
public class TransformScaleTransition : AbstractTransition
{
	/// <summary>
	/// Default scale values
	/// </summary>
	public Vector3 scaleA = Vector3.zero;
	public Vector3 scaleB = Vector3.one;

	/// <summary>
	/// Starts at scaleA or scaleB according to initialItem every time the object is enabled.
	/// </summary>
	protected override void OnEnable ()
	{
		//NOTE: call base class OnEnable()
		base.OnEnable();

		//NOTE: set initial values
		transform.localScale = initialItem == AOrB.A ? scaleA : scaleB;
	}

	/// <summary>
	/// Row code! Needed for animations or anything else 
	/// </summary>
	public override void TransitFromAToB(){
		StartTransit(scaleA, scaleB, durationFromAToB, easingFromAToB, AOrB.B);
	}

	/// <summary>
	/// Row code! Needed for animations or anything else 
	/// </summary>
	public override void TransitFromBToA(){
		StartTransit(scaleB, scaleA, durationFromBToA, easingFromBToA, AOrB.A);
	}

	/// <summary>
	/// Starts the transit from a to b.
	/// </summary>
	/// <param name="customDuration">Custom duration.</param>
	public void TransitFromAToB(float customDuration){
		StartTransit(scaleA, scaleB, customDuration, easingFromAToB, AOrB.B);
	}

	/// <summary>
	/// Starts the transit from b to a.
	/// </summary>
	/// <param name="customDuration">Custom duration.</param>	
	public void TransitFromBToA(float customDuration){
		StartTransit(scaleB, scaleA, customDuration, easingFromBToA, AOrB.A);
	}

	/// <summary>
	/// Starts the transit.
	/// </summary>
	/// <param name="fromScale">From scale.</param>
	/// <param name="toScale">To scale.</param>
	/// <param name="duration">Duration.</param>
	/// <param name="easingType">Easing type.</param>
	private void StartTransit(Vector3 fromScale, Vector3 toScale, float duration, Easing.Type easingType, AOrB endItem){
		// Coroutines cannot run on an inactive object, so it snaps to the end scale. No done event
		// fires in that case.
		if(gameObject.activeInHierarchy){
			// Cancels a running transit so a reversal does not fight the previous one. The
			// cancelled transit never fires its done event.
			StopAllCoroutines();
			StartCoroutine(DoTransit(fromScale, toScale, duration, easingType, endItem));
		} else {
			transform.localScale = toScale;
		}
	}

	/// <summary>
	/// Code for doing the actual transition
	/// </summary>
	private System.Collections.IEnumerator DoTransit(Vector3 fromScale, Vector3 toScale, float duration, Easing.Type easingType, AOrB endItem){
		// Time advances by frame delta, so the step count depends on frame rate. For example, 0.5
		// s at 60 fps is about 31 frames.
		float time = 0f;

		// Uses <= so the sample at time == duration is included when a frame lands exactly on it.
		while(time <= duration){

			//Calc ease value
			float currentFactor = easing.Ease( easingType, time, 0, 1, duration );

			//Lerp to end
			transform.localScale = Vector3.Lerp(fromScale, toScale, currentFactor);

			//Get time
			time += Time.deltaTime;

			//Reset for next frame
			yield return null;
		}

		//Finish
		transform.localScale = toScale;

		//CallBack
		FireOnTransitionDone(endItem);
	}
}
