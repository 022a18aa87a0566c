/*
 * Plays sound configs, given directly or by name, on a pool of AudioSource components added to its
 * own GameObject. Configs listed on the component are indexed by name in Awake. Other names are
 * loaded from Resources and cached. Play reuses the first idle speaker or adds a new one, copies
 * the clip, output, volume and loop settings onto it, and waits through a coroutine when a start
 * delay is set. Switching off stops pending delayed plays and every speaker, and Play does nothing
 * while the manager is off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace NowhereProphet {
	public class SoundManager : AudioManager {
		public SoundConfig[] sounds = new SoundConfig[0];

		private const string resourcesFolder = "Sounds/";

		private Dictionary<string, SoundConfig> soundMap = new Dictionary<string, SoundConfig>();
		private List<AudioSource> speakers = new List<AudioSource>();

		public static SoundManager Get() {
			return SbManagerProvider.Get<SoundManager>();
		}

		private void Awake() {
			for (int i = 0; i < sounds.Length; i++) {
				// When two configs share a name, the later one in the array replaces the earlier
				// one.
				soundMap[sounds[i].name] = sounds[i];
			}
			LoadVolume();
		}

		protected override string GetVolumeVariableName() {
			return "volumeSound";
		}

		public static void PlaySfx(string sfxName) {
			if (string.IsNullOrEmpty(sfxName)) {
				return;
			}
			var manager = Get();
			manager.Play(manager.GetSound(sfxName));
		}

		public static void PlaySfx(SoundConfig sound) {
			Get().Play(sound);
		}

		public override void Switch(bool turnOn) {
			base.Switch(turnOn);
			if (!isOn) {
				StopAllCoroutines();
				for (int i = 0; i < speakers.Count; i++) {
					speakers[i].Stop();
				}
			}
		}

		private SoundConfig GetSound(string sfxName) {
			SoundConfig sound;
			if (!soundMap.TryGetValue(sfxName, out sound)) {
				// sounds not set on the manager are looked up once in Resources/Sounds
				sound = Resources.Load<SoundConfig>(resourcesFolder + sfxName);
				// A failed load is cached as null too, so Play later ignores that name without
				// loading it again.
				soundMap[sfxName] = sound;
			}
			return sound;
		}

		private void Play(SoundConfig sound) {
			if (!isOn || sound == null) {
				return;
			}

			AudioSource speaker = GetFreeSpeaker();
			speaker.clip = sound.GetRandomClip();
			speaker.outputAudioMixerGroup = sound.output;
			speaker.volume = sound.volume;
			speaker.loop = sound.loop;

			if (sound.startDelay > 0) {
				StartCoroutine(DoPlayDelayed(speaker, sound.startDelay));
			}
			else {
				speaker.Play();
			}
		}

		private IEnumerator DoPlayDelayed(AudioSource speaker, float delay) {
			yield return new WaitForSeconds(delay);
			speaker.Play();
		}

		private AudioSource GetFreeSpeaker() {
			for (int i = 0; i < speakers.Count; i++) {
				if (!speakers[i].isPlaying) {
					return speakers[i];
				}
			}
			var source = gameObject.AddComponent<AudioSource>();
			source.playOnAwake = false;
			speakers.Add(source);
			return source;
		}
	}
}
