/*
 * Adds one subtitle per clip, chosen by the index GetRandomClip last returned, and null before any
 * clip has been picked.
 */
using System;
using UnityEngine;

[Serializable]
public class SoundConfigSubtitled : SoundConfig {
	public string[] clipSubtitles;

	public string GetSubtitleForLastPlayed() {
		if (lastPlayedClip < 0) {
			return null;
		}
		if (randomizedClips.Length == 1) {
			return clipSubtitles[0];
		}
		return clipSubtitles[lastPlayedClip];
	}
}
