/*
 * Sound asset holding alternative clips and playback settings, with helpers that vary the pitch
 * and pick a clip. Pitch is pitch plus a random offset within ±pitchVariation.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;

[Serializable]
public class SoundConfig : ScriptableObject {
	/// <summary>
	/// This field is not serialized and starts at -1, so the first pick after loading is drawn from
	/// all clips.
	/// </summary>
	[NonSerialized]
	protected int lastPlayedClip = -1;
	
	public AudioClip[] randomizedClips;

	public AudioMixerGroup output;
	[Range(0.0f, 1.0f)]
	public float volume = 1.0f;	
	public float pitch = 1.0f;
	public float pitchVariation;
	public bool loop;
	public float startDelay;
	public bool avoidDuplicatingRandomClips = true;

	public float GetPitch() {
		if (pitchVariation == 0) {
			return pitch;
		}

		return pitch + UnityEngine.Random.Range(-pitchVariation, pitchVariation);
	}

	public virtual AudioClip GetRandomClip() {
		if (randomizedClips.Length == 1) {
			lastPlayedClip = 0;
			return randomizedClips[0];
		}
		int index;
		if (avoidDuplicatingRandomClips && lastPlayedClip >= 0) {
			// Example: with 4 clips and clip 2 played last, Range(0, 3) gives 0, 1 or 2, and 2 is
			// shifted to 3. Every clip except 2 is then equally likely.
			index = UnityEngine.Random.Range(0, randomizedClips.Length - 1);
			if (index >= lastPlayedClip) {
				++index;
			}
			
			lastPlayedClip = index;
		}
		else {
			index = UnityEngine.Random.Range(0, randomizedClips.Length);
		}
		lastPlayedClip = index;
		return randomizedClips[index];
	}
}
