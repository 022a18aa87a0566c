/*
 * Base class for audio managers with saved volume. A subclass supplies one name that is used both
 * as the PlayerPrefs key and as the exposed AudioMixer parameter. Volume is kept on a linear 0–1
 * scale and converted to decibels for the mixer, and a volume of zero calls Switch(false), which
 * subclasses override.
 */
using UnityEngine;
using UnityEngine.Audio;

public abstract class AudioManager : SbAbstractManager {
	public AudioMixer masterMixer;

	protected bool isOn = true;

	private float volume = 1.0f;
	private const float minDB = -80.0f; // -80 DB works a full mute, -40 DB is bearable

	protected abstract string GetVolumeVariableName();

	protected void LoadVolume() {
		var variableName = GetVolumeVariableName();
		if (PlayerPrefs.HasKey(variableName)) {
			ApplyVolume(PlayerPrefs.GetFloat(variableName), false);
		} else {
			// With no saved value, the first run starts at 0.7.
			ApplyVolume(0.7f, false);
		}
	}

	public void SetVolume(float newVolume) {
		if (Mathf.Approximately(volume, newVolume)) {
			return;
		}

		ApplyVolume(newVolume);
		PlayerPrefs.SetFloat(GetVolumeVariableName(), volume);
	}

	private void ApplyVolume(float newVolume, bool forceUpdate = false) {
		if (Mathf.Approximately(volume, newVolume)) {
			return;
		}

		volume = newVolume;
		Switch(volume > 0);

		masterMixer.SetFloat(GetVolumeVariableName(), GetDBFromVolumeLevel(volume));
	}

	private float GetDBFromVolumeLevel(float volume) {
		// At a volume of 0.5 this gives 20 × log10(0.5) ≈ -6 dB. At a volume of 0, log10 gives
		// negative infinity, which is clamped to -80 dB.
		return Mathf.Max(minDB, Mathf.Log10(volume)*20);
	}

	public float GetVolume() {
		return volume;
	}

	public virtual void Switch(bool turnOn) {
		if (isOn == turnOn) {
			return;
		}

		isOn = turnOn;
	}

	public bool IsOn() {
		return isOn;
	}
}
