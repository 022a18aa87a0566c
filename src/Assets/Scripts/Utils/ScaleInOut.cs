/*
 * Animates the object's localScale between scaleWhileOut and scaleWhileIn using the Easing
 * instance from Easing.Get, with separate curves and durations for each direction. It raises
 * onScaledIn or onScaledOut when a run completes.
 */
using System;
using UnityEngine;
using System.Collections;

public class ScaleInOut : MonoBehaviour {

	public enum Start { Out, In }

	public bool scaleInOnEnable;

	public Start startScaled;

	public Easing.Type easingIn;
	public Easing.Type easingOut;

	Vector3 startScale;

	// scale components for the in and out scales
	public Vector3 scaleWhileOut = Vector3.zero;
	public Vector3 scaleWhileIn = Vector3.zero;

	public float durationIn = 1f;
	public float durationOut = 1f;

	public event Action onScaledIn;
	public event Action onScaledOut;

	public void OnEnable() {
		if (scaleInOnEnable) {
			StartScaleIn ();
		}
	}

	public void OnDisable() {
		StopAllCoroutines ();
	}

	/// <summary>
	/// Stopping first and jumping to scaleWhileOut means a scale-in always restarts from the out
	/// scale, even when called in the middle of a scale-out.
	/// </summary>
	public void StartScaleIn() {
		StopAllCoroutines();
		transform.localScale = scaleWhileOut;
		StartCoroutine(DoScale(true));
	}	

	public void StartScaleOut() {
		StopAllCoroutines();
		transform.localScale = scaleWhileIn;
		StartCoroutine(DoScale(false));
	}

	IEnumerator DoScale(bool scaleIn) {
		// Waits one frame before easing; Easing.Get may create the holder object.
		yield return null;
		Easing easing = Easing.Get ();
		float time = 0f;

		Vector3 startVector = scaleIn? scaleWhileOut : scaleWhileIn;
		Vector3 changeVector = scaleIn? scaleWhileIn - scaleWhileOut : scaleWhileOut - scaleWhileIn;
		float duration = scaleIn? durationIn : durationOut;
		Easing.Type easingType = scaleIn? easingIn : easingOut;

		while (time < duration) {
			transform.localScale = easing.VectorTween (easingType, time, startVector, changeVector, duration);
			yield return null;
			time += Time.deltaTime;
		}
		// Snaps to the exact end scale, because the loop stops before time reaches duration.
		transform.localScale = scaleIn? scaleWhileIn : scaleWhileOut;
		if (scaleIn && onScaledIn != null) {
			onScaledIn ();
		} 
		if (!scaleIn && onScaledOut != null) {
			onScaledOut ();
		}
	}
}
