/*
 * Plays one looping base music track, plus any number of layer tracks started in step with it,
 * using eased fades for every start and stop. Tracks are found by name in a dictionary built on
 * Awake. The base track plays on one AudioSource, and layers play on a pool of extra sources added
 * on demand. Changing the base track fades the current one out and starts the queued nextTrack
 * when that fade coroutine ends. Turning the manager off stops every source but keeps the track
 * and layer names, so Switch(true) can restart them. The static methods forward to the instance
 * from SbManagerProvider.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class MusicManager : AudioManager {
	public AudioMixerGroup output;
	public MusicCombo[] musicClips;

	[System.Serializable]
	public class MusicCombo {
		public string name;
		public AudioClip clip;
		public float fadeInTime;
		public Easing.Type fadeInEase;
		public float fadeOutTime;
		public Easing.Type fadeOutEase;
		public float volume = 1.0f;
	}

	//these maps carry key value pairs of
	// <string : AudioClipName, AudioSource : their audio source>

	private Dictionary<string, MusicCombo> music = new Dictionary<string, MusicCombo>();
	protected Easing easing;
	protected AudioSource audioSourceMusic;
	/// <summary>
	/// An empty string means no base track. lastTrack is the track to resume after Switch(true),
	/// and nextTrack is a track waiting for the current base fade-out to finish.
	/// </summary>
	private string currentlyPlaying = string.Empty;
	private string lastTrack = string.Empty;
	private string nextTrack = string.Empty;

	private List<AudioSource> layerSpeakers = new List<AudioSource>();
	/// <summary>
	/// This list stays filled while the manager is switched off, so those layers can be faded back
	/// in.
	/// </summary>
	private List<string> currentPlayingLayers = new List<string>();

	public static MusicManager Get() {
		return Instance;
	}

	protected static MusicManager Instance {
		get { return SbManagerProvider.Get<MusicManager>(); }
	}

	private void Awake() {
		// Any Switch call made by LoadVolume finds no current or last track here, so it touches no
		// AudioSource before audioSourceMusic is created.
		LoadVolume();
		//base music source
		audioSourceMusic = gameObject.AddComponent<AudioSource>();
		audioSourceMusic.loop = true;
		audioSourceMusic.playOnAwake = false;

		easing = Easing.Get();

		// Names must be unique, because Dictionary.Add throws ArgumentException on a duplicate
		// name.
		for (int i = 0; i < musicClips.Length; i++) {
			music.Add(musicClips[i].name, musicClips[i]);
		}
	}

	protected override string GetVolumeVariableName() {
		return "volumeMusic";
	}

	public override void Switch(bool turnOn) {
		base.Switch(turnOn);
		if (!isOn && currentlyPlaying != string.Empty) {
			StopAllCoroutines();
			lastTrack = currentlyPlaying;
			currentlyPlaying = string.Empty;
			audioSourceMusic.Stop();
			for (var i = 0; i < layerSpeakers.Count; i++) {
				layerSpeakers[i].Stop();
			}
		}
		else if (isOn && currentlyPlaying == string.Empty && lastTrack != string.Empty) {
			StartTrack(lastTrack);
			// reenable all layers that were playing before
			var layers = new List<string>(currentPlayingLayers);
			currentPlayingLayers.Clear();
			for (var i = 0; i < layers.Count; i++) {
				FadeInLayer(layers[i]);
			}
		}
	}

	public static void PlayMusic(string trackName) {
		if (Instance == null) {
			return;
		}
		Instance.StartTrack(trackName);
	}

	public static void StopMusic() {
		if (Instance == null) {
			return;
		}
		Instance.StopTrack();
	}

	public static void AddLayer(string trackName) {
		if (Instance == null) {
			return;
		}
		Instance.FadeInLayer(trackName);
	}

	public static void RemoveLayer(string trackName) {
		if (Instance == null) {
			return;
		}
		Instance.FadeOutLayer(trackName);
	}

	public static void RemoveAllLayers() {
		if (Instance == null) {
			return;
		}
		Instance.FadeOutAllLayers();
	}

	public static bool IsCurrentlyPlaying() {
		if (Instance == null) {
			return false;
		}
		return Instance.currentlyPlaying != string.Empty;
	}

	public static bool IsLayerPlaying() {
		if (Instance == null) {
			return false;
		}
		return Instance.currentPlayingLayers.Count > 0;
	}

	public static bool IsLayerPlaying(string trackName) {
		if (Instance == null) {
			return false;
		}
		return Instance.currentPlayingLayers.Contains(trackName);
	}

	//PRIVATE METHODS

	//TRACKS

	private void StartTrack(string trackName){
		// Asking for the track that is already playing does nothing, so repeated calls do not
		// restart it.
		if (audioSourceMusic.isPlaying && trackName == currentlyPlaying) {
			return;
		}

		MusicCombo music = GetMusic(trackName);
		if (music == null) {
			return;
		}

		// While switched off, the request is only remembered, and Switch(true) plays it later.
		if (!isOn) {
			lastTrack = trackName;
			return;
		}

		// StopAllCoroutines cancels every running fade, base and layers alike.
		// StopRemovedLayerSpeakers then settles any layer sources those cancelled fades left at a
		// partial volume.
		StopAllCoroutines();
		StopRemovedLayerSpeakers();

		// Example: with A playing, PlayMusic("B") queues B and fades A out over its fadeOutTime.
		// When that fade ends, DoFadeOutSpeaker fades B in and fades out all layers.
		if (audioSourceMusic.isPlaying && currentlyPlaying != string.Empty) {
			nextTrack = trackName;
			FadeOutTrack(currentlyPlaying);
		} else {
			FadeInTrack(trackName);
		}
	}

	private void StopTrack() {
		if (currentlyPlaying == string.Empty) {
			return;
		}
		float fadeOutTime = GetMusic(currentlyPlaying).fadeOutTime;
		StopAllCoroutines();
		FadeOutTrack(currentlyPlaying);
		FadeOutAllLayers(fadeOutTime);
		// Clearing nextTrack stops the fade-out from starting another track. Clearing lastTrack
		// stops Switch(true) from resuming this one.
		nextTrack = string.Empty;
		currentlyPlaying = string.Empty;
		lastTrack = string.Empty;
	}

	/// <summary>
	/// A playing layer source whose clip is the same reference as a listed layer gets that layer's
	/// full volume back. Any other playing layer source is silenced and stopped.
	/// </summary>
	private void StopRemovedLayerSpeakers() {
		for (int i = 0; i < layerSpeakers.Count; i++) {
			if (!layerSpeakers[i].isPlaying) {
				continue;
			}
			MusicCombo kept = null;
			for (int j = 0; j < currentPlayingLayers.Count; j++) {
				MusicCombo layer = GetMusic(currentPlayingLayers[j]);
				if (layer != null && layer.clip == layerSpeakers[i].clip) {
					kept = layer;
				}
			}
			if (kept != null) {
				layerSpeakers[i].volume = kept.volume;
			} else {
				layerSpeakers[i].volume = 0.0f;
				layerSpeakers[i].Stop();
			}
		}
	}

	//FADING

	private void FadeInTrack(string trackName, float duration = -1) {
		MusicCombo music = GetMusic(trackName);
		if (music == null) {
			return;
		}

		lastTrack = currentlyPlaying;				
		currentlyPlaying = trackName;

		// A duration of -1 makes the coroutine use the track's fadeInTime.
		StartCoroutine(DoFadeInSpeaker(trackName, music, audioSourceMusic, duration));
	}

	private void FadeInLayer(string trackName, float duration = -1) {
		// Nothing happens while switched off or if the layer is already listed. The name is
		// recorded before the fade starts, so IsLayerPlaying reports it at once.
		if (!isOn || currentPlayingLayers.Contains(trackName)) {
			return;
		}

		MusicCombo music = GetMusic(trackName);
		AudioSource speaker = GetFreeLayerSpeaker();
		if (music == null || speaker == null) {
			return;
		}

		currentPlayingLayers.Add(trackName);
		StartCoroutine(DoFadeInSpeaker(trackName, music, speaker, duration));
	}

	// Shared for base track and layers,
	// duration can be specified in parameter, if it's the base track

	protected IEnumerator DoFadeInSpeaker(string trackName, MusicCombo music, AudioSource source, float duration) {
		float time = 0;
		float startValue = 0.0f;

		source.clip = music.clip;
		source.outputAudioMixerGroup = output;
		source.volume = startValue;

		//start them in sync
		if (!IsBaseLayer(source)) {
			// Copying the base source's sample position starts the layer at the same point in the
			// loop as the base.
			source.timeSamples = audioSourceMusic.timeSamples;
		}
		source.Play();

		if (duration < 0) {
			duration = music.fadeInTime;
		}

		// Example: with fadeInTime 2 and volume 0.8, the easing gets the elapsed frame time each
		// frame over about two seconds. The volume is then set to exactly 0.8, and a duration of 0
		// skips the loop entirely.
		while (time < duration) {
			yield return null;
			time += Time.deltaTime;
			source.volume = easing.EaseWithEnd(music.fadeInEase, time, startValue, music.volume, duration);
		}
		source.volume = music.volume;	
	}

	private void FadeOutTrack(string trackName, float duration = -1) {
		MusicCombo music = GetMusic(trackName);
		if (music == null) {
			return;
		}
		lastTrack = currentlyPlaying;
		StartCoroutine(DoFadeOutSpeaker(trackName, music, audioSourceMusic, duration));
	}

	private void FadeOutAllLayers(float duration = -1) {
		for (int i = currentPlayingLayers.Count - 1; i >= 0; i--) {
			FadeOutLayer(currentPlayingLayers[i]);
		}
	}

	private void FadeOutLayer(string trackName, float duration = -1) {
		MusicCombo music = GetMusic(trackName);
		if (music == null) {
			return;
		}

		AudioSource speaker = GetPlayingLayerSpeaker(music);
		if (speaker == null) {
			return;
		}

		currentPlayingLayers.Remove(trackName);
		StartCoroutine(DoFadeOutSpeaker(trackName, music, speaker, duration));
	}

	//Shared by base and layers,
	// duration can be specified in parameter, if it's the base track
	
	private IEnumerator DoFadeOutSpeaker(string trackName, MusicCombo music, AudioSource source, float duration) {
		float time = 0;
		// The fade starts from the current volume, so a source that is only half faded in fades
		// out from where it is.
		float startValue = source.volume;

		if (duration < 0) {
			duration = music.fadeOutTime;
		}

		while (time < duration) {
			yield return null;
			time += Time.deltaTime;
			source.volume = easing.EaseWithEnd(music.fadeOutEase, time, startValue, 0.0f, duration);
		}

		source.volume = 0.0f;
		source.Stop();

		// Only the base source starts the queued track. Layers are faded out whenever a new base
		// track takes over this way.
		if (IsBaseLayer(source) && nextTrack != string.Empty) {
			FadeInTrack(nextTrack);
			FadeOutAllLayers();
			nextTrack = string.Empty;
		}
	}

	// CLIP PLAYING

	private bool IsBaseLayer(AudioSource source) {
		return source == audioSourceMusic;
	}

	//HELPER METHODS

	private MusicCombo GetMusic (string trackname)	{
		MusicCombo music;
		if (this.music.TryGetValue(trackname, out music)) {
			return music;
		}
		return null;
	}

	private AudioSource GetPlayingLayerSpeaker(MusicCombo music) {
		for (int i = 0; i < layerSpeakers.Count; i++) {
			if (layerSpeakers[i].isPlaying) {
				// This matches by clip name, whereas StopRemovedLayerSpeakers matches by clip
				// reference.
				if (layerSpeakers[i].clip.name == music.clip.name) {
					return layerSpeakers[i];
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Stopped sources are reused before a new one is added, so the pool only grows.
	/// </summary>
	private AudioSource GetFreeLayerSpeaker() {
		for (int i = 0; i < layerSpeakers.Count; i++) {
			if (!layerSpeakers[i].isPlaying) {
				return layerSpeakers[i];
			}
		}
		return AddNewLayerSpeaker();
	}

	private AudioSource AddNewLayerSpeaker() {
		var source = gameObject.AddComponent<AudioSource>();
		source.loop = true;
		source.playOnAwake = false;
		layerSpeakers.Add(source);
		return source;
	}
}
