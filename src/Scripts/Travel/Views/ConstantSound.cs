/*
 * Fades a group of audio sources in and out together. The first source serves as the reference
 * both for whether the group is playing and for the starting volume. PlaySound and StopSound start
 * a fade only when the component is active and that first source's state calls for one.
 */
using System.Collections;
using UnityEngine;

public class ConstantSound : MonoBehaviour {
	[SerializeField]
	private bool playOnEnable;

	[SerializeField]
	private float maxVolume;
	[SerializeField]
	private float durationFadeIn;
	[SerializeField]
	private float durationFadeOut;

	[SerializeField]
	private AudioSource[] audioClips;

	void OnEnable() {
		if(playOnEnable) {
			PlaySound();
		}
	}

	public void PlaySound() {
		if (isActiveAndEnabled && !this.audioClips[0].isPlaying) {
			StartCoroutine(EaseVolume(this.maxVolume, this.durationFadeIn));
		}
	}

	public void StopSound() {
		if (isActiveAndEnabled && this.audioClips[0].isPlaying) {
			StartCoroutine(EaseVolume(0f, this.durationFadeOut));
		}
	}

	private IEnumerator EaseVolume(float targetVol, float duration) {
		float time = 0f;
		float startVol = this.audioClips[0].volume;

		// A non-zero target starts every source before ramping up. A zero target lets them play on
		// until the fade ends and then stops them. A duration of zero skips the loop and jumps
		// straight to the final step.
		if (!Mathf.Approximately(targetVol, 0f)) {
			for (int i = 0; i < this.audioClips.Length; i++) {
				this.audioClips[i].Play();
			}
		}

		while (time < duration) {
			time += Time.deltaTime;
			float vol = Mathf.Lerp(startVol, targetVol, time / duration);
			for (int i = 0; i < this.audioClips.Length; i++) {
				this.audioClips[i].volume = vol;
			}
			yield return null;
		}

		if (Mathf.Approximately(targetVol, 0f)) {
			for (int i = 0; i < this.audioClips.Length; i++) {
				this.audioClips[i].Stop();
			}
		} else {
			for (int i = 0; i < this.audioClips.Length; i++) {
				this.audioClips[i].volume = targetVol;
			}
		}
	}
}
