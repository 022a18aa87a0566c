using UnityEngine;
using System.Collections;

public class PulsateSin : MonoBehaviour {

	// the overall frequency modifier
	public float pulseFrequency = 4f;
	// the overall strength of the pulsation effect
	public float pulseMagnitude = 0.1f;
	// the original scale of the pulsating object
	Vector3 startScale;
	bool pulsing;
	public float pulseOffset;
	public bool activateOnEnable;

	public void Activate() {
		// startScale is captured only on the first activation, so pulses stay relative to the rest
		// scale rather than to an already pulsed one.
		if (!pulsing) {
			startScale = transform.localScale;
			pulsing = true;
		}
		StartCoroutine(Pulsate());
	}

	public void Deactivate() {
		StopAllCoroutines();
		pulsing = false;
		transform.localScale = startScale;
	}

	void OnEnable() {
		if (activateOnEnable) {
			Activate ();
		}
	}

	IEnumerator Pulsate() {
		float time = 0f;
		while(true) {
			// calculate the % of the scale to which the object must be set on this tick
			float pulsation = 1f + (pulseOffset + Mathf.Sin(pulseFrequency * time)) * pulseMagnitude;
			// Example: offset 0 and magnitude 0.1 give 0.9 to 1.1 of startScale, one cycle per 2π
			// / 4 ≈ 1.57 s.
			transform.localScale = startScale * pulsation;
			yield return null;
			time += Time.deltaTime;
		}
	}
}
